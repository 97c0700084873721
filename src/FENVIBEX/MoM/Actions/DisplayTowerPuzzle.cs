using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class DisplayTowerPuzzle : DisplayPuzzleBase
    {
        public FsmBool UseUniqueImage;
        public Texture Image;

        public TowerPuzzleManager.TowerPuzzleType Size;

        public int DifficultyMin;
        public int DifficultyMax;
        public PuzzleAbilityType AbilityType;

        private TowerPuzzleManager.PuzzleTowerData _data = null;

        public int TotalMoves { get { return (_data != null) ? _data.TotalMoves : 0; } }
        public bool Completed { get { return (_data != null) ? _data.Completed : false; } }
        public List<int>[] CurrentLayout { get { return (_data != null) ? _data.PuzzleLayout : null; } }

        public override string ErrorCheck()
        {
            if (UseUniqueImage.Value && Image == null) return "Puzzle image is null";
            return base.ErrorCheck();
        }

        public void InitializeData(SavedTowerPuzzle savedPuzzle)
        {
            if (savedPuzzle == null) return;
            if (savedPuzzle.CurrentLayout == null) return;

            _data = new TowerPuzzleManager.PuzzleTowerData();
            _data.PuzzleType = Size;
            _data.AbilityType = AbilityType;
            _data.UseUniqueTexture = UseUniqueImage.Value;
            _data.PuzzleImage = Image;
            _data.PuzzleLayout = new List<int>[3];
            savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
            _data.TotalMoves = savedPuzzle.TotalMoves;
            _data.Completed = savedPuzzle.Completed;
        }

        protected override void InitializeData()
        {
            if (_data != null) return;

            SavedTowerPuzzle savedPuzzle = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedTowerPuzzle;
            if (savedPuzzle != null)
            {
                InitializeData(savedPuzzle);
                return;
            }

            _data = new TowerPuzzleManager.PuzzleTowerData();
            _data.PuzzleType = Size;
            _data.AbilityType = AbilityType;
            _data.UseUniqueTexture = UseUniqueImage.Value;
            _data.PuzzleImage = Image;

            TowerPuzzleModel puzzleModel = MoMDBManager.DB.GetRandomTowerPuzzle(Size, DifficultyMin, DifficultyMax);
            if (puzzleModel == null)
            {
                // fail puzzle
                _data = null;
                OnPuzzleClosed(false);
                return;
            }

            _data.PuzzleLayout = new List<int>[3];
            _data.PuzzleLayout[0] = puzzleModel.Zone_1;
            _data.PuzzleLayout[1] = puzzleModel.Zone_2;
            _data.PuzzleLayout[2] = puzzleModel.Zone_3;
            _data.TotalMoves = 0;
            _data.Completed = false;

            MoM_PuzzleManager.RegisterPuzzle(this);
        }

        protected override void StartPuzzle()
        {
#if !(UNITY_WEBGL)
            Input.multiTouchEnabled = false;
#endif
            PuzzleViewController.StartTowerPuzzle(_data, OnPuzzleClosed);
        }

        protected override void OnUnregisterPuzzle()
        {
            _data = null;
        }
    }
}
