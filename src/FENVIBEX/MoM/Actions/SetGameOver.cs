/*
 * For a manual quit, stores EndCutscene as MoM_InGameMenuManager.LoseScenarioCutscene without
 * ending the game. Otherwise it ends the game through GameController.EndGame with IsVictory and
 * the cutscene. ErrorCheck flags an INVALID cutscene in the editor.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class SetGameOver : FsmStateAction
    {
        public Cutscene EndCutscene = Cutscene.INVALID;
        [RequiredField()]
        public FsmBool IsForManualQuit;
        [RequiredField()]
        public FsmBool IsVictory;

        public override void Reset()
        {
            EndCutscene = Cutscene.INVALID;
            IsVictory = null;
            IsForManualQuit = null;

            base.Reset();
        }

        public override void OnEnter()
        {
            // IsForManualQuit is read without a null check, so it must be assigned. When IsVictory
            // is null, only Finish runs.
            if(IsForManualQuit.Value)
            {
                MoM_InGameMenuManager.LoseScenarioCutscene = EndCutscene;
            }
            else if(IsVictory != null)
            {
                GameController.EndGame(IsVictory.Value, EndCutscene);
            }

            Finish();
        }

        public override string ErrorCheck()
        {
            if(EndCutscene == Cutscene.INVALID)
            {
                return "EndCutscene is Invalid";
            }

            return base.ErrorCheck();
        }
    }
}
