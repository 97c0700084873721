/*
 * Sends MOM/EXPLORE to the PlayMakerFSM on the node resolved by the base class, and does nothing
 * when the node or its FSM is missing.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action triggers the node explore logic.")]
	public class ExploreNode : NodeActionBase
	{
        protected override void PerformAction()
        {
            if (_node != null)
            {
                PlayMakerFSM nodeFSM = _node.GetComponent<PlayMakerFSM>();
                if (nodeFSM != null) nodeFSM.SendEvent("MOM/EXPLORE");
            }
        }
	}
}
