/*
 * On entering its state, adds Delta to the Cooldown of every monster returned by
 * MoM_MonsterManager.FindItems, then finishes.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Changes the Cooldown for all monsters in play by the given delta")]
	public class ChangeMonsterCooldowns : HutongGames.PlayMaker.FsmStateAction
	{
		[HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmInt Delta;

        public override void OnEnter()
        {
            // An unset Delta counts as zero, so cooldowns stay as they are; a negative Delta
            // lowers them, for example Cooldown 3 with Delta -1 gives 2.
            int delta = (Delta != null) ? Delta.Value : 0;

            // The predicate drops null entries so the loop can read each monster's Cooldown.
            var monsters = MoM_MonsterManager.FindItems(m => m != null);
            if (monsters != null)
            {
                foreach (var monster in monsters)
                {
                    monster.Cooldown += delta;
                }
            }

            Finish();
        }
    }
}
