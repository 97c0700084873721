/*
 * Reveals the node from NodeActionBase and, when Highlight is on, asks HighlightPool for a
 * highlight object. The callback lifts the node in sorting order and places the highlight just
 * under it. OnExit returns the highlight to the pool, and the pool's completion callback restores
 * the node's original sorting order.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action reveals a node")]
    public class RevealNode : NodeActionBase
    {
        [Tooltip("Whether or not to highlight this node")]
        public FsmBool Highlight;

        private GameViewHighlight _highlight;

        protected override void PerformAction()
        {
            if(_node != null)
            {
                _node.Reveal(true);

                if(Highlight != null && Highlight.Value == true)
                {

                    // The highlight arrives through this callback, so _highlight is set only once
                    // the pool calls back.
                    HighlightPool.HighlightNode(_node, 0f, true, delegate (GameViewHighlight newObject) {
                        if (newObject != null && _node != null)
                        {
                            // Example: a node at order 5 moves to 7 and its highlight goes to 6,
                            // still above anything else at 5.
                            _node.SortingOrder += 2;
                            newObject.InitializeHighlight(_node.NodeSprite, MoM_Globals.Color_Highlights);
                            newObject.SetSortingLayer(_node.SortingLayerName, _node.SortingOrder - 1);
                        }
                        _highlight = newObject;
                    });
                }
            }
        }
        
        public override void OnExit()
        {
            base.OnExit();

            // OnClearHighlightCompleted is the callback that restores the node's original sorting
            // order.
            if(_highlight != null)
            {
                HighlightPool.ClearHighlight(_highlight, OnClearHighlightCompleted);
                _highlight = null;
            }
        }

        public override void Reset()
        {
            // Reset only creates Highlight when it is missing, defaulting it to true; an existing
            // value is kept.
            if(Highlight == null)
            {
                Highlight = new FsmBool();
                Highlight.Value = true;
            }
        }

        private void OnClearHighlightCompleted()
        {
            if(_node != null)
            {
                _node.SortingOrder = _node.OriginalSortingOrder;
            }
        }
    }
}
