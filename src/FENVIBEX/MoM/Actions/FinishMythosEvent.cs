/*
 * Marks the action finished and then stops the whole FSM. Its description says this is required
 * before the next mythos event can proceed.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip(Description)]
    [Note(Description)]
    public class FinishMythosEvent : FsmStateAction
    {
        public const string Description = "Finish this Mythos Event. This action is required in order to proceed to the next Mythos event.";

        public override void OnEnter()
        {
            base.Finish();

            // Kill the fsm to keep us from using an interval.
            if (Fsm != null) Fsm.Stop();
        }
    }
}
