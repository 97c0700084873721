/*
 * Sets Toughness on the monster from MonsterNodeActionBase to HitPoints. Zero or negative values
 * are ignored, so an input of 0 keeps the old value.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This action will assign a new hit points maximum to a specific monster")]
    public class SetMonsterHP : MonsterNodeActionBase
    {
        [RequiredField()]
        public FsmInt HitPoints;

        protected override void PerformAction()
        {
            if(_monster == null)
            {
                return;
            }

            if(HitPoints != null && HitPoints.Value > 0)
            {
                _monster.Toughness = HitPoints.Value;
            }
        }        
    }
}
