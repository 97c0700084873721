/*
 * Casts the chosen MoM_NodeMonster.TokenType to its integer value and writes it into the CopyID of
 * the monster resolved by MonsterNodeActionBase. Nothing happens when no monster was resolved.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("This action will assign a token to a specific monster")]
	public class AssignMonsterID : MonsterNodeActionBase
	{
        public MoM_NodeMonster.TokenType MonsterID;

        protected override void PerformAction()
        {
            if (_monster == null)
            {
                return;
            }

            _monster.CopyID = (int)MonsterID;
        }
    }
}
