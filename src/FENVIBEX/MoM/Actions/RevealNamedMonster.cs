/*
 * Reveals the monster node resolved by MonsterNodeActionBase with Reveal(true), then assigns
 * MonsterName to it.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action reveals a node")]
    public class RevealNamedMonster : MonsterNodeActionBase
    {
        public LocalizationPacket MonsterName;

        protected override void PerformAction()
        {
            if(_monster != null)
            {

                _monster.Reveal(true);
                _monster.MonsterName = MonsterName;
            }
            
        }
    }
}
