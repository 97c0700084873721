/*
 * Adds the Delay value to the Cooldown of the monster resolved into _monster by
 * MonsterNodeActionBase. Nothing happens when no monster was resolved or Delay is unset; for
 * example, Cooldown 1 with Delay 2 becomes 3.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Adds a turn delay to the activation of a specific monster")]
	public class AddActivationDelay : MonsterNodeActionBase
	{
		[HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmInt Delay;

        protected override void PerformAction()
        {
            if(_monster == null)
            {
                return;
            }

            if (Delay != null)
            {
                _monster.Cooldown += Delay.Value;
            }
        }
    }
}
