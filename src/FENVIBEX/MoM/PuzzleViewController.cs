/*
 * Singleton that opens one puzzle view at a time. Each static Start method finds the instance,
 * hides the game view, adds the matching prefab as a child, and lets the view build and show
 * itself. It then subscribes to the view's PuzzleClosed. OnPuzzleClosed acts once per opening: it
 * shows the game view again, calls the caller's callback, and destroys the view. _callback,
 * puzzleClosed and CurrentPuzzle are shared by every Impl method, so a newer Start call replaces
 * the stored callback.
 */
namespace FENVIBEX.MoM
{
    using FENVIBEX.Common;
    using FENVIBEX.MoM;
    using System;
    using UnityEngine;

    public class PuzzleViewController : SingletonBehaviour<PuzzleViewController>
    {
        public GameObject PicturePuzzlePrefab = null;
        public GameObject CodePuzzlePrefab = null;
        public GameObject LockPuzzlePrefab = null;
        public GameObject TowerPuzzlePrefab = null;
        public GameObject PipePuzzlePrefab = null;
        public GameObject RotatePuzzlePrefab = null;
        public PuzzleViewBase CurrentPuzzle = null;
        /// <summary>
        /// Reset by every Impl method and set on the first close, so later close events for the
        /// same opening are ignored.
        /// </summary>
        private bool puzzleClosed = false;
        private PuzzleClosedDelegate _callback = null;

        protected override void Initialize()
        {
        }

        protected override void Shutdown()
        {
            if (CurrentPuzzle != null)
            {
                // Unsubscribes from any open view before the prefab references are cleared and the
                // base singleton shuts down.
                CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            }
            if (PicturePuzzlePrefab != null)
            {
                PicturePuzzlePrefab = null;
            }
            if (CodePuzzlePrefab != null)
            {
                CodePuzzlePrefab = null;
            }
            if (LockPuzzlePrefab != null)
            {
                LockPuzzlePrefab = null;
            }
            if (TowerPuzzlePrefab != null)
            {
                TowerPuzzlePrefab = null;
            }
            if (PipePuzzlePrefab != null)
            {
                PipePuzzlePrefab = null;
            }
            if (RotatePuzzlePrefab != null)
            {
                RotatePuzzlePrefab = null;
            }
            base.Shutdown();
        }

        public static bool IsVisible 
        {
            get
            {
                PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
                // True from a successful Impl call until OnPuzzleClosed clears CurrentPuzzle.
                return ((s_instance != null) && (s_instance.CurrentPuzzle != null));
            }
        }

        public static void StartPicturePuzzle(PicturePuzzleManager.PuzzleSlideData data, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
            // With no live instance nothing happens, the game view stays shown, and the callback
            // is never invoked.
            if (s_instance != null)
            {
                MoM_GameViewManager.Hide(true);
                s_instance.ImplCreatePicturePuzzle(data, callbackPuzzleClosed);
            }
        }

        public static void StartLockPuzzle(LockPuzzleManager.LockPuzzleData data, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
            if (s_instance != null)
            {
                MoM_GameViewManager.Hide(true);
                s_instance.ImplCreateLockPuzzle(data, callbackPuzzleClosed);
            }
        }

        public static void StartCodePuzzle(CodePuzzleManager.CodePuzzleData data, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
            if (s_instance != null)
            {
                MoM_GameViewManager.Hide(true);
                s_instance.ImplCreateCodePuzzle(data, callbackPuzzleClosed);
            }
        }

        public static void StartTowerPuzzle(TowerPuzzleManager.PuzzleTowerData data, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
            if (s_instance != null)
            {
                MoM_GameViewManager.Hide(true);
                s_instance.ImplCreateTowerPuzzle(data, callbackPuzzleClosed);
            }
        }

        public static void StartPipePuzzle(PipePuzzleManager.PuzzlePipeData data, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
            if (s_instance != null)
            {
                MoM_GameViewManager.Hide(true);
                s_instance.ImplCreatePipePuzzle(data, callbackPuzzleClosed);
            }
        }

        public static void StartRotatePuzzle(RotatePuzzleManager.RotatePuzzleData data, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            PuzzleViewController s_instance = SingletonBehaviour<PuzzleViewController>.s_instance as PuzzleViewController;
            if (s_instance != null)
            {
                MoM_GameViewManager.Hide(true);
                s_instance.ImplCreateRotatePuzzle(data, callbackPuzzleClosed);
            }
        }

        private void ImplCreatePicturePuzzle(PicturePuzzleManager.PuzzleSlideData saveData, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            this._callback = callbackPuzzleClosed;
            this.puzzleClosed = false;
            GameObject puzzleObject = NGUITools.AddChild(base.gameObject, this.PicturePuzzlePrefab);
            PicturePuzzleView puzzleView = puzzleObject.GetComponent<PicturePuzzleView>();
            // If the prefab lacks the view component, nothing is built, shown or subscribed, and
            // CurrentPuzzle keeps its previous value.
            if (puzzleView != null)
            {
                puzzleView.CreatePicturePuzzle(saveData);
                puzzleView.Show();
                this.CurrentPuzzle = puzzleView;
                // Removing before adding keeps exactly one subscription on the new view.
                this.CurrentPuzzle.PuzzleClosed -= this.OnPuzzleClosed;
                this.CurrentPuzzle.PuzzleClosed += this.OnPuzzleClosed;
            }
        }

        private void ImplCreateLockPuzzle(LockPuzzleManager.LockPuzzleData saveData, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            this._callback = callbackPuzzleClosed;
            this.puzzleClosed = false;
            GameObject puzzleObject = NGUITools.AddChild(base.gameObject, this.LockPuzzlePrefab);
            LockPuzzleView puzzleView = puzzleObject.GetComponent<LockPuzzleView>();

            if (puzzleView != null)
            {                
                puzzleView.CreateLockPuzzle(saveData);
                puzzleView.Show();
                this.CurrentPuzzle = puzzleView;
                this.CurrentPuzzle.PuzzleClosed -= this.OnPuzzleClosed;
                this.CurrentPuzzle.PuzzleClosed += this.OnPuzzleClosed;
            }
        }

        private void ImplCreateCodePuzzle(CodePuzzleManager.CodePuzzleData saveData, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            this._callback = callbackPuzzleClosed;
            this.puzzleClosed = false;
            GameObject puzzleObject = NGUITools.AddChild(base.gameObject, this.CodePuzzlePrefab);
            CodePuzzleView puzzleView = puzzleObject.GetComponent<CodePuzzleView>();
           
            if (puzzleView != null)
            {
                // Of the shown puzzles, only the code puzzle's root is moved to the PuzzleUI
                // layer, and this happens before it is built.
                puzzleView.gameObject.layer = LayerMask.NameToLayer("PuzzleUI");
                puzzleView.CreateCodePuzzle(saveData);
                puzzleView.Show();
                this.CurrentPuzzle = puzzleView;
                this.CurrentPuzzle.PuzzleClosed -= this.OnPuzzleClosed;
                this.CurrentPuzzle.PuzzleClosed += this.OnPuzzleClosed;
            }
        }

        private void ImplCreateTowerPuzzle(TowerPuzzleManager.PuzzleTowerData saveData, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            this._callback = callbackPuzzleClosed;
            this.puzzleClosed = false;
            GameObject puzzleObject = NGUITools.AddChild(base.gameObject, this.TowerPuzzlePrefab);
            TowerPuzzleView puzzleView = puzzleObject.GetComponent<TowerPuzzleView>();
            if (puzzleView != null)
            {
               puzzleView.CreateTowerPuzzle(saveData);
                puzzleView.Show();
                this.CurrentPuzzle = puzzleView;
                this.CurrentPuzzle.PuzzleClosed -= this.OnPuzzleClosed;
                this.CurrentPuzzle.PuzzleClosed += this.OnPuzzleClosed;
            }
        }

        private void ImplCreatePipePuzzle(PipePuzzleManager.PuzzlePipeData saveData, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            this._callback = callbackPuzzleClosed;
            this.puzzleClosed = false;
            GameObject puzzleObject = NGUITools.AddChild(base.gameObject, this.PipePuzzlePrefab);
            PipePuzzleView puzzleView = puzzleObject.GetComponent<PipePuzzleView>();
            if (puzzleView != null)
            {
                puzzleView.CreatePipePuzzle(saveData);
                puzzleView.Show();
                this.CurrentPuzzle = puzzleView;
                this.CurrentPuzzle.PuzzleClosed -= this.OnPuzzleClosed;
                this.CurrentPuzzle.PuzzleClosed += this.OnPuzzleClosed;
            }
        }

        private void ImplCreateRotatePuzzle(RotatePuzzleManager.RotatePuzzleData saveData, PuzzleClosedDelegate callbackPuzzleClosed)
        {
            this._callback = callbackPuzzleClosed;
            this.puzzleClosed = false;
            GameObject puzzleObject = NGUITools.AddChild(base.gameObject, this.RotatePuzzlePrefab);
            RotatePuzzleView puzzleView = puzzleObject.GetComponent<RotatePuzzleView>();
            if (puzzleView != null)
            {
                puzzleView.CreateRotatePuzzle(saveData);
                puzzleView.Show();
                this.CurrentPuzzle = puzzleView;
                this.CurrentPuzzle.PuzzleClosed -= this.OnPuzzleClosed;
                this.CurrentPuzzle.PuzzleClosed += this.OnPuzzleClosed;
            }
        }



        public void OnPuzzleClosed(bool completed)
        {
            if (!this.puzzleClosed)
            {
                this.puzzleClosed = true;
                // The view and callback are copied and the fields cleared before the callback
                // runs. If the callback starts a new puzzle, its fresh CurrentPuzzle and _callback
                // survive, and only the old view is destroyed below.
                PuzzleViewBase closedPuzzle = CurrentPuzzle;
                PuzzleClosedDelegate closedCallback = _callback;
                _callback = null;
                CurrentPuzzle = null;

                // The game view is restored before the callback, and a callback that starts
                // another puzzle hides it again.
                MoM_GameViewManager.Show(true);
                if (closedCallback != null)
                {
                    closedCallback(completed);
                }
                UnityEngine.Object.Destroy(closedPuzzle.gameObject);
            }
        }

        /// <summary>
        /// Callback type for Start callers, separate from PuzzleViewBase.PuzzleClosedDelegate.
        /// OnPuzzleClosed's signature fits both.
        /// </summary>
        public delegate void PuzzleClosedDelegate(bool finished);
    }
}
