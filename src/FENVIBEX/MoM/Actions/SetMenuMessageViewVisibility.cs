/*
 * Shows or hides the message view of the monster menu, or of the item menu for any other MenuType,
 * according to IsVisible. It then finishes. When IsVisible is unset, only Finish runs.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Note("Set the visibility of the message view in one of the in-game menus")]
    public class SetMenuMessageViewVisibility : FsmStateAction
    {
        [RequiredField()]
        [Tooltip("The visibility of the message view")]
        public FsmBool IsVisible;
        [Tooltip("The menu to set visibility of the message view for")]
        public MenuType Menu;

        public override void OnEnter()
        {
            if(IsVisible != null)
            {
                // Any MenuType other than Monster goes to the item menu.
                if(Menu == MenuType.Monster)
                {
                    MoM_MenuViewManager<MoM_NodeMonster>.SetMessageViewVisibility(IsVisible.Value);
                }
                else
                {
                    MoM_MenuViewManager<MoM_NodeItem>.SetMessageViewVisibility(IsVisible.Value);
                }
            }

            Finish();
        }
    }
}
