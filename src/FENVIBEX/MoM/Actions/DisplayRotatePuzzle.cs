using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class DisplayRotatePuzzle : DisplayPuzzleBase
    {
        [RequiredField]
        public RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin PuzzleSkin;

        [RequiredField]
        [Tooltip("3 - 12")]
        public int Difficulty;

        [RequiredField]
        [Tooltip("3 - 6")]
        public int SymbolsUsed;

        [RequiredField]
        [Tooltip("0 - 18")]
        public int DialSymbolsHidden;

        [RequiredField]
        [Tooltip("0 - 6")]
        public int SolutionSymbolsHidden;

        [RequiredField]
        public PuzzleAbilityType AbilityType;

        private RotatePuzzleManager.RotatePuzzleData _data = null;

        public int TotalMoves { get { return (_data != null) ? _data.TotalMoves : 0; } }
        public bool Completed { get { return (_data != null) ? _data.Completed : false; } }
        public RotatePuzzleManager.RotatePuzzleData.RotateDialData[] CurrentLayout { get { return (_data != null) ? _data.PuzzleLayout : null; } }

        public void InitializeData(SavedPuzzleRotate savedPuzzle)
        {
            if (savedPuzzle == null) return;
            if (savedPuzzle.CurrentLayout == null) return;

            _data = new RotatePuzzleManager.RotatePuzzleData();
            _data.AbilityType = AbilityType;
            _data.PuzzleSkin = PuzzleSkin;
            _data.PuzzleLayout = new RotatePuzzleManager.RotatePuzzleData.RotateDialData[savedPuzzle.CurrentLayout.Length];
            savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
            _data.TotalMoves = savedPuzzle.TotalMoves;
            _data.Completed = savedPuzzle.Completed;
        }

        protected override void InitializeData()
        {
            if (_data != null) return;

            SavedPuzzleRotate savedPuzzle = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzleRotate;
            if (savedPuzzle != null)
            {
                InitializeData(savedPuzzle);
                return;
            }

            _data = new RotatePuzzleManager.RotatePuzzleData();
            _data.AbilityType = AbilityType;
            _data.PuzzleSkin = PuzzleSkin;
            _data.NumberOfSymbols = SymbolsUsed;
            _data.NumberOfSymbolsHidden = DialSymbolsHidden;
            _data.NumberOfSolutionsHidden = SolutionSymbolsHidden;
            _data.Difficulty = Difficulty;
            _data = RotatePuzzleManager.CreatePuzzleSolution(_data);

            MoM_PuzzleManager.RegisterPuzzle(this);
        }

        protected override void StartPuzzle()
        {
#if !(UNITY_WEBGL)
            Input.multiTouchEnabled = false;
#endif
            PuzzleViewController.StartRotatePuzzle(_data, OnPuzzleClosed);
        }

        protected override void OnUnregisterPuzzle()
        {
            _data = null;
        }
    }
}
