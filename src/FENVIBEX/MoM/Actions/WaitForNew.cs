/*
 * Compares LeftSide with RightSide through CheckConditionNew.PerformCheck on entry and on every
 * update, then finishes and fires ContinueEvent once the check passes.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common.Actions;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Obsolete")]
    public class WaitForNew : FsmStateAction
	{
        [RequiredField]
		[UIHint(UIHint.Variable),Tooltip("Target variable to compare")]
		public FsmInt LeftSide;
        public ConditionOperator Operator;
		[RequiredField]
		[Tooltip("Other variable")]
		public FsmInt RightSide;
		[RequiredField]
		[Tooltip("Event to fire when continuing")]
        public FsmEvent ContinueEvent;

		public override void OnEnter()
		{
            // If either variable is missing, the action does not wait and continues at once.
            if (LeftSide == null || RightSide == null)
            {
                Finish();
                Fsm.Event(ContinueEvent);
                return;
            }

            if (CheckConditionNew.PerformCheck(this.Operator, this.LeftSide.Value, this.RightSide.Value))
            {
                Finish();
                Fsm.Event(ContinueEvent);
            }
        }

        /// <summary>
        /// Unlike WaitForCounter, this re-checks every frame even when neither side has changed.
        /// </summary>
        public override void OnUpdate()
        {
            if (CheckConditionNew.PerformCheck(this.Operator, this.LeftSide.Value, this.RightSide.Value))
            {
                Finish();
                Fsm.Event(ContinueEvent);
            }
        }
	}
}
