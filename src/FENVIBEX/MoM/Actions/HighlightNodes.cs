/*
 * Highlights a set of visible nodes with pooled highlights and removes them when the state exits.
 * OnEnter raises each node's sorting order and requests a highlight from the pool. The pool's
 * callback binds that highlight to the node found through _spawnIndex. The action finishes right
 * after OnEnter, so the highlights stay until OnExit restores the original sorting and returns
 * them to the pool.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class HighlightNodes : FsmStateAction
    {
        public FsmGameObject[] Nodes;

        [Tooltip("The color of the highlights")]
        public FsmColor HighlightColor;

        /// <summary>
        /// OnSpawnHighlight looks up the node by this index, so a highlight is matched to the right
        /// node only while the loop is still on that node's index.
        /// </summary>
        int _spawnIndex;

        public override void Reset()
        {
            Nodes = null;
            HighlightColor = MoM_Globals.Color_Highlights;
            _spawnIndex = 0;
            base.Reset();
        }

        public override void OnEnter()
        {
            if (Nodes != null)
            {
                _spawnIndex = 0;
                for (int intIndex = 0; intIndex < Nodes.Length; intIndex++)
                {
                    _spawnIndex = intIndex;
                    if (Nodes[intIndex] != null)
                    {
                        MoM_NodeBase node = Nodes[intIndex].GetComponent<MoM_NodeBase>();
                        if (node != null && node.IsVisible)
                        {
                            // Raising the order by two lets the highlight sit one order below the
                            // node yet above the node's old order. For example, order 5 becomes 7,
                            // and the highlight is placed at 6.
                            node.SortingOrder += 2;
                            HighlightPool.HighlightNode(node, 0, false, OnSpawnHighlight);
                        }
                    }
                }
            }

            base.Finish();
        }

        public override void OnExit()
        {
            // Every element with a node component is reset here, including nodes skipped as
            // invisible on enter. Each gets OriginalSortingOrder back and has its highlight
            // cleared.
            if (Nodes != null)
            {
                for (int index = 0; index < Nodes.Length; index++)
                {
                    if (Nodes[index] != null)
                    {
                        MoM_NodeBase node = Nodes[index].GetComponent<MoM_NodeBase>();
                        if (node != null)
                        {
                            node.SortingOrder = node.OriginalSortingOrder;
                            HighlightPool.ClearHighlight(node.Highlight);
                            node.Highlight = null;
                        }
                    }
                }
            }
        }

        public override string ErrorCheck()
        {
            if (Nodes != null)
            {
                for (int index = 0; index < Nodes.Length; index++)
                {
                    if (Nodes[index] != null)
                    {
                        MoM_NodeBase node = Nodes[index].GetComponent<MoM_NodeBase>();
                        if (node == null)
                            return "Element " + index + " is not a valid node.";
                    }
                }
            }

            return base.ErrorCheck();
        }

        void OnSpawnHighlight(GameViewHighlight highlight)
        {
            if (highlight != null && HighlightColor != null && Nodes != null && Nodes[_spawnIndex] != null)
            {
                MoM_NodeBase node = Nodes[_spawnIndex].GetComponent<MoM_NodeBase>();
                if (node != null)
                {
                    node.Highlight = highlight;
                    highlight.InitializeHighlight(node.NodeSprite, HighlightColor.Value);
                    highlight.SetSortingLayer(node.SortingLayerName, node.SortingOrder - 1);
                }
            }
        }
    }
}
