using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DefeatAllMonsters : FsmStateAction
	{
		public override void OnEnter()
		{
			if(Manager<MoM_NodeMonster>.Count > 0)
			{
				// Runs on the owner so the state waits until each death sequence has played out.
				Fsm.Owner.StartCoroutine(CoroutineDefeatAllMonsters());
			}
			else
			{
				Finish();
			}
		}
	
		IEnumerator CoroutineDefeatAllMonsters()
		{
			while(Manager<MoM_NodeMonster>.Count > 0)
			{
				// Always takes index zero because RemoveItem shrinks the list, a destroyed entry
				// too; the loop ends only when the manager is empty.
				MoM_NodeMonster curMonster = Manager<MoM_NodeMonster>.GetItemAtIndex(0);
				Manager<MoM_NodeMonster>.RemoveItem(curMonster);
				if(curMonster != null)
				{
					// Waits for one monster's death sequence before removing the next, so deaths
					// play one at a time.
					while(curMonster != null && curMonster.IsExecutingDeathSequence)
					{
						yield return null;
					}
				}
			}
			Finish();
		}
	}
}
