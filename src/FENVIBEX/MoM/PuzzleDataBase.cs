/*
 * Progress fields shared by every puzzle's save data.
 */
using FENVIBEX.MoM.Actions;

namespace FENVIBEX.MoM
{
    public abstract class PuzzleDataBase
    {
        public bool Completed;
        public int TotalMoves;
    }
}
