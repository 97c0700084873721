/*
 * Calls Show or Hide on the monster menu manager, or on the item menu manager for any other
 * MenuType, according to IsVisible. It then finishes. Example: IsVisible false with Menu set to
 * Monster calls MoM_MenuViewManager<MoM_NodeMonster>.Hide.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Note("Set the visibility of one of the in-game menus")]
    public class SetMenuVisibility : FsmStateAction
    {
        [RequiredField()]
        [Tooltip("The visibility of the menu")]
        public FsmBool IsVisible;
        [Tooltip("The menu to set visibility for")]
        public MenuType Menu;

        public override void OnEnter()
        {
            // When IsVisible is unset, neither menu changes and the state simply finishes.
            if(IsVisible != null)
            {
                if(IsVisible.Value)
                {
                    if(Menu == MenuType.Monster)
                    {
                        MoM_MenuViewManager<MoM_NodeMonster>.Show();
                    }
                    else
                    {
                        MoM_MenuViewManager<MoM_NodeItem>.Show();
                    }
                }
                else
                {
                    if(Menu == MenuType.Monster)
                    {
                        MoM_MenuViewManager<MoM_NodeMonster>.Hide();
                    }
                    else
                    {
                        MoM_MenuViewManager<MoM_NodeItem>.Hide();
                    }
                }
            }

            Finish();
        }
    }
}
