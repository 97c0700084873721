/*
 * Stores in an FSM int the id of the investigator at a player index, or -1 when the index is
 * invalid or has no model.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("Gets the investigator id for a given player index and stores it")]
    public class GetInvestigatorId : FsmStateAction
    {
        [RequiredField]
        public FsmInt PlayerIndex;

        [RequiredField,
       UIHint(UIHint.Variable)]
        public FsmInt storeResult;

        public override void Reset()
        {
            PlayerIndex = null;
            storeResult = null;
        }

        public override void OnEnter()
        {
            if (storeResult != null)
            {
                // Setting -1 first means every failed lookup leaves -1 behind.
                storeResult.Value = -1;
                int index = (PlayerIndex != null) ? PlayerIndex.Value : -1;
                // Indices 0 to 4 pass this check but must also be below the player count. For
                // example, index 3 with 2 players stores -1 silently, while index 5 or -1 logs an
                // error.
                if (index >= 0 && index < 5)
                {
                    int playerCount = GameData.PlayerCount;
                    if (index < playerCount)
                    {
                        InvestigatorModel model = MoM_InvestigatorManager.Investigators[index];
                        if (model != null)
                            storeResult.Value = model.Id;
                    }
                }
                else
                {
                    DebugBehaviour.LogError("GetInvestigatorId: - Invalid Index");
                }
            }

            base.Finish();
        }
    }
}
