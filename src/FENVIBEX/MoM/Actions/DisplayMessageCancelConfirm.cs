/*
 * A message action with confirm and cancel buttons that fires CONFIRM or CANCEL once the popup has
 * hidden. Only a confirmed choice is logged, together with the confirm label's key.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayMessageCancelConfirm : DisplayMessage
	{
		/// <summary>
		/// Default label keys, which can be changed per action.
		/// </summary>
		public LocalizationPacket ConfirmLabel = new LocalizationPacket() { Key = "UI_CONFIRM" };
		public LocalizationPacket CancelLabel = new LocalizationPacket() { Key = "UI_CANCEL" };
            
		protected override void PerformAction()
		{
			BeginDisplayMessage(MessageSource);

			MessageViewManager.ShowConfirmCancel(Message, new ConfirmCancelLocalization(ConfirmLabel, CancelLabel), GetStyle(), GetPlacement(), OnDecision);
		}

		/// <summary>
		/// Overrides the base hide handler so no NEXT event is sent; the decision event is fired
		/// instead.
		/// </summary>
		protected override void OnHideFinished()
		{
			FinishAction();
		}

		private void OnDecision(bool confirmed)
		{
			if (confirmed)
			{
				LogMessage();
				//Log the label describing the option used
				if (ConfirmLabel != null)
					MoM_MasterMessageCache.AddMessage(GameData.Round, ConfirmLabel.Key);
			}
            
			// The action finishes before the event is sent, so it is already complete when the
			// state machine moves.
			MessageViewManager.Hide(true, () =>
			{
				// Close the popup
				OnHideFinished();

				// Send event
				if (Fsm != null)
				{
					if (confirmed)
						Fsm.Event("CONFIRM");
					else
						Fsm.Event("CANCEL");
				}
			});
		}
	}
}
