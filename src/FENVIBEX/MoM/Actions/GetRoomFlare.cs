/*
 * Branches an FSM on whether the room manager reports the configured room as current, passing
 * CurrentRound through. It fires trueEvent or falseEvent accordingly.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Check if the give room is on the list of current rooms for the .")]
    public class GetRoomFlare : FsmStateAction
    {
        public RoomModel Room;
        public bool CurrentRound;
        public FsmEvent trueEvent;
        public FsmEvent falseEvent;

        public override void OnEnter()
        {
            // A null room only logs a warning: neither event fires, and the action still finishes.
            if (Room == null)
            {
                Debug.LogWarning("Room is null!");
            }
            else if (MoM_RoomManager.CheckCurrentRoom(Room, CurrentRound))
            {
                if (trueEvent != null) Fsm.Event(trueEvent);
            }
            else
            {
                if (falseEvent != null) Fsm.Event(falseEvent);
            }

            Finish();
        }
    }
}
