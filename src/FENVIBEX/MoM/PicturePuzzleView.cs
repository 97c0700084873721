/*
 * Spawns and hosts a picture puzzle. CreatePicturePuzzle instantiates the prefab for the saved
 * grid type under the view tween, initializes and sets it up, and routes its move and completion
 * events to OnMoveCountUpdated and OnPuzzleCompleted. Show plays the view tween forward; Hide
 * plays it in reverse and then reports closure with the puzzle's completion state.
 */
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class PicturePuzzleView : PuzzleViewBase
    {
        public GameObject PicturePuzzle3x3Prefab;
        public GameObject PicturePuzzle3x2Prefab;
        public GameObject PicturePuzzle4x2Prefab;
        public TweenPosition ViewTween;

        /// <summary>
        /// Manager of the spawned puzzle; null until CreatePicturePuzzle succeeds.
        /// </summary>
        private PicturePuzzleManager _picturePuzzle;

        private void OnDestroy()
        {
            if (_picturePuzzle != null)
            {
                UnregisterPuzzleEvents(_picturePuzzle);
            }
        }

        public void CreatePicturePuzzle(PicturePuzzleManager.PuzzleSlideData saveData)
        {
            GameObject newPuzzle = null;

            // Null save data logs an error and creates nothing.
            if (saveData == null)
            {
                DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
                return;
            }
            
            switch (saveData.PuzzleType)
            {
                case PicturePuzzleManager.PicturePuzzleType.Puzzle3x3:
                {
                    newPuzzle = Instantiate(PicturePuzzle3x3Prefab);
                    break;
                }

                case PicturePuzzleManager.PicturePuzzleType.Puzzle3x2:
                {
                    newPuzzle = Instantiate(PicturePuzzle3x2Prefab);
                    break;
                }

                case PicturePuzzleManager.PicturePuzzleType.Puzzle4x2:
                {
                    newPuzzle = Instantiate(PicturePuzzle4x2Prefab);
                    break;
                }
            }

            // Reached when the puzzle type matches none of the cases.
            if (newPuzzle == null)
            {
                Debug.LogWarning("NewPuzzle is Null");
                return;
            }
            
            _picturePuzzle = newPuzzle.GetComponent<PicturePuzzleManager>();
            // Parenting under the tween makes the puzzle move with the view; resetting local
            // position and scale places it at the tween's origin at unit size.
            _picturePuzzle.transform.parent = ViewTween.transform;
            _picturePuzzle.transform.localPosition = Vector3.zero;
            _picturePuzzle.transform.localScale = Vector3.one;

            // InitializePuzzle must come first because it captures slot positions and creates the
            // adjacency table that SetUpPicturePuzzle fills.
            _picturePuzzle.InitializePuzzle();
            _picturePuzzle.SetUpPicturePuzzle(saveData);
            InitializeAbilityType(saveData.AbilityType);
            RegisterPuzzleEvents(_picturePuzzle);

            // Shows the starting counts: zero moves this session and the saved total.
            OnMoveCountUpdated(0, saveData.TotalMoves);
        }

        public override void Show()
        {
            base.Show();
            gameObject.SetActive(true);

            FENVIBEXTools.ResetPlayForward(ViewTween);
        }

        public override void Hide()
        {
            base.Hide();
            StartCoroutine(CoroutineHide());
        }

        //-----------------------------------------------------------------------------------------
        // Picture Puzzle Events
        //-----------------------------------------------------------------------------------------
        private void RegisterPuzzleEvents(PicturePuzzleManager picturePuzzle)
        {
            // Removing each handler before adding it prevents duplicate subscriptions.
            picturePuzzle.MoveMade -= OnMoveCountUpdated;
            picturePuzzle.MoveMade += OnMoveCountUpdated;

            picturePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
            picturePuzzle.PuzzleCompleted += OnPuzzleCompleted;
        }

        private void UnregisterPuzzleEvents(PicturePuzzleManager picturePuzzle)
        {
            picturePuzzle.MoveMade -= OnMoveCountUpdated;
            picturePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
        }

        /// <summary>
        /// Waits for the reverse tween to finish before PuzzleClosedEvent reports whether the
        /// puzzle was solved.
        /// </summary>
        private IEnumerator CoroutineHide()
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
            PuzzleClosedEvent(_picturePuzzle.IsComplete);
        }
    }
}
