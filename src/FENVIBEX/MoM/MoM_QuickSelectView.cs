/*
 * Drives a scrollable list of scenario tiles that can be re-sorted and used to jump straight to
 * one scenario. InitializeScenarios runs once, creating one tile per scenario. DisplayScenarios
 * then orders the scenario list by the chosen filter and loads each tile from the list entry at
 * the same index. It also hands that list to the ScenarioSelectionController, so the controller
 * pages through scenarios in the order shown here. Show, Hide and the tile-selected handler block
 * input on the controller while the fade tween plays, and picking a tile loads that scenario in
 * the controller before hiding the list.
 */
using FENVIBEX.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_QuickSelectView : MonoBehaviour
    {
        /// <summary>
        /// Signature shared with MoM_ScenarioMiniView.Selected, so the same handler shape is used
        /// on both sides of the tile click.
        /// </summary>
        public delegate void ScenarioMiniviewSelected(MoM_ScenarioMiniView miniview);

        /// <summary>
        /// Each value decides both the ordering of the list and which detail a tile displays: the
        /// title, the difficulty pips or the time estimate.
        /// </summary>
        public enum SortFilter { Release, Alphabetical, DifficultyHighFirst, DifficultyLowFirst, TimeHighFirst, TimeLowFirst }

        public ScenarioSelectionController ScenarioController;
        public UILabel LabelCurFilter;
        public UIPopupList FilterPopupList;
        public GameObject ScenarioViewPrefab;
        public UIScrollView ScrollView;
        public TweenAlpha TweenVisible;
        public UITable ScenarioTable;


        /// <summary>
        /// One entry per scenario, in creation order; DisplayScenarios pairs entry i with
        /// _scenarios[i], so both lists must keep the same count.
        /// </summary>
        private List<MoM_ScenarioMiniView> _scenarioViews;
        /// <summary>
        /// Working copy that the sorts reorder in place; the Release filter replaces it with a
        /// fresh copy in database order.
        /// </summary>
        private List<Scenario> _scenarios;

        private bool initialized = false;

        private SortFilter _curFilter;
        public SortFilter CurSort
        {
            get
            {
                return _curFilter;
            }
        }

        #region Public Methods

        /// <summary>
        /// Runs at most once, guarded by the flag, so tiles are not duplicated when both Show and
        /// DisplayScenarios reach it. Tiles are parented under ScenarioTable, and their click event
        /// is wired back to MiniviewSelected.
        /// </summary>
        public void InitializeScenarios()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;

            _curFilter = SortFilter.Release;
            _scenarios = new List<Scenario>(MoMDBManager.DB.GetAvailableScenarios(false));

            _scenarioViews = new List<MoM_ScenarioMiniView>();

            for (int i = 0; i < _scenarios.Count; i++)
            {
                GameObject go = NGUITools.AddChild(ScenarioTable.gameObject, ScenarioViewPrefab);
                MoM_ScenarioMiniView view = go.GetComponent<MoM_ScenarioMiniView>();
                if (view != null)
                {
                    _scenarioViews.Add(view);
                    _scenarioViews[i].Selected += new ScenarioMiniviewSelected(MiniviewSelected);
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            StartCoroutine(CoroutineShow());
        }

        /// <summary>
        /// Input stays blocked from before the list is filled until the fade-in finishes, so a tile
        /// cannot be clicked mid-tween.
        /// </summary>
        private IEnumerator CoroutineShow()
        {
            ScenarioController.InputBlocker.SetActive(true);
            AudioController.PlaySound(SoundID.UI_PaperSlideIn);

            DisplayScenarios(_curFilter);
            // Started rather than awaited, so the scroll reset runs alongside the fade-in.
            StartCoroutine(CoroutineResetScrollView());

            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenVisible));
            ScenarioController.InputBlocker.SetActive(false);
        }

        public void Hide()
        {
            StartCoroutine(CoroutineHide());
        }

        private IEnumerator CoroutineHide()
        {
            ScenarioController.InputBlocker.SetActive(true);
            AudioController.PlaySound(SoundID.UI_PaperSlideOut);

            // The object is deactivated only after the reverse tween ends, so the fade-out is
            // visible; input is unblocked last.
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
            gameObject.SetActive(false);
            ScenarioController.InputBlocker.SetActive(false);
        }

        /// <summary>
        /// The controller switches to the picked scenario first, so the page behind is already
        /// updated when the list fades out.
        /// </summary>
        public void MiniviewSelected(MoM_ScenarioMiniView miniview)
        {
            ScenarioController.LoadScenario(miniview.Model);
            StartCoroutine(CoroutineHide());
        }

        private IEnumerator CoroutineResetScrollView()
        {
            // Deferred to the end of the frame, so the reset runs after this frame's changes to
            // the reloaded tiles.
            yield return new WaitForEndOfFrame();
            ScrollView.ResetPosition();
        }
        #endregion

        #region Unity events

        public void PlaySound()
        {
            AudioController.PlaySound(SoundID.UI_Button2);
        }
        #endregion

        #region Sorting methods

        /// <summary>
        /// Maps the popup's selected key to a filter. An unrecognised key leaves the current filter
        /// unchanged, but the list is still redrawn and the label still shows that key's localized
        /// text.
        /// </summary>
        public void FilterChange()
        {
            string selected = FilterPopupList.value;

            switch(selected)
            {
                case "UI_SORT_RELEASE":
                    _curFilter = SortFilter.Release;
                    break;
                case "UI_SORT_ALPHABETICAL":
                    _curFilter = SortFilter.Alphabetical;
                    break;
                case "UI_SORT_DIFFICULTY_LOW":
                    _curFilter = SortFilter.DifficultyLowFirst;
                    break;
                case "UI_SORT_DIFFICULTY_HIGH":
                    _curFilter = SortFilter.DifficultyHighFirst;
                    break;
                case "UI_SORT_LENGTH_LOW":
                    _curFilter = SortFilter.TimeLowFirst;
                    break;
                case "UI_SORT_LENGTH_HIGH":
                    _curFilter = SortFilter.TimeHighFirst;
                    break;
                default:
                    break;
            }

            DisplayScenarios(_curFilter);

            LabelCurFilter.text = Localization.Get(selected);

            StartCoroutine(CoroutineResetScrollView());
        }

        /// <summary>
        /// Sorts _scenarios for the filter, refreshes every tile and pushes the result to the
        /// controller. The tiles must be created first, which is why InitializeScenarios is called
        /// when needed.
        /// </summary>
        public void DisplayScenarios(SortFilter filter)
        {
            if (!initialized)
            {
                InitializeScenarios();
            }

            switch (filter)
            {
                case SortFilter.Release:
                    // Sorting happens in place, so a fresh copy from the database is the only way
                    // back to release order.
                    _scenarios = new List<Scenario>(MoMDBManager.DB.GetAvailableScenarios(false));
                    break;
                case SortFilter.Alphabetical:
                    _scenarios.Sort((Scenario lhs, Scenario rhs) =>
                    {
                        // Compares localized names with string.Compare, so alphabetical order
                        // follows the current culture and the active language.
                        return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
                    });
                    break;
                case SortFilter.DifficultyHighFirst:
                    // Reversed comparison: level 5 comes before level 3. Equal levels fall back to
                    // the localized name, so ties get a defined order.
                    _scenarios.Sort((Scenario lhs, Scenario rhs) =>
                    {
                        if (lhs.DifficultyLevel < rhs.DifficultyLevel)
                        {
                            return 1;
                        }
                        else if (lhs.DifficultyLevel > rhs.DifficultyLevel)
                        {
                            return -1;
                        }
                        else
                        {
                            return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
                        }
                    });
                    break;
                case SortFilter.DifficultyLowFirst:
                    // Example: levels 2, 4, 2 become 2, 2, 4, and the two level-2 entries are
                    // ordered by localized name.
                    _scenarios.Sort((Scenario lhs, Scenario rhs) =>
                    {
                        if (lhs.DifficultyLevel < rhs.DifficultyLevel)
                        {
                            return -1;
                        }
                        else if (lhs.DifficultyLevel > rhs.DifficultyLevel)
                        {
                            return 1;
                        }
                        else
                        {
                            return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
                        }
                    });
                    break;
                case SortFilter.TimeHighFirst:
                    // Orders by MinDuration first, then MaxDuration, both descending. Example:
                    // 90–120 comes before 60–180, because 90 > 60 decides before the maxima are
                    // compared.
                    _scenarios.Sort((Scenario lhs, Scenario rhs) =>
                    {
                        if (lhs.MinDuration < rhs.MinDuration)
                        {
                            return 1;
                        }
                        else if (lhs.MinDuration > rhs.MinDuration)
                        {
                            return -1;
                        }
                        else
                        {
                            if (lhs.MaxDuration < rhs.MaxDuration)
                            {
                                return 1;
                            }
                            else if (lhs.MaxDuration > rhs.MaxDuration)
                            {
                                return -1;
                            }
                            else
                            {
                                return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
                            }
                        }
                    });
                    break;
                case SortFilter.TimeLowFirst:
                    // Ascending on both keys. Example: with equal minima of 60, the 60–90 scenario
                    // comes before 60–120 because 90 < 120.
                    _scenarios.Sort((Scenario lhs, Scenario rhs) =>
                    {
                        if (lhs.MinDuration < rhs.MinDuration)
                        {
                            return -1;
                        }
                        else if (lhs.MinDuration > rhs.MinDuration)
                        {
                            return 1;
                        }
                        else
                        {
                            if (lhs.MaxDuration < rhs.MaxDuration)
                            {
                                return -1;
                            }
                            else if (lhs.MaxDuration > rhs.MaxDuration)
                            {
                                return 1;
                            }
                            else
                            {
                                return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
                            }
                        }
                    });
                    break;
            }

            // Indexes _scenarios by tile position, so each tile shows the scenario at its own slot
            // in the new order.
            for (int i = 0; i < _scenarioViews.Count; i++)
            {
                _scenarioViews[i].LoadView(filter, _scenarios[i]);
            }

            // Passes this same list object, so the controller's paging order afterwards matches
            // the tiles.
            ScenarioController.UpdateScenarioOrder(_scenarios);
        }
        #endregion

    }
}
