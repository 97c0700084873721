/*
 * Tells the game controller to end the current phase, passing true, and finishes straight away.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class ForceEndCurrentPhase : FsmStateAction
    {
        public override void OnEnter()
        {
            GameController.EndCurrentPhase(true);
            Finish();
        }
    }
}
