using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class DisplaySlidePuzzle : DisplayPuzzleBase
    {
        [RequiredField]
        public PicturePuzzleManager.PicturePuzzleType Size;

        [RequiredField]
        public int DifficultyMin;

        [RequiredField]
        public int DifficultyMax;

        [RequiredField]
        public Texture Image;
        [RequiredField]
        public PuzzleAbilityType AbilityType;

        private PicturePuzzleManager.PuzzleSlideData _data = null;

        public int TotalMoves { get { return (_data != null) ? _data.TotalMoves : 0; } }
        public bool Completed { get { return (_data != null) ? _data.Completed : false; } }
        public int[] CurrentLayout { get { return (_data != null) ? _data.PuzzleLayout : null; } }

        public override string ErrorCheck()
        {
            if (Image == null) return "Puzzle image is null";
            return base.ErrorCheck();
        }

        public void InitializeData(SavedPuzzleSlide savedPuzzle)
        {
            if (savedPuzzle == null) return;
            if (savedPuzzle.CurrentLayout == null) return;

            _data = new PicturePuzzleManager.PuzzleSlideData();
            _data.PuzzleType = Size;
            _data.AbilityType = AbilityType;
            _data.PuzzleImage = Image;
            _data.PuzzleLayout = new int[savedPuzzle.CurrentLayout.Length];
            savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
            _data.TotalMoves = savedPuzzle.TotalMoves;
            _data.Completed = savedPuzzle.Completed;
        }

        protected override void InitializeData()
        {
            if (_data != null) return;

            SavedPuzzleSlide savedPuzzle = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzleSlide;
            if (savedPuzzle != null)
            {
                InitializeData(savedPuzzle);
                return;
            }

            _data = new PicturePuzzleManager.PuzzleSlideData();
            _data.PuzzleType = Size;
            _data.AbilityType = AbilityType;
            _data.PuzzleImage = Image;

            SlidePuzzleModel puzzleModel = MoMDBManager.DB.GetRandomSlidePuzzle(Size, DifficultyMin, DifficultyMax);
            if(puzzleModel == null)
            {
                // fail puzzle
                _data = null;
                OnPuzzleClosed(false);
                return;
            }

            _data.PuzzleLayout = new int[puzzleModel.Layout.Length];
            puzzleModel.Layout.CopyTo(_data.PuzzleLayout, 0);
            _data.TotalMoves = 0;
            _data.Completed = false;

            MoM_PuzzleManager.RegisterPuzzle(this);
        }

        protected override void StartPuzzle()
        {
#if !(UNITY_WEBGL)
            Input.multiTouchEnabled = false;
#endif
            PuzzleViewController.StartPicturePuzzle(_data, OnPuzzleClosed);
        }

        protected override void OnUnregisterPuzzle()
        {
            _data = null;
        }
    }
}
