/*
 * Base for actions on a MoM_NodeBase. OnEnter resolves the component from the Node game object and
 * caches it. It calls the subclass's PerformAction only when the component exists, and finishes
 * the state on every path.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    public abstract class NodeActionBase : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.CheckForComponent(typeof(MoM_NodeBase))]
        public HutongGames.PlayMaker.FsmGameObject Node;

        protected MoM_NodeBase _node = null;

        protected abstract void PerformAction();

        public override void Reset()
        {
            // The cache is cleared together with the variable, so a reset action cannot reuse the
            // component of an earlier node.
            Node = null;
            _node = null;

            base.Reset();
        }

        public override void OnEnter()
        {
            // A missing node logs a warning and finishes, so the FSM does not wait in this state.
            if(Node == null || Node.Value == null)
            {
                Debug.LogWarning("Node is null");
                Finish();
                return;
            }

            // Looked up again whenever the Node variable points at a different object.
            if(_node == null || _node.gameObject != Node.Value)
            {
                _node = Node.Value.GetComponent<MoM_NodeBase>();
            }

            if(_node != null)
            {
                PerformAction();
            }

            Finish();
        }
    }
}
