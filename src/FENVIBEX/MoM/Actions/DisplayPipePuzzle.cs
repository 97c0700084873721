using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class DisplayPipePuzzle : DisplayPuzzleBase
    {
        [RequiredField]
        public int DifficultyMin;

        [RequiredField]
        public int DifficultyMax;

        [RequiredField]
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleSkin PuzzleSkin;
        [RequiredField]
        public PuzzleAbilityType AbilityType;

        private PipePuzzleManager.PuzzlePipeData _data = null;

        public int TotalMoves { get { return (_data != null) ? _data.TotalMoves : 0; } }
        public bool Completed { get { return (_data != null) ? _data.Completed : false; } }
        public PipePuzzleManager.PuzzlePipeData.PipeTileData[] CurrentLayout { get { return (_data != null) ? _data.PuzzleLayout : null; } }
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection StartLeft { get { return (_data != null) ? _data.Start_Left : default; } }
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection ExitRight { get { return (_data != null) ? _data.Exit_Right : default; } }

        public void InitializeData(SavedPuzzlePipe savedPuzzle)
        {
            if (savedPuzzle == null) return;
            if (savedPuzzle.CurrentLayout == null) return;

            _data = new PipePuzzleManager.PuzzlePipeData();
            _data.AbilityType = AbilityType;
            _data.PuzzleSkin = PuzzleSkin;
            _data.PuzzleLayout = new PipePuzzleManager.PuzzlePipeData.PipeTileData[savedPuzzle.CurrentLayout.Length];
            savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
            _data.Start_Left = savedPuzzle.Start_Left;
            _data.Exit_Right = savedPuzzle.Exit_Right;
            _data.TotalMoves = savedPuzzle.TotalMoves;
            _data.Completed = savedPuzzle.Completed;
        }

        protected override void InitializeData()
        {
            if (_data != null) return;

            SavedPuzzlePipe savedPuzzle = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzlePipe;
            if (savedPuzzle != null) 
            {
                InitializeData(savedPuzzle);
                return;
            }

            _data = new PipePuzzleManager.PuzzlePipeData();
            _data.AbilityType = AbilityType;
            _data.PuzzleSkin = PuzzleSkin;

            PipePuzzleModel puzzleModel = MoMDBManager.DB.GetRandomPipePuzzle(DifficultyMin, DifficultyMax);
            if (puzzleModel == null)
            {
                // fail puzzle
                _data = null;
                OnPuzzleClosed(false);
                return;
            }

            _data.PuzzleLayout = new PipePuzzleManager.PuzzlePipeData.PipeTileData[puzzleModel.Layout.Length];
            puzzleModel.Layout.CopyTo(_data.PuzzleLayout, 0);
            _data.Start_Left = puzzleModel.Start_Left;
            _data.Exit_Right = puzzleModel.Exit_Right;
            _data.TotalMoves = 0;
            _data.Completed = false;

            MoM_PuzzleManager.RegisterPuzzle(this);
        }

        protected override void StartPuzzle()
        {
#if !(UNITY_WEBGL)
            Input.multiTouchEnabled = false;
#endif
            PuzzleViewController.StartPipePuzzle(_data, OnPuzzleClosed);
        }

        protected override void OnUnregisterPuzzle()
        {
            _data = null;
        }
    }
}
