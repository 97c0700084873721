/*
 * Stores the MoM_NodeMonster held in MenuItem as MoM_MonsterManager.MostRecentMonster and
 * finishes. MenuItem must hold the component itself; a game object fails the as cast and leaves
 * the previous value.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{   
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness - Templates")]
    public class SetMostRecentMonster : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.Tooltip("The monster to set as MostRecentMonster")]
        public HutongGames.PlayMaker.FsmObject MenuItem;

        public override void Reset()
        {
            MenuItem = null;
        }

        public override void OnEnter()
        {
            if(MenuItem != null)
            {
                MoM_NodeMonster tmpMonster = MenuItem.Value as MoM_NodeMonster;

                if(tmpMonster != null)
                {
                    MoM_MonsterManager.MostRecentMonster = tmpMonster;
                }
            }

            Finish();
        }
    }
}
