/*
 * Serializable tower-puzzle asset holding a TowerPuzzleType size and three integer lists, Zone_1
 * to Zone_3, on top of the inherited Difficulty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	[Serializable]
	public class TowerPuzzleModel : PuzzleModel
	{
		public TowerPuzzleManager.TowerPuzzleType Size;
        public List<int> Zone_1;
        public List<int> Zone_2;
        public List<int> Zone_3;
	}
}
