/*
 * A message action that offers a list of choices plus a cancel option and fires the chosen item's
 * event after the popup hides. A null item from the popup means cancel: nothing is logged and
 * CancelChoice's event fires. For any other item, the message and the choice's label key are
 * logged first.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("This message allows to display a message to the user with multiple choice. \nThe events CHOICE_n can be used to trigger the next state using the choice selected by the user.")]
	public class DisplayMessageMultipleChoice : DisplayMessage
	{
		[RequiredField]
		[Tooltip("The key and event for each option")]
		public MessageChoiceItem[] Choices;
		[RequiredField]
		[Tooltip("The choice to cancel the interaction")]
		public MessageChoiceItem CancelChoice;
		
		protected override void PerformAction()
		{
			BeginDisplayMessage(MessageSource);

			MessageViewManager.ShowMultipleChoiceMessage(Message, GetStyle(), GetPlacement(), Choices, CancelChoice, OnChoice);
		}

		/// <summary>
		/// Replaces the base handler so no NEXT event is sent; OnChoice sends its own event.
		/// </summary>
		protected override void OnHideFinished()
		{
			FinishAction();
		}

		private void OnChoice(MessageChoiceItem item)
		{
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

			// The action finishes before the choice event fires. An item without an event only
			// finishes the action.
			MessageViewManager.Hide(true, () => 
			{
				// Close the popup
				OnHideFinished();

				// Send event
				if (item != null && item.Event != null)
					Fsm.Event(item.Event);
			});
		}
	}
}
