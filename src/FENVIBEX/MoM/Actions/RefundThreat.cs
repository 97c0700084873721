/*
 * Looks up the MoM_MythosEvent on the FSM's owner and passes its model's ThreatCost to
 * GameData.RefundThreat. Without that component or its model, only Finish runs.
 */
namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    public class RefundThreat : HutongGames.PlayMaker.FsmStateAction
    {
        public override void OnEnter()
        {
            if(Fsm != null && Fsm.Owner != null)
            {
                MoM_MythosEvent mythosEvent = Fsm.Owner.GetComponent<MoM_MythosEvent>();
                if(mythosEvent != null && mythosEvent.Model != null)
                {
                    GameData.RefundThreat(mythosEvent.Model.ThreatCost);
                }
            }

            Finish();
        }
    }
}
