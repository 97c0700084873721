/*
 * Displays a tower puzzle. CreateTowerPuzzle instantiates the prefab that matches the saved height
 * (4, 5 or 6) under the view's tween, sets it up with the saved data and this view's zones,
 * subscribes to its move and completion events, and shows the saved move total. Show plays the
 * tween forward. Hide plays it in reverse and then raises the closed event with the puzzle's
 * completion state. OnDestroy removes the event handlers.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM
{
	public class TowerPuzzleView : PuzzleViewBase
	{
		public GameObject TowerPrefab_4Height;
		public GameObject TowerPrefab_5Height;
		public GameObject TowerPrefab_6Height;
		public TweenPosition ViewTween;

		/// <summary>
		/// Handed to the puzzle in CreateTowerPuzzle as the zones it stacks pieces in.
		/// </summary>
		public TowerPuzzleZone[] Zones;
		#region FIELDS

		/// <summary>
		/// Set only by CreateTowerPuzzle.
		/// </summary>
		private TowerPuzzleManager _towerPuzzle; // The puzzle we're displaying in this view

		#endregion

		private void OnDestroy()
		{
			if (_towerPuzzle != null)
			{
				UnregisterPuzzleEvents(_towerPuzzle);
			}
		}

		public void CreateTowerPuzzle(TowerPuzzleManager.PuzzleTowerData saveData)
		{
			GameObject NewPuzzle = null;

			if (saveData == null)
			{
				DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
				return; // We don't have a valid Puzzle! so let's get outta here
			}
			// A puzzle type not listed here leaves NewPuzzle null, which triggers the warning
			// below.
			switch (saveData.PuzzleType)
			{
				case TowerPuzzleManager.TowerPuzzleType.Height_4:
					{
						NewPuzzle = Instantiate(TowerPrefab_4Height);
						break;
					}
				case TowerPuzzleManager.TowerPuzzleType.Height_5:
					{
						NewPuzzle = Instantiate(TowerPrefab_5Height);
						break;
					}

				case TowerPuzzleManager.TowerPuzzleType.Height_6:
					{
						NewPuzzle = Instantiate(TowerPrefab_6Height);
						break;
					}
			}

			if (NewPuzzle == null)
			{
				Debug.LogWarning("NewPuzzle is Null");
				return;
			}

			_towerPuzzle = NewPuzzle.GetComponent<TowerPuzzleManager>();
			// The instance is parented under the tween and its local position and scale are reset,
			// so it moves with the show and hide tweens.
			_towerPuzzle.transform.parent = ViewTween.transform;
			_towerPuzzle.transform.localPosition = Vector3.zero;
			_towerPuzzle.transform.localScale = Vector3.one;
			_towerPuzzle.InitializePuzzle();
			_towerPuzzle.SetUpTowerPuzzle(saveData, Zones);
			InitializeAbilityType(saveData.AbilityType);
			RegisterPuzzleEvents(_towerPuzzle);
			// Fills the move display with 0 and the saved total before any MoveMade event fires.
			OnMoveCountUpdated(0, saveData.TotalMoves);
		}

		/// <summary>
		/// Plays the view's show tween.
		/// </summary>
		public override void Show()
		{
			base.Show();
			gameObject.SetActive(true);
			FENVIBEXTools.ResetPlayForward(ViewTween);
		}

		/// <summary>
		/// Plays the view's hide tween.
		/// </summary>
		public override void Hide()
		{
			base.Hide();
			StartCoroutine(CoroutineHide());
		}

		private IEnumerator CoroutineHide()
		{
			// The closed event is raised only after the reverse tween has finished.
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
			PuzzleClosedEvent(_towerPuzzle.IsComplete);
		}

		private void RegisterPuzzleEvents(TowerPuzzleManager towerPuzzle)
		{
			// Removing each handler before adding it keeps a single subscription, even if this is
			// called twice for the same puzzle.
			towerPuzzle.MoveMade -= OnMoveCountUpdated;
			towerPuzzle.MoveMade += OnMoveCountUpdated;
			towerPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
			towerPuzzle.PuzzleCompleted += OnPuzzleCompleted;
		}

		private void UnregisterPuzzleEvents(TowerPuzzleManager towerPuzzle)
		{
			towerPuzzle.MoveMade -= OnMoveCountUpdated;
			towerPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
		}
	}
}
