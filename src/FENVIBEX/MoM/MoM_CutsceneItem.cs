/*
 * Runs one cutscene's story text. Labels start hidden and fade in one at a time at their reveal
 * times, measured from Start. CutsceneCompleted fires once after DisplayContinueTime, and
 * RevealAllStoryLabels lets a listener show every label at once.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_CutsceneItem : MonoBehaviour
    {
        public UILabel[] StoryLabels;
        /// <summary>
        /// Seconds after Start for each label, in the same order and length as StoryLabels and
        /// strictly increasing.
        /// </summary>
        public float[] StoryLabelRevealTime;

        public string CutsceneAudioName;

        public UITable TableStoryLabels;

        public float DisplayContinueTime;
        public float _currentTime;
        private float _startingTime; // Cached value to offset currentTime
        private int _nextLabelReveal;
        private bool _isAnimating = true;
        private bool _cutsceneCompleted = false;

        #region Event Handlers

        public delegate void CutsceneCompletedDelegate();
        public event CutsceneCompletedDelegate CutsceneCompleted;

        #endregion

        #region Unity Lifecycle Methods

        private void Start()
        {
            _startingTime = Time.time;

            // Mismatches and non-increasing times are only logged, and execution continues. With
            // times 1, 2, 2 the third value logs an error, and a first value of 0 also does,
            // because the check starts from 0.
            if(StoryLabels.Length != StoryLabelRevealTime.Length)
            {
                DebugBehaviour.LogError("Cutscene - Num of Storylabels does not match Num of RevealTimes");
            }

            float previousRevealTime = 0f;
            foreach (float key in StoryLabelRevealTime)
            {
                if (key > previousRevealTime)
                {
                    previousRevealTime = key;
                }
                else
                {
                    DebugBehaviour.LogError("Cutscene - Reveal Time array has improper value");
                }
            }

            UILocalize storyLabelLocalizer = null;

            bool useSmallFont = UseSmallFont();
            foreach (UILabel storyLabel in StoryLabels)
            {
                storyLabel.alpha = 0;
                if (useSmallFont)
                {
                    // Smaller text for the languages listed in UseSmallFont.
                    storyLabel.fontSize = 17;
                }

                // Set the spacing for Thai fonts (which are ridiculously squishy)
                if (MoM_Globals.IsThai())
                {
                    storyLabel.spacingY = 7;
                }

                storyLabelLocalizer = storyLabel.GetComponent<UILocalize>();

                if (storyLabelLocalizer != null)
                {
                    // Applies the localized text to each label that carries a UILocalize.
                    storyLabelLocalizer.OnLocalize();
                }
            }

            TableStoryLabels.repositionNow = true;
        }

        private void Update()
        {
            _currentTime = Time.time - _startingTime;

            if (_isAnimating)
            {
                // At most one label is revealed per frame, so several overdue labels appear on
                // consecutive frames.
                if (_currentTime > StoryLabelRevealTime[_nextLabelReveal])
                {
                    RevealStoryLabel(StoryLabels[_nextLabelReveal]);

                    ++_nextLabelReveal;
                }

                if (_nextLabelReveal >= StoryLabelRevealTime.Length)
                {
                    _isAnimating = false;
                }
            }

            // The flag makes the event fire only once, whether or not a listener is attached.
            if (!_cutsceneCompleted && _currentTime > DisplayContinueTime)
            {
                if (CutsceneCompleted != null)
                {
                    CutsceneCompleted();
                }

                _cutsceneCompleted = true;
            }
        }
        #endregion

        private void RevealStoryLabel(UILabel storyLabel)
        {
            TableStoryLabels.Reposition();

            storyLabel.GetComponent<TweenAlpha>().PlayForward();
        }

        /// <summary>
        /// Sets each tween to 0.5 s and plays it forward, for labels already revealed as well as
        /// pending ones.
        /// </summary>
        public void RevealAllStoryLabels()
        {
            foreach (UILabel storyLabel in StoryLabels)
            {
                TweenAlpha tween = storyLabel.GetComponent<TweenAlpha>();
                tween.duration = 0.5f;
                tween.PlayForward();
            }
        }

        private static bool UseSmallFont()
        {
            // Defaults to en when no language is stored, which keeps the normal font size.
            string displayLanguage = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");

            return (displayLanguage == "ja" || displayLanguage == "zh" || displayLanguage == "ru" || displayLanguage == "ko" || displayLanguage == "th");
        }
    }
}
