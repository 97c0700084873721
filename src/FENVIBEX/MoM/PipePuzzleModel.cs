/*
 * Serializable pipe-puzzle asset: the inherited Difficulty, the edge connections Start_Left and
 * Exit_Right, and the tile layout as a PipeTileData array.
 */
using System;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENVIBEX.MoM
{
	[Serializable]
	public class PipePuzzleModel : PuzzleModel
	{
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Start_Left;
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Exit_Right;

        public PipePuzzleManager.PuzzlePipeData.PipeTileData[] Layout;
	}
}
