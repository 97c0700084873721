/*
 * Shows a localized message in the monster menu, or in the item menu for any other MenuType, and
 * can lock that menu. The state stays active until the menu calls OnProgress. OnProgress finishes,
 * records the message in MoM_MasterMessageCache under the current round, unlocks the menu and
 * sends NEXT.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Note("Show a normal message in one of the in-game menus")]
    public class ShowMenuMessage : FsmStateAction
    {
        [Tooltip("The message to be displayed")]
        public MoM_LocalizationPacket Message;

        public MenuType Menu;
        public bool LockMenu;

        public override void Reset()
        {
            Message = null;
            // After Reset, LockMenu is true, so the menu is locked while the message is shown.
            LockMenu = true;

            base.Reset();
        }

        public override void OnEnter()
        {
            if(Message != null)
            {
                // The resolved text is stored on the packet before the packet is handed to the
                // menu and, later, to the message cache.
                Message.LocalizedValue = Message.ResolveLocalization();
            }

            if(Menu == MenuType.Monster)
            {
                MoM_MenuViewManager<MoM_NodeMonster>.ShowMessage(Message, OnProgress);

                // The lock is set after ShowMessage has been called for the same menu.
                if(LockMenu == true)
                {
                    MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
                }
            }
            else
            {
                MoM_MenuViewManager<MoM_NodeItem>.ShowMessage(Message, OnProgress);

                if(LockMenu == true)
                {
                    MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
                }
            }
        }

        private void OnProgress()
        {
            Finish();

            MoM_MasterMessageCache.AddMessage(GameData.Round, Message);

            // ReleaseLocks clears the lock even when LockMenu was false, so a lock set earlier on
            // that menu is released too.
            ReleaseLocks();

            if(Fsm != null)
            {
                Fsm.Event("NEXT");
            }
        }

        /// <summary>
        /// Unlocks only the menu chosen by Menu; the other menu's lock is untouched.
        /// </summary>
        protected void ReleaseLocks()
        {
            if(Menu == MenuType.Monster)
            {
                MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = false;
            }
            else
            {
                MoM_MenuViewManager<MoM_NodeItem>.IsLocked = false;
            }
        }
    }
}
