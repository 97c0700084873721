/*
 * A PlayMaker puzzle action that prepares a lock puzzle and opens it in the puzzle view.
 * InitializeData restores the piece layout, move count and completion from a saved puzzle.
 * Otherwise it picks a random puzzle within the difficulty range from the database, copies its
 * pieces and registers it. StartPuzzle shows the puzzle with OnPuzzleClosed as its callback, and
 * OnUnregisterPuzzle clears the data once the puzzle is completed.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using FENVIBEX.Common.Actions;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayLockPuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public int DifficultyMin;
		[RequiredField]
		public int DifficultyMax;
		[RequiredField]
		public LockPuzzleManager.LockPuzzleData.LockPuzzleSkin PuzzleSkin;
		[RequiredField]
		public PuzzleAbilityType AbilityType;

		/// <summary>
		/// Kept between entries until the puzzle is unregistered, so an attempt that was not
		/// completed resumes with its layout.
		/// </summary>
		LockPuzzleManager.LockPuzzleData _data;

		public int TotalMoves
		{
			get
			{
				if (_data == null)
					return 0;

				return _data.TotalMoves;
			}
		}

		public bool Completed
		{
			get
			{
				if (_data == null)
					return false;

				return _data.Completed;
			}
		}

		public LockPuzzlePiece.PuzzlePieceData[] CurrentLayout
		{
			get
			{
				if (_data == null)
					return null;

				return _data.PuzzlePieces;
			}
		}

		/// <summary>
		/// Rebuilds data from a save; a null save or layout leaves _data unchanged. The layout goes
		/// into a new array, so the save's own array is not the one the puzzle edits.
		/// </summary>
		public void InitializeData(SavedPuzzleLock savedPuzzle)
		{
			if (savedPuzzle == null)
				return;

			if (savedPuzzle.CurrentLayout == null)
				return;
			
			_data = new LockPuzzleManager.LockPuzzleData();
			_data.AbilityType = this.AbilityType;
			_data.PuzzleSkin = this.PuzzleSkin;
			_data.PuzzlePieces = new LockPuzzlePiece.PuzzlePieceData[savedPuzzle.CurrentLayout.Length];
			savedPuzzle.CurrentLayout.CopyTo(_data.PuzzlePieces, 0);
			_data.TotalMoves = savedPuzzle.TotalMoves;
			_data.Completed = savedPuzzle.Completed;
		}

		protected override void InitializeData()
		{
			if (_data == null)
			{
				// Check if we already have a lock puzzle with this ID has already been attempted
				SavedPuzzleLock savedPuzzle = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzleLock;
				if (savedPuzzle != null)
				{
					InitializeData(savedPuzzle);
				}
				else
				{
					_data = new LockPuzzleManager.LockPuzzleData();
					_data.AbilityType = this.AbilityType;
					_data.PuzzleSkin = this.PuzzleSkin;

					LockPuzzleModel puzzle = MoMDBManager.DB.GetRandomLockPuzzle(DifficultyMin, DifficultyMax);
					// When no lock puzzle is found, the action reports failure and drops _data, so
					// the next entry looks again.
					if (puzzle == null)
					{
						_data = null;
						// OnPuzzleClosed sets the closed flag, so the base OnEnter skips
						// StartPuzzle after this return.
						OnPuzzleClosed(false);
						return;
					}

					// Pieces go into a new array, leaving the database model's array as it was.
					// ReferenceID keeps the model's name.
					_data.PuzzlePieces = new LockPuzzlePiece.PuzzlePieceData[puzzle.PuzzlePieces.Length];
					puzzle.PuzzlePieces.CopyTo(_data.PuzzlePieces, 0);
					_data.ReferenceID = puzzle.name;
					_data.TotalMoves = 0;
					_data.Completed = false;

					MoM_PuzzleManager.RegisterPuzzle(this);
				}
			}
		}

		protected override void StartPuzzle()
		{
			Input.multiTouchEnabled = false;
			PuzzleViewController.StartLockPuzzle(_data, OnPuzzleClosed);
		}

		protected override void OnUnregisterPuzzle()
		{
			_data = null;
		}
	}
}
