/*
 * Puzzle popup with no behaviour beyond its base class; Start and Update are empty.
 */
using FENVIBEX.Common;
using TMPro;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_PuzzlePopupSlide : MoM_PuzzlePopupBase
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
