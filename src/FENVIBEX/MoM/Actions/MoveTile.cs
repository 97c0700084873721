/*
 * Moves a MapTile to the position and rotation of another game object's transform. The move runs
 * as a coroutine on the FSM owner, and the state finishes only after that move coroutine
 * completes.
 */
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Move a tile to the given transform")]
    public class MoveTile : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.CheckForComponent(typeof(FENVIBEX.Common.MapTile))]
        public HutongGames.PlayMaker.FsmGameObject Tile;

        [HutongGames.PlayMaker.RequiredField()]
        public HutongGames.PlayMaker.FsmGameObject Transform;

        public override void OnEnter()
        {
            // OnEnter returns at once, and the state stays active until the coroutine reaches
            // Finish.
            Fsm.Owner.StartCoroutine(CoroutineMoveTile());
        }

        IEnumerator CoroutineMoveTile()
        {
            // Missing variables or components skip the move, but Finish is still reached.
            if(Transform!=null && Tile != null)
            {
                Transform gotoPoint = Transform.GetComponent<Transform>();
                FENVIBEX.Common.MapTile gotoTile = Tile.GetComponent<FENVIBEX.Common.MapTile>();

                if(gotoTile != null && gotoPoint != null)
                {
                    // Yielding on the nested coroutine waits for the tile's move to end before
                    // Finish runs.
                    yield return Fsm.Owner.StartCoroutine(gotoTile.CoroutineMove(gotoPoint.position, gotoPoint.rotation, true));
                }
            }

            Finish();
        }
    }
}
