/*
 * PlayMaker action that raises TrueEvent or FalseEvent for the node resolved by NodeActionBase.
 * TrueEvent needs the node to have been revealed and, when CheckCurrentVisibility is on, to be
 * visible now as well.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class IsNodeRevealed : NodeActionBase
    {
        [RequiredField()]
        public FsmEvent TrueEvent;
        [RequiredField()]
        public FsmEvent FalseEvent;

        [Tooltip("Set to true if the node must also be currently visible")]
        public FsmBool CheckCurrentVisibility = true;

        public override void Reset()
        {
            if(CheckCurrentVisibility != null)
            {
                CheckCurrentVisibility.Value = true;
            }

            TrueEvent = null;
            FalseEvent = null;
            
            // Reset sets the visibility check back to true and clears both events before the base
            // clears the node and its cache.
            base.Reset();
        }

        protected override void PerformAction()
        {
            // With no node or no visibility setting, neither event is raised, and the base class
            // still calls Finish after this returns.
            if(_node == null || CheckCurrentVisibility == null)
            {
                return;
            }

            var currVisibility = CheckCurrentVisibility.Value;

            if(_node.HasBeenRevealed)
            {
                // With the check off, a revealed node gives TrueEvent whatever its current
                // visibility. With it on, a revealed but hidden node gives FalseEvent.
                if((currVisibility == true && _node.IsVisible == true) || currVisibility == false)
                {
                    Fsm.Event(TrueEvent);
                }
                else
                {
                    Fsm.Event(FalseEvent);
                }
            }
            else
            {
                Fsm.Event(FalseEvent);
            }


        }
    }
}
