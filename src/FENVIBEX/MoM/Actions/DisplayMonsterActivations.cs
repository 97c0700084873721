/*
 * A RunFSM-based action that runs a template state machine for each ready monster, one after
 * another. A coroutine on the owner walks every non-null monster in the manager. For each monster
 * with no cooldown that is not excluded from normal activation, it applies the template overrides,
 * points the NodeMonster variable at the monster, starts the FSM, and waits until it finishes or
 * the monster dies or is queued for death. Menu input is locked after each run and restored at the
 * end, and the action finishes only through FinishAction.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;
using FENVIBEX.Common;
using System.Collections.Generic;
using FENVIBEX.Common.Actions;
using HutongGames.PlayMaker.Actions;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness - Templates")]
	public class DisplayMonsterActivations : RunFSM
	{
		public override void OnEnter()
		{
			if (runFsm == null)
			{
				FinishAction();
			}
			else
			{
				// Lets the sub-FSM restart each time it is re-enabled, since the same FSM is
				// reused for every monster.
				runFsm.RestartOnEnable = true;
				if (Owner != null)
				{
					MonoBehaviour behaviour = Owner.GetComponent<MonoBehaviour>();
					// With an owner but no MonoBehaviour to run the coroutine, the action finishes
					// at once.
					if (behaviour != null)
						behaviour.StartCoroutine(CoroutineDisplayMonsterActivations());
					else
						FinishAction();
				}
			}
		}

		IEnumerator CoroutineDisplayMonsterActivations()
		{
			IEnumerable<MoM_NodeMonster> monsters = Manager<MoM_NodeMonster>.FindItems(monster => monster != null);

			if (monsters != null)
			{
                WaitForSeconds delayWaitForTemplateReset = new WaitForSeconds(0.1f);
				bool wasMenuLocked = MoM_MenuViewManager<MoM_NodeMonster>.IsLocked;

				foreach (MoM_NodeMonster monster in monsters)
				{
					if (monster.Cooldown <= 0 && !monster.IgnoreNormalActivation)
					{
						// Overrides are refreshed and reapplied before each monster, so each run
						// starts from the template values.
						fsmTemplateControl.UpdateValues();
						fsmTemplateControl.ApplyOverrides(runFsm);

						FsmObject nodeMonsterRef = runFsm.Variables.FindFsmObject("NodeMonster");
						if (nodeMonsterRef != null)
						{
							nodeMonsterRef.ObjectType = typeof(MoM_NodeMonster);
							nodeMonsterRef.Value = monster;
						}

						runFsm.OnEnable();

						if (!runFsm.Started)
						{
							runFsm.Start();
						}
                    
						// The wait also ends on a null monster or one queued for death, so a kill
						// during the run does not stall the loop.
						while (monster != null && !monster.IsDead && !runFsm.Finished && !MoM_MonsterManager.IsMonsterQueuedForDeath(monster))
						{
							yield return null;
						}

						// Disable the menu interaction and stop the FSM
						MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
						runFsm.Stop();

                        // A short pause before the next monster, so the template can reset.
                        yield return delayWaitForTemplateReset;
					}
					// Every monster loses one cooldown per pass, whether or not it activated. A
					// cooldown of 2 therefore skips two passes and activates on the third.
					monster.Cooldown--;
				}

				MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = wasMenuLocked;
			}

			FinishAction();
		}

		/// <summary>
		/// Left empty so the action does not finish when the sub-FSM does; the coroutine ends it
		/// instead.
		/// </summary>
		protected override void CheckIfFinished()
		{ /* Do not end immediately */}

		private void FinishAction()
		{
			// The finish event is sent before Finish is called.
			Fsm.Event(finishEvent);
			Finish();
		}
	}
}
