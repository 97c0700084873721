/*
 * Abstract ScriptableObject base for puzzle assets; it gives every puzzle model an integer
 * Difficulty that Unity serializes with the asset.
 */
using System;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENVIBEX.MoM
{
    [Serializable]
    public abstract class PuzzleModel : ScriptableObject 
    {
        public int Difficulty;
    }
}
