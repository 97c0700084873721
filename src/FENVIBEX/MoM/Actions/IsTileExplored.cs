/*
 * Raises TrueEvent or FalseEvent for the tile resolved by TileActionBase. With HasEver on, the
 * answer comes from MoM_MapTileManager.HasTileBeenRevealed, so a tile revealed earlier still
 * counts. Otherwise the answer follows whether the tile is visible now.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Note("Raises an event based on whether or not the tile has been explored")]
    public class IsTileExplored : TileActionBase
    {
        [Tooltip("Has the tile ever been explored?")]
        public FsmBool HasEver;

        [RequiredField()]
        [Tooltip("Event to raise when the Tile is explored")]
        public FsmEvent TrueEvent;

        [RequiredField()]
        [Tooltip("Event to raise when the Tile has not been explored")]
        public FsmEvent FalseEvent;

        protected override void PerformAction()
        {
            // If the FSM, the tile or either event is missing, no event is raised and the base
            // class only finishes.
            if(Fsm == null
                || _tile == null
                || TrueEvent == null
                || FalseEvent == null)
            {
                return;
            }

            if(HasEver != null && HasEver.Value == true)
            {
                if(MoM_MapTileManager.HasTileBeenRevealed(_tile, false) == true)
                {
                    Fsm.Event(TrueEvent);
                }
                else
                {
                    Fsm.Event(FalseEvent);
                }

                // Returning here keeps the current-visibility check below from raising a second
                // event.
                return;
            }

            if(_tile.IsVisible == true)
            {
                Fsm.Event(TrueEvent);
            }
            else
            {
                Fsm.Event(FalseEvent);
            }
        }
    }
}
