/*
 * A PlayMaker action that maps an integer onto ordered thresholds and fires the event of the first
 * entry whose input is at least the variable's value.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("Check the variable value against a list of Input values and fires the respective outEvent on this state machine.")]
	public class CheckCounter : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Localization key for the message text.")]
		public FsmInt variable;
		[RequiredField]
		[Tooltip("Events fired by the action")]
		public CounterResult[] values;
	
		public override void OnEnter()
		{
			Finish();
			if (variable != null)
			{
				if (values != null)
				{
					for (int i = 0; i < values.Length; i++)
					{
						if (values[i] != null)
						{
							if (values[i].input != null)
							{
								// Entries are read in array order, so thresholds should rise. With
								// inputs 2, 5 and 9, a value of 4 fires the second event.
								if (variable.Value <= values[i].input.Value)
								{
									Fsm.Event(values[i].outEvent);
									return;
								}
							}
						}
					}
					// A value above every threshold, such as 12 with the list above, uses the last
					// entry's event.
					Fsm.Event(values[values.Length-1].outEvent);
				}
			}
		}
	}
}
