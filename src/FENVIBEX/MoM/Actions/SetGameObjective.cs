/*
 * Stores the objective, win cutscene and win flag on GameController. It then either shows the
 * objective in a centred popup or finishes at once. With the popup, the state stays active until
 * the popup calls OnProgress, which finishes, hides the message and sends NEXT.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class SetGameObjective : FsmStateAction
    {
        [RequiredField()]
        public LocalizationPacket Objective;
        public FsmBool ShowMessage;
        [RequiredField()]
        public bool WinConditionEnabled = false;
        public Cutscene WinCutscene = Cutscene.INVALID;

        public override void OnEnter()
        {
            // These are written before any popup, so the new objective is in place even while the
            // message is open.
            GameController.CurrentObjective = Objective;
            GameController.CurrentWinCutscene = WinCutscene;
            GameController.IsWinEnabled = WinConditionEnabled;

            if(ShowMessage != null && ShowMessage.Value == true)
            {
                MessageViewManager.ShowNormal(Objective, default(PopupStyle), new PopupPlacement(false, PopupPlacement.PopupCenterOn.Center, Vector3.zero), OnProgress);
            }
            else
            {
                // Without the popup, OnProgress only finishes, because its hide and NEXT branch
                // depends on ShowMessage.
                OnProgress();
            }
        }

        public override void Reset()
        {
            WinCutscene = Cutscene.INVALID;
            Objective = null;

            base.Reset();
        }

        /// <summary>
        /// In the editor, a win condition must come with a win cutscene.
        /// </summary>
        public override string ErrorCheck()
        {
            // Only an enabled win condition paired with an INVALID cutscene is flagged; a cutscene
            // without a win condition passes.
            if(WinCutscene == Cutscene.INVALID && WinConditionEnabled == true)
            {
                return "Objective has WinCondition, with no WinCutscene";
            }

            return base.ErrorCheck();
        }

        private void OnProgress()
        {
            // Finish runs before the message is hidden and NEXT is sent.
            Finish();

            if(ShowMessage != null && ShowMessage.Value == true)
            {
                MessageViewManager.Hide();
                if(Fsm != null)
                {
                    Fsm.Event("NEXT");
                }
            }
        }
    }
}
