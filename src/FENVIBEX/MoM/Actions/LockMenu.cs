/*
 * Sets the static IsLocked flag to the Locked value on the monster menu manager, or on the item
 * menu manager for any other MenuType. It then finishes.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness - Templates")]
    public class LockMenu : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.Tooltip("Whether or not the menu will be locked")]
        public HutongGames.PlayMaker.FsmBool Locked;
        public MenuType Menu;
        
        public override void Reset()
        {
            // After a reset Locked is null, so OnEnter leaves both menus unchanged until a value
            // is assigned.
            Locked = null;
        }

        public override void OnEnter()
        {
            if(Locked != null)
            {
                if(Menu == MenuType.Monster)
                {
                    MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = Locked.Value;
                }
                else
                {
                    MoM_MenuViewManager<MoM_NodeItem>.IsLocked = Locked.Value;
                }
            }

            Finish();
        }
    }
}
