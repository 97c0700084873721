/*
 * Calls MoM_RoomManager.ClearRooms with the CurrentTurnOnly flag and finishes in the same call.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Explicitly clear current tiles. Current tiles get cleared each round.")]
    public class ResetRoomFlares : HutongGames.PlayMaker.FsmStateAction
    {
        /// <summary>
        /// Plain bool rather than an FsmBool, so it is set in the inspector; it is true by default
        /// and again after Reset.
        /// </summary>
        public bool CurrentTurnOnly = true;

        public override void Reset()
        {
            CurrentTurnOnly = true;
        }

        public override void OnEnter()
        {
            MoM_RoomManager.ClearRooms(CurrentTurnOnly);

            Finish();
        }
    }
}
