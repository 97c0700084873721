/*
 * Works through the monster manager's pending-death queue one monster at a time. Each dequeued
 * monster is removed from the monster manager. The next one is dequeued only after the current
 * one's death sequence stops running, and the action finishes once the queue returns null.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness - Templates")]
    public class DisplayPendingDeaths : FsmStateAction
    {
        public override void OnEnter()
        {
            // With no owner, no coroutine starts and Finish is never called.
            if (Fsm.Owner != null)
                Fsm.Owner.StartCoroutine(CoroutineDisplayPendingDeaths());
        }

        IEnumerator CoroutineDisplayPendingDeaths()
        {         
            MoM_NodeMonster monsterPendingDeath = MoM_MonsterManager.DequeuePendingDeath();
            while (monsterPendingDeath != null)
            {
                // Remove the monster from play now that its killed
                Manager<MoM_NodeMonster>.RemoveItem(monsterPendingDeath);

                // Display the dead monster at the node
                while(monsterPendingDeath.IsExecutingDeathSequence) yield return null;
                monsterPendingDeath = MoM_MonsterManager.DequeuePendingDeath();
            }

            base.Finish();
        }
    }
}
