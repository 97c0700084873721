/*
 * Calls Hide(true) on the tile resolved by TileActionBase, and does nothing when no tile was
 * resolved.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action hides a tile")]
    public class HideTile : TileActionBase
    {
        protected override void PerformAction()
        {
            if (_tile != null)
            {
                _tile.Hide(true);
            }
        }
    }
}
