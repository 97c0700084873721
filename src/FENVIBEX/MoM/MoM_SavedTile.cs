/*
 * Tile save record that adds whether the tile belongs to the current round.
 */
using System;

namespace FENVIBEX.MoM
{
    [Serializable]
    public class MoM_SavedTile : Common.SavedTile
    {
        public bool Current;
    }
}
