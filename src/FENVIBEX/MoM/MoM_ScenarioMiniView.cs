/*
 * Shows a single scenario tile and reports clicks on it through the Selected event. LoadView
 * stores the scenario, locks and tints the image when the scenario is an unpurchased purchasable
 * one or unavailable, and shows exactly one detail widget chosen by the sort filter. The texture
 * it assigns is released when the tile is destroyed.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_ScenarioMiniView : MonoBehaviour
    {
        /// <summary>
        /// Subscribed by MoM_QuickSelectView when it creates the tile.
        /// </summary>
        public event MoM_QuickSelectView.ScenarioMiniviewSelected Selected;

        public GameObject LockedImage;
        public UITexture ScenarioImage;
        public UILabel LabelScenarioTitle;
        public UILabel LabelTimeLength;
        public UISprite[] SpritesDifficulty;
        public UITable TableDifficulty;
        /// <summary>
        /// Tint applied to the image while the scenario is locked; unlocked scenarios use white.
        /// </summary>
        public Color CrackedColor;

        /// <summary>
        /// Holds the texture most recently assigned by LoadView, so OnDestroy can release it.
        /// </summary>
        private Texture _scenarioImage;

        public Scenario Model
        {
            get
            {
                return _model;
            }
        }
        private Scenario _model;

        /// <summary>
        /// The click sound plays only when something is subscribed, so a tile with no listener
        /// stays silent.
        /// </summary>
        public void OnClicked()
        {
            if (Selected != null)
            {
                Selected(this);
                AudioController.PlaySound(SoundID.UI_Button2);
            }
        }

        private void OnDestroy()
        {
            if (_scenarioImage != null)
            {
                Resources.UnloadAsset(_scenarioImage);
            }
        }

        /// <summary>
        /// All three detail widgets are hidden first, then the switch turns on just the one the
        /// filter calls for.
        /// </summary>
        public void LoadView(MoM_QuickSelectView.SortFilter filter, Scenario model)
        {
            _model = model;

            LabelScenarioTitle.gameObject.SetActive(false);
            LabelTimeLength.gameObject.SetActive(false);
            TableDifficulty.gameObject.SetActive(false);

            bool isIAP = model.IsIAP;
            bool hasPurchased = PersistantGameObject.Instance.IAPManager.HasPurchased(model);

            // Locked means purchasable-but-not-owned or not available; the same test drives the
            // lock image and the tint below.
            LockedImage.SetActive((isIAP && !hasPurchased) || !model.IsAvailable());
            ScenarioImage.color = ((isIAP && !hasPurchased) || !model.IsAvailable()) ? CrackedColor : Color.white;
            _scenarioImage = model.Image.Asset;
            ScenarioImage.mainTexture = _scenarioImage;

            switch (filter)
            {
                case MoM_QuickSelectView.SortFilter.Release:
                case MoM_QuickSelectView.SortFilter.Alphabetical:
                    LabelScenarioTitle.text = Localization.Get(model.Name.Key);
                    LabelScenarioTitle.gameObject.SetActive(true);
                    break;
                case MoM_QuickSelectView.SortFilter.DifficultyHighFirst:
                case MoM_QuickSelectView.SortFilter.DifficultyLowFirst:
                    // SpritesDifficulty needs at least 5 entries. Example: level 3 turns on
                    // sprites 0–2 and hides 3 and 4.
                    for (int i = 0; i < 5; i++)
                    {
                        if (model.DifficultyLevel > i)
                        {
                            SpritesDifficulty[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            SpritesDifficulty[i].gameObject.SetActive(false);
                        }
                    }

                    TableDifficulty.gameObject.SetActive(true);
                    // Asks the table to lay out its children again, so only the active pips are
                    // packed together.
                    TableDifficulty.repositionNow = true;
                    break;
                case MoM_QuickSelectView.SortFilter.TimeHighFirst:
                case MoM_QuickSelectView.SortFilter.TimeLowFirst:
                    LabelTimeLength.text = Localization.Format("UI_TIME_ESTIMATE", model.MinDuration, model.MaxDuration);
                    LabelTimeLength.gameObject.SetActive(true);
                    break;
            }
        }
    }
}
