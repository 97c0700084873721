/*
 * Moves the node resolved by NodeActionBase to the world position of the SpawnPoint game object.
 * Only the position is taken from the spawn point.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Move a node to the same position of a spawning point")]
    public class MoveNode : NodeActionBase
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.CheckForComponent(typeof(MoM_SpawnPoint))]
        public HutongGames.PlayMaker.FsmGameObject SpawnPoint;

        protected override void PerformAction()
        {
            // Without a spawn point nothing moves, and the base class still finishes the state.
            if(_node != null 
                && SpawnPoint != null
                && SpawnPoint.Value != null)
            {
                _node.MoveTo(SpawnPoint.Value.transform.position, true);
            }
        }
    }
}
