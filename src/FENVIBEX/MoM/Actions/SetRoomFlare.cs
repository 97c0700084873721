/*
 * Adds a room to MoM_RoomManager or clears it there according to Value, then finishes.
 * SetCurrentFlareAlso is passed as the second argument to both calls.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Add one or more tiles to the current tiles. Current tiles get cleared each round.")]
    public class SetRoomFlare : FsmStateAction
    {
        public RoomModel Room;
        public FsmBool Value = true;
        public FsmBool SetCurrentFlareAlso = true;

        /// <summary>
        /// Both flags go back to true, but only when their variables exist.
        /// </summary>
        public override void Reset()
        {
            if(Value != null)
            {
                Value.Value = true;
            }

            if(SetCurrentFlareAlso != null)
            {
                SetCurrentFlareAlso.Value = true;
            }
        }

        public override void OnEnter()
        {
            // A missing room only logs a warning; Finish still runs.
            if(Room == null)
            {
                Debug.LogWarning("Tile is null!");
            }
            else
            {
                // An unset SetCurrentFlareAlso counts as false.
                bool setCurrentToo = SetCurrentFlareAlso != null && SetCurrentFlareAlso.Value == true;
                
                // When Value is unset, neither AddRoom nor ClearRoom is called.
                if(Value != null)
                {
                    if(Value.Value == true)
                    {
                        MoM_RoomManager.AddRoom(Room, setCurrentToo);
                    }
                    else
                    {
                        MoM_RoomManager.ClearRoom(Room, setCurrentToo);
                    }
                }
            }

            Finish();
        }
    }
}
