/*
 * Runs the setup flow between three panels: scenario selection, investigator selection and
 * starting items. Each button handler plays a click sound and starts a coroutine. The coroutine
 * raises BlockInput, cross-fades the panels with a fixed 0.5 second overlap and lowers BlockInput
 * again. Continuing from investigators collects the party's models and builds the starting items.
 * It then picks the variant, stores everything in GameData and shows the starting-items panel.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace FENVIBEX.MoM
{
	public class SetupViewController : MonoBehaviour
	{
        public GameObject BlockInput;

        public ScenarioSelectionController PanelScenarioSelect;
        public InvestigatorSelectionManager PanelInvestigatorSelect;
        public SetupStartingItems PanelStartingItems;

        /// <summary>
        /// Not assigned in this class and not serialized, so it starts null whenever the component
        /// loads, and null is treated below as a random choice.
        /// </summary>
        [System.NonSerialized]
        public ScenarioVariant SelectedVariant = null;

        // ___________________
        // PUBLIC METHODS

        public void LoadInvestigators()
        {
            PanelInvestigatorSelect.SetUpInvestigatorPages();
        }

        public void ContinueFromScenario()
        {
            // An in-app-purchase scenario that the IAP manager does not report as purchased stops
            // the flow here, with no sound and no transition; a null selection passes this check.
            if (PanelScenarioSelect.SelectedScenario != null && PanelScenarioSelect.SelectedScenario.IsIAP && !FENVIBEX.Common.PersistantGameObject.Instance.IAPManager.HasPurchased(PanelScenarioSelect.SelectedScenario))
            {
                return;
            }

            AudioController.PlaySound(SoundID.UI_Button1);
            StartCoroutine(CoroutineContinueFromScenario());
        }

        public void BackFromInvestigator()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            StartCoroutine(CoroutineBackFromInvestigator());
        }

        public void ContinueFromInvestigator()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            StartCoroutine(CoroutineContinueFromInvestigator());
        }

        /// <summary>
        /// Keeps only non-null variants whose required additional products are all owned, with
        /// equivalent codes accepted. The result can be empty.
        /// </summary>
        public List<ScenarioVariant> FindPossibleVariants(Scenario scenario)
        {

            List<ScenarioVariant> possibleVariants = new List<ScenarioVariant>();
            // Called from CoroutineContinueFromInvestigator when no specific variant was chosen;
            // variants keep the order they have in scenario.Variants.
            foreach (ScenarioVariant variant in scenario.Variants)
            {

                if (variant != null && UserCollectionManager.IsAllOwned(variant.RequiredAdditionalProducts, true))
                {
                    possibleVariants.Add(variant);
                }
            }
            return possibleVariants;
        }
        // ___________________
        // COROUTINES

        public IEnumerator CoroutineContinueFromScenario()
        {
            // BlockInput stays up for the whole transition so taps cannot start another. The
            // investigator panel is activated before its show coroutine runs.
            BlockInput.SetActive(true);

            PanelInvestigatorSelect.gameObject.SetActive(true);
            // The hide is started without waiting, and the fixed 0.5 second delay lets it overlap
            // with the show that follows.
            StartCoroutine(PanelScenarioSelect.CoroutineHide());
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(PanelInvestigatorSelect.CoroutineShow());
            BlockInput.SetActive(false);
        }

        public IEnumerator CoroutineBackFromInvestigator()
        {
            BlockInput.SetActive(true);

            // Mirror of the forward transition: the investigator hide runs without waiting while
            // the scenario panel is activated, then shown after 0.5 seconds.
            StartCoroutine(PanelInvestigatorSelect.CoroutineHide());
            PanelScenarioSelect.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(PanelScenarioSelect.CoroutineShow());
            BlockInput.SetActive(false);
        }

        public IEnumerator CoroutineContinueFromInvestigator()
        {
            BlockInput.SetActive(true);

            // The proceed animation runs without waiting, alongside the party collection and the
            // one second wait below.
            StartCoroutine(PanelInvestigatorSelect.CoroutineProceedToItems());

            // Get investigators
            List<InvestigatorModel> investigators = new List<InvestigatorModel>(PanelInvestigatorSelect.PartyInvestigators.Length);
            // Slots that are null, or whose investigator or Model is null, are skipped, so four
            // slots with two filled give a list of two models.
            for (int i = 0; i < PanelInvestigatorSelect.PartyInvestigators.Length; i++)
            {
                if (PanelInvestigatorSelect.PartyInvestigators[i] != null && PanelInvestigatorSelect.PartyInvestigators[i].myInvestigator != null && PanelInvestigatorSelect.PartyInvestigators[i].myInvestigator.Model != null)
                {
                    investigators.Add(PanelInvestigatorSelect.PartyInvestigators[i].myInvestigator.Model);
                }
            }

            // Starting Item Setup
            yield return new WaitForSeconds(1f);
            // Starting items are built from the scenario panel's current selection, before the
            // scenario and variant checks below.
            PanelStartingItems.Initialize(PanelScenarioSelect.SelectedScenario, investigators);

            // Investigator Null check
            if (PanelInvestigatorSelect == null || PanelInvestigatorSelect.PartyInvestigators == null)
            {
                DebugBehaviour.LogError("Investigator Panel: Party Investigators invalid");
                BlockInput.SetActive(false);
                yield break;
            }

            // Get scenario
            Scenario scenario = PanelScenarioSelect.SelectedScenario;
            if (scenario == null)
            {
                DebugBehaviour.LogError("Null scenario selected");
                BlockInput.SetActive(false);
                yield break;
            }

            // Get variant
            ScenarioVariant variant = SelectedVariant;
            // A null SelectedVariant, or one named Random Variant, is replaced by a random pick
            // among FindPossibleVariants. A null pick logs an error, releases BlockInput and ends
            // the flow before GameData is set.
            if (variant == null || variant.name == "Random Variant")
            {
                variant = FENVIBEXTools.GetRandomElement(FindPossibleVariants(scenario));
                if (variant == null)
                {
                    DebugBehaviour.LogError("Null variant selected for scenario: " + scenario);
                    BlockInput.SetActive(false);
                    yield break;
                }
            }

            // Initialize game data
            GameData.Initialize(new GameDataModel { GameScenario = scenario, GameVariant = variant, Investigators = investigators, ScenarioId = scenario.Id, VariantName = variant.SceneName });

            // Continue lock
            BlockInput.SetActive(false);
            // Input is released before the starting-items reveal, which starts without waiting;
            // its continue button stays disabled until that reveal ends.
            StartCoroutine(PanelStartingItems.CoroutineShow());
        }
    }
}
