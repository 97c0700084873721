/*
 * PlayMaker action, filed under Obsolete, that tests an integer FSM variable once when its state
 * is entered and sends one of two events. ConditionFactory.GetCondition builds a predicate from
 * target and conditionOperator, and the predicate is applied to variable.Value. The result selects
 * trueEvent or falseEvent.
 */
using FENVIBEX.Common.Actions;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Obsolete")]
    [HutongGames.PlayMaker.Tooltip("Check the selected variable value against a condition and fires the specified true and false event. If the user doesn't specified an event TRUE and FALSE event are processed.")]
    public class CheckCondition : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField]
        [HutongGames.PlayMaker.Tooltip("Target variable to wait for")]
        public ConditionTarget target;

        public HutongGames.PlayMaker.FsmEvent trueEvent = null;
        public HutongGames.PlayMaker.FsmEvent falseEvent = null;

        public HutongGames.PlayMaker.FsmInt variable;

        [HutongGames.PlayMaker.RequiredField]
        [HutongGames.PlayMaker.Tooltip("Target variable to wait for")]
        public ConditionOperator conditionOperator;

        public override void OnEnter()
        {
            // When the selected event is unassigned, a new event named FALSE or TRUE is processed
            // instead, so transitions can be wired to those names without assigning either field.
            if (!ConditionFactory.GetCondition(target, conditionOperator)(variable.Value))
            {
                if (falseEvent != null) 
                    base.Fsm.ProcessEvent(falseEvent);
                else
                    base.Fsm.ProcessEvent(new HutongGames.PlayMaker.FsmEvent("FALSE"));
            }
            else
            {
                if (trueEvent != null) 
                    base.Fsm.ProcessEvent(trueEvent);
                else
                    base.Fsm.ProcessEvent(new HutongGames.PlayMaker.FsmEvent("TRUE"));
            }

            // Finish comes after ProcessEvent, so the event is sent before the action marks itself
            // done.
            Finish();
        }
    }
}
