/*
 * A PlayMaker state action that compares two integer variables with a chosen operator and fires
 * one of two events. OnEnter does the check through the static PerformCheck, which needs no
 * instance.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common.Actions;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class CheckConditionNew : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Target variable to compare")]
		public FsmInt LeftSide;
		public ConditionOperator Operator;
		[RequiredField]
		[Tooltip("Other variable")]
		public FsmInt RightSide;
		[RequiredField]
		[Tooltip("Event to fire if the condition is true")]
		public FsmEvent TrueEvent;
		[RequiredField]
		[Tooltip("Event to fire if the condition is true")]
		public FsmEvent FalseEvent;
	
		public override void Reset()
		{ 
			LeftSide = null;
			RightSide = null;
			TrueEvent = null;
			FalseEvent = null;
		}
	
		public override void OnEnter()
		{
			// The action is marked finished before any event fires. It does no work beyond this
			// single check.
			Finish();
			// A missing variable counts as a failed comparison and goes to FalseEvent.
			if (LeftSide == null || RightSide == null)
			{
				Fsm.Event(FalseEvent);
				return;
			}

			if (PerformCheck(Operator, LeftSide.Value, RightSide.Value))
			{
				Fsm.Event(TrueEvent);
			}
			else
			{
				Fsm.Event(FalseEvent);
			}
		}

		/// <summary>
		/// Compares value1 against value2. For example, GreaterThan with 5 and 3 gives true, and
		/// LesserThanOrEqualTo with 3 and 3 also gives true.
		/// </summary>
		public static bool PerformCheck(ConditionOperator op, int value1, int value2)
		{
			switch (op)
			{
				case ConditionOperator.EqualTo:
					return value1 == value2;
				case ConditionOperator.GreaterThan:
					return value1 > value2;
				case ConditionOperator.GreaterThanOrEqualTo:
					return value1 >= value2;
				case ConditionOperator.LesserThan:
					return value1 < value2;
				case ConditionOperator.LesserThanOrEqualTo:
					return value1 <= value2;
				// Any operator not listed yields false, so the caller takes the false branch.
				default:
					return false;
			}
		}
	}
}
