/*
 * Hosts one pipe puzzle: it instantiates the puzzle prefab under ViewTween, sets it up from save
 * data, and forwards the rotate buttons to it. The puzzle's move and completion events feed the
 * base class's labels and completion banner. Hide plays ViewTween in reverse and only then raises
 * PuzzleClosed with the puzzle's completion state, so CreatePipePuzzle must have run before Hide
 * or the rotate handlers.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM
{
    public class PipePuzzleView : PuzzleViewBase
    {
        public GameObject PipePuzzlePrefab = null;
        public TweenPosition ViewTween = null;

        private PipePuzzleManager _pipePuzzle = null;

        void OnDestroy()
        {
            // Unsubscribes so the destroyed view's handlers are not called by a puzzle that
            // outlives it.
            if(_pipePuzzle != null)
            {
                UnregisterPuzzleEvents(_pipePuzzle);
            }
        }

        public void CreatePipePuzzle(PipePuzzleManager.PuzzlePipeData saveData)
        {			
			GameObject newPuzzle = null;

		   if (saveData == null)
		   {
				DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
				return;
		   }

		   //Spawn New Pipe Puzzle
		   newPuzzle = Instantiate(PipePuzzlePrefab) as GameObject;			

			if(newPuzzle == null)
			{
				Debug.LogWarning("NewPuzzle is Null");
					return;
			}  

            _pipePuzzle = newPuzzle.GetComponent<PipePuzzleManager>();
            // Parenting under ViewTween makes the puzzle slide along with the view's show and hide
            // tween.
            _pipePuzzle.transform.parent = this.ViewTween.transform;
            _pipePuzzle.transform.localPosition = Vector3.zero;
            _pipePuzzle.transform.localScale = Vector3.one;

            // InitializePuzzle runs before SetUpPipePuzzle applies the save data. Afterwards the
            // move labels start at 0 out of TotalMoves.
            _pipePuzzle.InitializePuzzle();
            _pipePuzzle.SetUpPipePuzzle(saveData);

            InitializeAbilityType(saveData.AbilityType);
            RegisterPuzzleEvents(_pipePuzzle);
            OnMoveCountUpdated(0, saveData.TotalMoves);
        }

        public override void Show()
        {
            base.Show();
            this.gameObject.SetActive(true);
            FENVIBEXTools.ResetPlayForward(this.ViewTween);
        }

        public override void Hide()
        {
            base.Hide();
            StartCoroutine(CoroutineHide());
        }

        public void OnRotateRightClicked()
        {
            _pipePuzzle.RotatePieceRight();
        }

        public void OnRotateLeftClicked()
        {
            _pipePuzzle.RotatePieceLeft();
        }

        #region EventHandlers

        private void RegisterPuzzleEvents(PipePuzzleManager pipePuzzle)
        {
            // Removing before adding keeps exactly one subscription, even if this is called more
            // than once.
            pipePuzzle.MoveMade -= OnMoveCountUpdated;
            pipePuzzle.MoveMade += OnMoveCountUpdated;

            pipePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
            pipePuzzle.PuzzleCompleted += OnPuzzleCompleted;
        }

        private void UnregisterPuzzleEvents(PipePuzzleManager pipePuzzle)
        {
            pipePuzzle.MoveMade -= OnMoveCountUpdated;
            pipePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
        }

        #endregion

        IEnumerator CoroutineHide()
        {
            // Waits for the reverse slide to finish, so the closed event fires after the view is
            // out of sight.
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(this.ViewTween));            
            PuzzleClosedEvent(_pipePuzzle.IsComplete);
        }
    }
}
