/*
 * Plays a monster's cached attack FSM through to its end from a PlayMaker state. OnEnter reads the
 * monster node from the FSM object and starts a coroutine on the owner. The coroutine restarts
 * that FSM if it had finished, sends it the start event and waits until it finishes again. Only
 * then does FinishAction run.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness - Templates")]
    public class DisplayMonsterMovementSequence : FsmStateAction
    {
        public FsmObject Monster;

        [Tooltip("Event to send when the FSM has finished (usually because it ran a Finish FSM action).")]
        public FsmEvent finishEvent;

        private MoM_NodeMonster _monsterNode;

        public override void Reset()
        {
            base.Reset();
            _monsterNode = null;
        }


        public override void OnEnter()
        {
            if (Monster != null)
            {
                _monsterNode = Monster.Value as MoM_NodeMonster;
                // A missing or non-monster object ends the action at once, and no coroutine
                // starts.
                if (_monsterNode == null) { FinishAction(); return; }
                Fsm.Owner.StartCoroutine(CoroutineDisplayMonsterMovementSequence());
            }
            else FinishAction();
        }

        IEnumerator CoroutineDisplayMonsterMovementSequence()
        {
            PlayMakerFSM fsmComp = MoM_MonsterManager.GetCachedMonsterAttackFSM(_monsterNode.Model);
            if (fsmComp != null)
            {
                if (fsmComp.Fsm.Finished) fsmComp.Fsm.Start();
                yield return null;

                fsmComp.SendEvent("MONSTER/ATTACK/START");
                while (!fsmComp.Fsm.Finished) yield return null;
            }

            FinishAction();
        }

        /// <summary>
        /// When finishEvent is set, the FSM moves on through that event and Finish is not called;
        /// otherwise the action simply finishes.
        /// </summary>
        void FinishAction()
        {
            if (finishEvent != null)
                Fsm.Event(finishEvent);
            else base.Finish();
        }


    }
}
