/*
 * Serializable slide-puzzle asset: a PicturePuzzleType size plus an integer Layout array, on top
 * of the inherited Difficulty.
 */
using System;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	[Serializable]
	public class SlidePuzzleModel : PuzzleModel
	{
		public PicturePuzzleManager.PicturePuzzleType Size;
		public int[] Layout;
	}
}
