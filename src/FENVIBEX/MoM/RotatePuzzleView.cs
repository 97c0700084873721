/*
 * Hosts the rotate puzzle. CreateRotatePuzzle creates the puzzle prefab under the view's tween,
 * loads the saved data into it and subscribes to its move and completion events. Show and Hide
 * play the view tween forward and in reverse. Once hiding has finished, the view reports through
 * PuzzleClosedEvent whether the puzzle was solved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class RotatePuzzleView : PuzzleViewBase
    {
        // Data
        private RotatePuzzleManager _rotatePuzzle;

        // Prefabs
		public GameObject RotatePuzzlePrefab;
		public TweenPosition ViewTween;

        void OnDestroy()
        {
            // unregister events
            if (_rotatePuzzle != null)
            {
                UnregisterPuzzleEvents(_rotatePuzzle);
            }
        }

        public void CreateRotatePuzzle( RotatePuzzleManager.RotatePuzzleData saveData )
        {
            GameObject newPuzzle = null;
            
            if( saveData == null )
            {
                DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
                return;
            }
            
            newPuzzle = (GameObject)GameObject.Instantiate( RotatePuzzlePrefab);
            
            if ( newPuzzle == null )
            {
                Debug.LogWarning("NewPuzzle is Null");
                return;
            }

            // Parenting under ViewTween's transform makes the puzzle move with the view tween.
            // Position and scale are reset so it sits at the tween's origin at unit size.
            _rotatePuzzle = newPuzzle.GetComponent<RotatePuzzleManager>();
            _rotatePuzzle.transform.parent = ViewTween.transform;
            _rotatePuzzle.transform.localPosition = Vector3.zero;
            _rotatePuzzle.transform.localScale = Vector3.one;

            // The manager needs InitializePuzzle before SetUpRotatePuzzle. The counter is then
            // shown with zero session moves and the saved total before any move is made.
            _rotatePuzzle.InitializePuzzle();
            _rotatePuzzle.SetUpRotatePuzzle( saveData );
            
            InitializeAbilityType(saveData.AbilityType);

            RegisterPuzzleEvents(_rotatePuzzle);
            OnMoveCountUpdated( 0, saveData.TotalMoves);
        }

        public override void Show()
        {
            base.Show();

            gameObject.SetActive( true );
			FENVIBEXTools.ResetPlayForward(ViewTween);
        }

        public override void Hide()
        {
            base.Hide();
            StartCoroutine( CoroutineHide( ) );
        }

        public void OnRotateRightClicked()
        {
            _rotatePuzzle.RotatePieceRight();
        }

         public void OnRotateLeftClicked()
        {
            _rotatePuzzle.RotatePieceLeft();
        }

        #region Puzzle Event Handlers

        /// <summary>
        /// Removing before adding stops repeated calls from subscribing twice.
        /// </summary>
        void RegisterPuzzleEvents( RotatePuzzleManager rotatePuzzle)
        {
            rotatePuzzle.MoveMade -= OnMoveCountUpdated;
            rotatePuzzle.MoveMade += OnMoveCountUpdated;
            rotatePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
            rotatePuzzle.PuzzleCompleted += OnPuzzleCompleted;
        }
        void UnregisterPuzzleEvents( RotatePuzzleManager rotatePuzzle)
        {
            rotatePuzzle.MoveMade -= OnMoveCountUpdated;
            rotatePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
        }
        #endregion
        // Puzzle Event Handlers
        IEnumerator CoroutineHide()
        {
            // Waits until the reverse tween has finished, then reports the completion state.
            // IsComplete gives false if no data was ever set.
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
            PuzzleClosedEvent(_rotatePuzzle.IsComplete);
        }
    }
}
