/*
 * A PlayMaker action that reveals the message's source node, shows the message, and highlights the
 * node while the popup is open. After the popup hides, it finishes, returns the highlight to the
 * pool and fires NEXT. Once the highlight is cleared, the node's original sorting order is
 * restored.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayMessageAndReveal : DisplayMessageBase
	{
		[RequiredField]
		[Tooltip("The source of the message")]
		public FsmGameObject MessageSource;
		private GameViewHighlight _highlight;

		public override void Reset() 
		{
			base.Reset();
			// Sets the popup pivot outside the icon, applied after the base reset.
			Pivot = PopupPlacement.PopupCenterOn.OutsideIcon;
		}

		protected override void PerformAction()
		{
			BeginDisplayMessage(MessageSource);

			if (_nodeSource != null)
			{
				_nodeSource.Reveal(true);
			}
			else
			{
				Debug.LogError("Reveal Node With Message is missing a source node.");
			}
			
			MessageViewManager.ShowNormal(Message, GetStyle(), GetPlacement(), OnProgress);

			//Do not highlight on monsters and items, they are hidden behind the black tiles
			if (_nodeSource is MoM_NodeMonster || _nodeSource is MoM_NodeItem)
				return;

			HighlightPool.HighlightNode(_nodeSource,
				0,
				false,
				(newObject) =>
				{
					if (newObject != null && _nodeSource != null)
					{
						// Raises the node two sorting steps and places the highlight one step
						// below it. For example, order 5 becomes 7, with the highlight at 6.
						_nodeSource.SortingOrder += 2;
						newObject.InitializeHighlight(_nodeSource.NodeSprite, MoM_Globals.Color_Highlights);
						newObject.SetSortingLayer(_nodeSource.SortingLayerName, _nodeSource.SortingOrder - 1);
					}
	
					// Stored even when null, so a missing highlight leaves nothing to clear later.
					_highlight = newObject;
				});
		}

		protected void OnHideFinished()
		{
			FinishAction();

			// Clear the highlights after closing the window.
			if (_highlight != null)
			{
				HighlightPool.ClearHighlight(_highlight, OnClearHighlightCompleted);
				_highlight = null;
			}

			if (Fsm != null)
				Fsm.Event("NEXT");
		}

		private void OnClearHighlightCompleted()
		{
			if (_nodeSource != null)
			{
				// Undoes the raise made when the highlight was created.
				_nodeSource.SortingOrder = _nodeSource.OriginalSortingOrder; 
			}
		}

		private void OnProgress()
		{
			LogMessage();
			MessageViewManager.Hide(true, OnHideFinished);
		}
	}
}
