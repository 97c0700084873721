/*
 * Abstract base for puzzle actions. OnEnter has the subclass prepare its data and then starts the
 * puzzle, unless preparing already closed it. OnPuzzleClosed re-enables multi-touch and fires the
 * completed or failed event. Only completion unregisters the puzzle and lets the subclass clear
 * its data.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	public abstract class DisplayPuzzleBase : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The event to raise when the puzzle is failed")]
		public FsmEvent FailEvent;
		[RequiredField]
		[Tooltip("The event to raise when the puzzle is completed")]
		public FsmEvent CompletedEvent;

		protected abstract void InitializeData();
		protected abstract void StartPuzzle();
		protected abstract void OnUnregisterPuzzle();

		/// <summary>
		/// Set whenever the puzzle closes, including during InitializeData, so that StartPuzzle is
		/// then skipped.
		/// </summary>
		private bool _closed;

		public override void OnEnter()
		{
			_closed = false;
			InitializeData();
			if (!_closed)
				StartPuzzle();
		}

		protected void OnPuzzleClosed(bool completed)
		{
			_closed = true;
			Input.multiTouchEnabled = true;
			if (completed)
			{
				MoM_PuzzleManager.UnregisterPuzzle(this);
				OnUnregisterPuzzle();
				if (CompletedEvent != null)
					Fsm.Event(CompletedEvent);
			}
			else if (FailEvent != null)
			{
				Fsm.Event(FailEvent);
			}
		}
	}
}
