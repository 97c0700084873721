/*
 * Shows MessageChoiceItemWithFlag options plus a cancel choice and fires the picked option's event
 * once the popup has hidden. A null pick is treated as cancel and fires CancelChoice's event
 * without logging. A real pick logs the message and the option's label key first.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("This message allows to display a message to the user with multiple choices driven by FsmBools. \nThe events CHOICE_n can be used to trigger the next state using the choice selected by the user.")]
	public class DisplayMessageMultipleChoiceWithFlags : DisplayMessage
	{
		[RequiredField]
		[Tooltip("The key and event for each option")]
		public MessageChoiceItemWithFlag[] Choices;
		[RequiredField]
		[Tooltip("The choice to cancel the interaction")]
		public MessageChoiceItem CancelChoice;
		
		protected override void PerformAction()
		{
			BeginDisplayMessage(MessageSource);

			MessageViewManager.ShowMultipleChoiceMessage(Message, GetStyle(), GetPlacement(), Choices, CancelChoice, OnChoice);
		}

		/// <summary>
		/// No NEXT event is sent here, because the choice handler sends its own.
		/// </summary>
		protected override void OnHideFinished()
		{
			FinishAction();
		}
		
		private void OnChoice(MessageChoiceItem item)
		{
			// A null item is the cancel path, so nothing is logged.
			if(item == null)
			{
				MessageViewManager.Hide(true, () =>
				{
					OnHideFinished();

					if (CancelChoice != null)
						Fsm.Event(CancelChoice.Event);
				});
				return;
			}

			LogMessage();
			//Log the label describing the option used
			if(item.Localization != null)
				MoM_MasterMessageCache.AddMessage(GameData.Round, item.Localization.Key);

			// Finishing before the event means the action is complete by the time the state
			// machine reacts.
			MessageViewManager.Hide(true, () =>
			{
				// Close the popup
				OnHideFinished();

				// Send event
				if (item != null && item.Event != null)
					Fsm.Event(item.Event);
			}
			);
		}
	}
}
