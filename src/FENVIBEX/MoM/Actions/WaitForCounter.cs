/*
 * Polls an FsmInt every frame. When it has changed since the last check, it compares the new value
 * with value using the chosen operator, then processes continueEvent and finishes once the
 * condition holds.
 */
using FENVIBEX.Common;
using FENVIBEX.Common.Actions;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness"), Tooltip("Wait for the selected variable (# of Rounds, Player Count, Monster Count, Total Threat, Unspent Threat) to validate a condition and fires the specify event.")]
    public class WaitForCounter : FsmStateAction
    {
        [RequiredField, Tooltip("Target value that is evaluated by this action")]
        public FsmInt variable;
        [RequiredField, Tooltip("Operator ")]
        public ConditionOperator conditionOperator;
        [RequiredField, Tooltip("Variable used if the Target is PlayMakerGolbal.")]
        public FsmInt value;
        [RequiredField, Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        Operator _condition;
        int _previousValue;

        public override void OnEnter()
        {
            _condition = ConditionFactory.GetOperator(conditionOperator);
            // -1 forces a check on the first update. If variable is already -1 at entry, though,
            // nothing is checked until it changes; for example, -1 with EqualTo -1 never continues
            // while it stays -1.
            _previousValue = -1;
        }

        public override void OnUpdate()
        {
            if (variable.Value != _previousValue)
            {
                _previousValue = variable.Value;
                if(_condition(_previousValue, value.Value))
                {
                    Fsm.ProcessEvent(continueEvent);
                    Finish();
                }
            }
        }

    }

}
