/*
 * HideNode hides the node resolved by NodeActionBase. HideThisNode instead hides the node
 * component on the FSM's own owner and then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action hides a node")]
	public class HideNode : NodeActionBase
	{
        protected override void PerformAction()
        {
            if (_node != null)
            {
                _node.Hide();
            }
        }
	}

    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action hides the node associated with this action")]
    public class HideThisNode : FsmStateAction
    {
        public override void OnEnter()
        {
            // Finish runs even when the owner has no node component.
            MoM_NodeBase node = Owner.GetComponent<MoM_NodeBase>();
            if (node != null) node.Hide();
            Finish();
        }
    }
}
