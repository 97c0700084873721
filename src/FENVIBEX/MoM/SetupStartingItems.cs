/*
 * Drives the starting-items panel of game setup. Initialize builds one StartingItem view for each
 * item the scenario generates for the chosen investigators, sorts them by type and then by
 * localized name, and lays them out in a grid. CoroutineShow fades the panel in, reveals the items
 * one by one, fades in the clue-token count and finally enables the continue button. CoroutineHide
 * fades the panel out and deactivates it. Initialize must succeed before CoroutineShow, which logs
 * an error and stops when no item list exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class SetupStartingItems : MonoBehaviour
	{
        public TweenAlpha PanelAlpha;
        public TweenAlpha ClueTokenAlpha;

        public StartingItem StartingItemPrefab;
        public UIGrid ItemsGrid;
        public UILabel StartingClueTokens;
        public UIButton ContinueButton;

        /// <summary>
        /// _startingItems is replaced with a new list on each Initialize that gets past the item
        /// check; it stays null if no call ever got that far.
        /// </summary>
        private List<ItemModel> _items;
        private List<StartingItem> _startingItems;

        public void Initialize(Scenario scenarioModel, List<InvestigatorModel> investigators)
        {
            // Scenario null?
            if (scenarioModel == null)
            {
                DebugBehaviour.LogError("Cannot initialize null scenario");
                return;
            }

            MoMDBManager.CollectionManager.Reset();
            _items = scenarioModel.GenerateStartingItems(investigators);
            // An empty or null list returns here before _startingItems is touched, so after a
            // first failed call CoroutineShow logs an error and stops.
            if (_items == null || _items.Count() <= 0)
            {
                DebugBehaviour.LogError("No starting items for scenario: " + scenarioModel);
                return;
            }
            _items.Sort(ComparisonStartingItems);

            _startingItems = new List<StartingItem>();
            // The continue button stays disabled and the clue-token label invisible until
            // CoroutineShow has played its reveal.
            ContinueButton.isEnabled = false;
            StartingClueTokens.alpha = 0f;

            foreach (ItemModel item in _items)
            {
                StartingItem startingItem = Instantiate(StartingItemPrefab);
                _startingItems.Add(startingItem);
                // Each view is parented under the grid and its local scale reset to one, keeping
                // it at prefab size inside the grid.
                startingItem.transform.parent = ItemsGrid.transform;
                startingItem.transform.localScale = Vector3.one;
                startingItem.Initialize(item);
            }

            // Reposition lays out the children once, after all of them are parented.
            ItemsGrid.Reposition();
        }

        public IEnumerator CoroutineShow()
        {
            if (GameData.Scenario != null)
            {
                LocalizedTextNGUI clueTokenTextLocalization = StartingClueTokens.GetComponent<LocalizedTextNGUI>();
                if (clueTokenTextLocalization != null)
                {
                    // Without a LocalizedTextNGUI on the label, the localized format string is
                    // filled directly with String.Format and the clue-token count.
                    clueTokenTextLocalization.UpdateLocalization(new LocalizationPacket("SETUP_STARTING_CLUETOKEN"), GameData.Scenario.StartingClueTokens);
                }
                else
                {
                    StartingClueTokens.text = String.Format(Localization.Get("SETUP_STARTING_CLUETOKEN"), GameData.Scenario.StartingClueTokens);
                }
            }

            // Null element check (should not happen)
            if (_startingItems == null)
            {
                DebugBehaviour.LogError("No starting items");
                yield break;
            }
            // The object is activated before the fade-in plays; the 0.8 second wait lets the panel
            // fade in before any item appears.
            gameObject.SetActive(true);
            PanelAlpha.PlayForward();
            yield return new WaitForSeconds(0.8f);

            // Show items
            if (_startingItems.Count > 0)
            {
                // Each item plays a slide-in sound and gets 0.15 seconds before the next, so six
                // items take 0.9 seconds.
                foreach (StartingItem item in _startingItems)
                {
                    AudioController.PlaySound(SoundID.UI_PaperSlideIn);
                    item.ShowItem();
                    yield return new WaitForSeconds(0.15f);
                }
            }
            else
            {
                Debug.Log("Item List is EMPTY");
            }

            
            // The clue-token label fades in after the items; the continue button is enabled only
            // after a further 0.75 seconds, at the very end.
            ClueTokenAlpha.PlayForward();
            yield return new WaitForSeconds(0.75f);
            AudioController.PlaySound(SoundID.UI_PaperSlideOut);
            ContinueButton.isEnabled = true;
        }

        /// <summary>
        /// Waits for the panel's reverse fade to finish before deactivating the object.
        /// </summary>
        public IEnumerator CoroutineHide()
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(PanelAlpha));
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Comparison for List.Sort. Null items sort after all others, and items of different Type
        /// compare by Type. Items of equal Type compare by the localized text of Name.Key, with a
        /// null Name after named ones. For example, two items of the same Type whose names localize
        /// to Lantern and Knife give a positive result, so Knife comes first.
        /// </summary>
        private int ComparisonStartingItems(ItemModel itemA, ItemModel itemB)
        {
            if (itemA == null)
            {
                if (itemB == null) return 0;
                return 1;
            }
            else if (itemB == null)
            {
                if (itemA == null) return 0;
                return -1;
            }

            if (itemA.Type != itemB.Type)
            {
                return itemA.Type.CompareTo(itemB.Type);
            }
            else
            {
                if (itemA.Name == null)
                {
                    if (itemB.Name == null) return 0;
                    return 1;
                }
                else if (itemB.Name == null)
                {
                    if (itemA.Name == null) return 0;
                    return -1;
                }

                // String.Compare with two strings uses the current culture, and the text is
                // localized, so the name order can change with the game language.
                return System.String.Compare(Localization.Get(itemA.Name.Key), Localization.Get(itemB.Name.Key));
            }
        }
    }
}
