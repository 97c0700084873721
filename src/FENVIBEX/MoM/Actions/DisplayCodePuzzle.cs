/*
 * A PlayMaker puzzle action that builds or restores the data for a code puzzle and opens it in the
 * puzzle view. On entry the base class calls InitializeData. That method reuses saved state from
 * MoM_PuzzleManager when there is some; otherwise it starts an empty guess history, takes the
 * solution from PredeterminedSolution or rolls one at random, and registers the puzzle.
 * StartPuzzle then shows the puzzle with OnPuzzleClosed as its close callback. OnUnregisterPuzzle
 * drops the data so a later entry rebuilds it. The read-only properties expose the current state
 * and return defaults while no data exists.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using FENVIBEX.Common.Actions;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayCodePuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public int SolutionSize;
		[RequiredField]
		public int SymbolSize;
		[RequiredField]
		public CodePuzzleManager.CodePuzzleData.CodePuzzleSkin PuzzleSkin;
		[RequiredField]
		public PuzzleAbilityType AbilityType;
		[Tooltip("Optional predetermined solution to the puzzle")]
		[UIHint(UIHint.Variable)]
		public FsmString PredeterminedSolution;

		/// <summary>
		/// Kept across entries of the state until the puzzle is unregistered, so re-entering an
		/// unfinished puzzle keeps its guesses.
		/// </summary>
		private CodePuzzleManager.CodePuzzleData _data;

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

		public List<int> Solution
		{
			get
			{
				if(_data == null)
					return null;

				return _data.PuzzleSolution;
			}
		}

		public List<CodePuzzleGuessAttempt.CodePuzzleGuessData> GuessHistory
		{
			get
			{
				if (_data == null)
					return null;

				return _data.GuessHistory;
			}
		}
		
		/// <summary>
		/// Restores data from a saved puzzle. It leaves _data unchanged if the save, its history or
		/// its solution is null. Size, skin and ability come from this action, not from the save.
		/// </summary>
		public void InitializeData(SavedPuzzleCode savedPuzzle)
		{
			if (savedPuzzle == null)
				return;

			if (savedPuzzle.GuessHistory == null)
				return;

			if (savedPuzzle.Solution == null)
				return;

			_data = new CodePuzzleManager.CodePuzzleData();
			_data.SolutionSize = this.SolutionSize;
			_data.SymbolSize = this.SymbolSize;
			_data.AbilityType = this.AbilityType;
			_data.PuzzleSkin = this.PuzzleSkin;
			_data.GuessHistory = savedPuzzle.GuessHistory;
			_data.PuzzleSolution = savedPuzzle.Solution;
			_data.Completed = savedPuzzle.Completed;
			_data.TotalMoves = savedPuzzle.TotalMoves;
		}

		protected override void InitializeData()
		{
			// Builds data only when none exists, so a puzzle already in progress in this action is
			// shown as it is.
			if (_data == null)
			{
				_data = new CodePuzzleManager.CodePuzzleData();
				_data.SolutionSize = this.SolutionSize;
				_data.SymbolSize = this.SymbolSize;
				_data.AbilityType = this.AbilityType;
				_data.PuzzleSkin = this.PuzzleSkin;

				// Check if we already have a code puzzle with this ID has already been attempted
				SavedPuzzleCode savedPuzzle = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzleCode;
				if (savedPuzzle != null)
				{
					InitializeData(savedPuzzle);
				}
				else
				{
					_data.GuessHistory = new List<CodePuzzleGuessAttempt.CodePuzzleGuessData>();
					_data.Completed = false;
		
					// Check for predetermined solution
					List<int> solution = null;
					if (PredeterminedSolution != null && !string.IsNullOrEmpty(PredeterminedSolution.Value))
					{
						solution = ParseSolution(PredeterminedSolution.Value);
					}

					// With no usable preset, each of the SolutionSize slots gets a symbol from 0
					// to SymbolSize minus 1, because the integer Random.Range excludes its upper
					// bound. For example, sizes 4 and 6 give four values from 0 to 5.
					if (solution == null)
					{
						solution = new List<int>(_data.SolutionSize);
						for (int i = 0; i < _data.SolutionSize; i++)
						{
							solution.Add(Random.Range(0, _data.SymbolSize));
						}
					}
					_data.PuzzleSolution = solution;

					// Only fresh puzzles are registered here; a restored one was already found
					// through the manager.
					MoM_PuzzleManager.RegisterPuzzle(this);
				}
			}
		}

		protected override void StartPuzzle()
		{
			// Multi-touch stays off while the puzzle is open, and OnPuzzleClosed turns it back on.
			Input.multiTouchEnabled = false;
			PuzzleViewController.StartCodePuzzle(_data, OnPuzzleClosed);
		}

		protected override void OnUnregisterPuzzle()
		{
			_data = null;
		}

		/// <summary>
		/// Turns each character into one digit, so "302" becomes 3, 0, 2. The solution length
		/// follows the string, not SolutionSize. A non-digit character makes int.Parse throw.
		/// </summary>
		private static List<int> ParseSolution(string strSolution)
		{
			List<int> solution = null;
			if (!string.IsNullOrEmpty(strSolution))
			{
				solution = new List<int>(strSolution.Length);
				for (int i = 0; i < strSolution.Length; i++)
				{
					solution.Add(int.Parse(strSolution[i].ToString()));
				}
			}
			return solution;
		}
	}
}
