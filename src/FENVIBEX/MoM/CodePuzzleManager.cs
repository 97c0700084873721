using System.Collections.Generic;
using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM
{
	public class CodePuzzleManager : MonoBehaviour
	{
		/// <summary>
		/// Saved puzzle state. Symbols and solution values are zero-based.
		/// </summary>
		public class CodePuzzleData : PuzzleDataBase
		{
			public enum CodePuzzleSkin { Runic, CombinationLock, Element }

			public List<int> PuzzleSolution;
			public List<CodePuzzleGuessAttempt.CodePuzzleGuessData> GuessHistory;
			public int SolutionSize;
			public int SymbolSize;
			public CodePuzzleSkin PuzzleSkin;
			public PuzzleAbilityType AbilityType;
			
			public override string ToString()
			{
				string sol = "Solution: ";

				for (int i = 0; i < PuzzleSolution.Count; i++)
				{
					// Shown one-based, so the solution [0,2] prints as "Solution:  1 3".
					sol += " " + (PuzzleSolution[i] + 1);
				}

				return sol;
			}
		}
		
		public CodePuzzleCodePieceManager CodePieceManager;
		public CodePuzzleGuessSocketManager GuessSocketManager;

		public UITable GuessHistoryTable;
		public GameObject GuessAttemptPrefab;
		public UIScrollView GuessScrollView;

		int _curMoveCount;
		
		CodePuzzleData _puzzleData;

		public delegate void GuessMadeDelegate(int curGuesses, int totalGuesses);
		public event GuessMadeDelegate GuessMade;

		public delegate void PuzzleCompletedDelegate();
		public event PuzzleCompletedDelegate PuzzleCompleted;

		/// <summary>
		/// Rebuilds the tray, the sockets and any saved history rows. The move count restarts for
		/// this session, while TotalMoves keeps its saved value.
		/// </summary>
		public void SetUpPuzzle(CodePuzzleData saveData)
		{
			_curMoveCount = 0;
			_puzzleData = saveData;

			//Setting up Guessing Manager
			CodePieceManager.SetUpCodePieces(_puzzleData.SymbolSize, saveData.PuzzleSkin);
			GuessSocketManager.SetUpSockets(_puzzleData.SolutionSize);

			// Setting up Guess History section
			if (_puzzleData.GuessHistory == null)
				return;

			for(int i = 0; i< _puzzleData.GuessHistory.Count; i++)
			{
				CreateGuessAttempt(_puzzleData.GuessHistory[i]);
			}
		}

		public void SubmitGuess(List<int> submittedGuess)
		{
			// 0. Get info
			int submittedGuessCount = submittedGuess.Count;
			int exactMatchCount = 0;
			int closeMatchCount = 0;

			// Both arrays are sized by the guess. This assumes the solution is at least that long.
			bool[] solutionPieceUsed = new bool[submittedGuessCount];

			bool[] submittedPieceUsed = new bool[submittedGuessCount];

			// 1. Count all exact matches first
			//		We need to negate these before counting close matches
			for(int i = 0; i < submittedGuessCount; i++)
			{
				if(submittedGuess[i] == _puzzleData.PuzzleSolution[i])
				{
					exactMatchCount++;
					solutionPieceUsed[i] = true;
					submittedPieceUsed[i] = true;
				}
			}


			// 2. Count all close matches
			//		This is O(mn) but our combination count/sizes aren't large enough to worry about optimizing
			for(int submittedCount = 0; submittedCount < submittedGuessCount; submittedCount++)
			{
				// Each remaining symbol is paired with at most one remaining solution slot. For
				// solution [1,1,2] and guess [1,2,2], the result is 1 exact and 1 close.
				if(!submittedPieceUsed[submittedCount])
				{
					// 2.1 Try to find this unused display value in our secret solution
					for(int solutionCount = 0; solutionCount < submittedGuessCount; solutionCount++)
					{
						// 2.2 Try to find this unused display value in our secret solution
						if(!solutionPieceUsed[solutionCount])
						{
							// 2.3 Check if our unused display value is found in the solution
							if(submittedGuess[submittedCount] == _puzzleData.PuzzleSolution[solutionCount])
							{
								// 2.4 If so, then we have a close match
								closeMatchCount++;
								
								// 2.5 Mark this solution element as matched so we don't double count
								solutionPieceUsed[solutionCount] = true;

								// 2.6 Mark this display value as matched so we don't double count
								submittedPieceUsed[submittedCount] = true;
							
								break;
							}
						}
					}
				}
			}

			_curMoveCount++;
			_puzzleData.TotalMoves++;

			// Both events are raised without null checks, so they need subscribers.
			GuessMade(_curMoveCount, _puzzleData.TotalMoves);

			// Solved when every position matches exactly.
			if(exactMatchCount == submittedGuessCount)
			{
				_puzzleData.Completed = true;

				PuzzleCompleted();
			}
			else
			{
				AudioController.PlaySound(SoundID.Puzzles_Guess);
			}

			var guessData = new CodePuzzleGuessAttempt.CodePuzzleGuessData();
			// The history keeps the submitted list itself, not a copy.
			guessData.SolutionGuess = submittedGuess;
			guessData.ExactMatches = exactMatchCount;
			guessData.CloseMatches = closeMatchCount;
			CreateGuessAttempt(guessData);

			if (_puzzleData.GuessHistory == null)
				_puzzleData.GuessHistory = new List<CodePuzzleGuessAttempt.CodePuzzleGuessData>();
			
			_puzzleData.GuessHistory.Add(guessData);

			GuessScrollView.ResetPosition();
		}

		public void CreateGuessAttempt(CodePuzzleGuessAttempt.CodePuzzleGuessData guessData)
		{
			GameObject guessAttemptObj = NGUITools.AddChild(GuessHistoryTable.gameObject, GuessAttemptPrefab);
			guessAttemptObj.transform.SetAsLastSibling();
			
			var guessAttemptComp = guessAttemptObj.GetComponent<CodePuzzleGuessAttempt>();
			if (guessAttemptComp == null)
				return;

			guessAttemptComp.DisplayGuessAttempt(guessData, _puzzleData.PuzzleSkin);

			GuessHistoryTable.Reposition();
		}

		public CodePuzzleData SaveCodePuzzle()
		{
			return _puzzleData;
		}

		public bool IsComplete
		{
			get
			{
				if (_puzzleData == null)
					return false;

				return _puzzleData.Completed;
			}
		}
	}

}
