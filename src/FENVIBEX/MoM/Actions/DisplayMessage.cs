/*
 * A PlayMaker action that shows a plain message popup, optionally tied to a source object. When
 * the player moves on, it logs the message, hides the popup, then finishes and fires NEXT.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
    public class DisplayMessage : DisplayMessageBase
    {
		[Tooltip("The source of the message")]
		public FsmGameObject MessageSource;

		public override void Reset()
		{
			if (MessageSource != null)
				MessageSource.Value = null;

			base.Reset();
		}
		
		protected override void PerformAction()
		{
			BeginDisplayMessage(MessageSource);

			MessageViewManager.ShowNormal(Message, GetStyle(), GetPlacement(), OnProgress);
		}

		/// <summary>
		/// Virtual so that subclasses can replace the NEXT event with their own outcome event.
		/// </summary>
		protected virtual void OnHideFinished()
		{
			FinishAction();

			if (Fsm != null)
				Fsm.Event("NEXT");
		}

		private void OnProgress()
		{
			LogMessage();
			MessageViewManager.Hide(true, OnHideFinished);
		}
	}
}
