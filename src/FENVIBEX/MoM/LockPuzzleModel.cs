/*
 * Serializable lock-puzzle asset: the inherited Difficulty plus an array of LockPuzzlePiece piece
 * data.
 */
using System;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	[Serializable]
	public class LockPuzzleModel : PuzzleModel
	{
        public LockPuzzlePiece.PuzzlePieceData[] PuzzlePieces;
	}
}
