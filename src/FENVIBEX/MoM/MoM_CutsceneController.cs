/*
 * Plays a cutscene prefab with optional narration. The static entry points fetch the singleton as
 * this subclass, record whether a new game follows, and start a fade coroutine. That coroutine
 * ends by starting CoroutinePlayCutscene, which loads the prefab, subscribes to its completion
 * event and loads narration from asset bundles with an English fallback. A tap or the completion
 * event reveals every label and shows the prompt. A later tap runs CoroutineTransitionOut, which
 * stops the audio, unloads the bundle and marks the cutscene done. Taps within half a second of
 * the start or of the last accepted tap are ignored.
 */
using System.Collections;
using UnityEngine;
using FENVIBEX.Common;
using AssetBundles;

namespace FENVIBEX.MoM
{
    public class MoM_CutsceneController : CutsceneController
    {
        public static void FullTransitionAndPlay(Cutscene cutsceneID, bool isNewGame)
        {
            // When the singleton is missing or is another controller type, the cast gives null and
            // the call does nothing.
            MoM_CutsceneController cutsceneController = SingletonBehaviour<CutsceneController>.s_instance as MoM_CutsceneController;

            if (cutsceneController != null)
            {
                cutsceneController._isNewGame = isNewGame;

                cutsceneController.StartCoroutine(cutsceneController.CoroutineFullTransitionAndPlay(cutsceneID));
            }
        }

        /// <summary>
        /// The transitioner fades in to cover the screen, the background is enabled behind it, and
        /// the fade reverses before the cutscene starts. The last StartCoroutine is not awaited, so
        /// this coroutine ends at once.
        /// </summary>
        private IEnumerator CoroutineFullTransitionAndPlay(Cutscene cutsceneID)
        {
            SceneTransitioner.gameObject.SetActive(true);
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(SceneTransitioner));

            CutsceneBG.SetActive(true);

            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(SceneTransitioner));
            SceneTransitioner.gameObject.SetActive(false);

            StartCoroutine(CoroutinePlayCutscene(cutsceneID));
        }

        public static void HalfTransitionAndPlay(Cutscene cutsceneID, bool isNewGame)
        {
            MoM_CutsceneController cutsceneController = SingletonBehaviour<CutsceneController>.s_instance as MoM_CutsceneController;

            if (cutsceneController != null)
            {
                cutsceneController._isNewGame = isNewGame;

                cutsceneController.StartCoroutine(cutsceneController.CoroutineHalfTransitionAndPlay(cutsceneID));
            }
        }

        private IEnumerator CoroutineHalfTransitionAndPlay(Cutscene cutsceneID)
        {
            CutsceneBG.SetActive(true);

            // A tween factor of 1 starts from fully covered, so only the uncovering half of the
            // transition plays.
            SceneTransitioner.tweenFactor = 1.0f;
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(SceneTransitioner));

            StartCoroutine(CoroutinePlayCutscene(cutsceneID));
        }

        protected IEnumerator CoroutinePlayCutscene(Cutscene cutsceneID)
        {
            // Starting the tap delay here ignores taps during the first half second after loading
            // begins.
            _delayStartTime = Time.realtimeSinceStartup;
            CutsceneBG.SetActive(true);

            if(cutsceneID == Cutscene.INVALID)
            {
                cutsceneID = Cutscene.All_InvestigatorDeath;
                DebugBehaviour.LogError("Cutscene provided was INVALID - showing InvestigatorDeath cutscene instead.");
            }

            // Instantiate a new cutscene prefab
            string prefabResourcePath = GetPrefabResourcePathForCutscene(cutsceneID);
            if(prefabResourcePath == kPrefabResourcePath)
            {
                yield return null;
            }
            ResourceRequest request = Resources.LoadAsync<GameObject>(prefabResourcePath);

            // Yield with request
            yield return request;

            GameObject newPrefab = request.asset as GameObject;
            if (newPrefab == null)
            {
                yield return null;
            }
            // The prefab is added under the UI root and must carry a MoM_CutsceneItem, whose
            // completion event is hooked below.
            _cutsceneObject = NGUITools.AddChild(UIRoot.gameObject, newPrefab);

            // Cache "MoM_CutsceneItem" component for use throughout the script
            MoM_CutsceneItem newCutsceneComponent = _cutsceneObject.GetComponent<MoM_CutsceneItem>();
            _cutscene = newCutsceneComponent;

            // Attach cutscene complete function here because we need to cache the newCutsceneComponent first and then wait for the cutscene to be complete
            _cutscene.CutsceneCompleted -= OnCutsceneCompleted;
            _cutscene.CutsceneCompleted += OnCutsceneCompleted;

            bool isNarrationEnabled = FENVIBEXPlayerPrefs.GetBool("PREF_NARRATION", true);
            if (isNarrationEnabled)
            {
                string languageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", null);

                // Check to see if audio file for display language exists (use English as a fallback to display language if audio doesn't exist)
                bool isCutsceneGameOver = (cutsceneID == Cutscene.All_InvestigatorDeath);
                // The game-over cutscene skips the scenario's language check; with no scenario,
                // the requested language is also kept.
                if (!isCutsceneGameOver && GameData.Scenario != null && !GameData.Scenario.IsLanguageAudioSupported(languageCode))
                {
                    languageCode = "en";
                }

                // For an audio name Intro and language fr this gives Intro_FR.
                string ambienceClipFilename = string.Format("{0}_{1}", newCutsceneComponent.CutsceneAudioName, languageCode.ToUpper());

                // Also Check platform to see if using asset bundles at all
                if(MoM_AssetLoader.IsInitialized)
                {
                    // Narration loads only when the asset loader is initialized; otherwise the
                    // cutscene plays without it.
                    if (!isCutsceneGameOver)
                    {
                        _assetBundleName = GetAudioAssetBundleName(GameData.Scenario, languageCode);
                    }
                    else
                    {
                        _assetBundleName = GetAudioAssetBundleName(null, languageCode);
                    }

                    AssetBundleLoadAssetOperation abRequest = AssetBundleManager.LoadAssetAsync(_assetBundleName, ambienceClipFilename, typeof(AudioClip));
                    yield return abRequest;
                    AudioClip loadedClip = abRequest != null ? abRequest.GetAsset<AudioClip>() : null;

                    // If we fail to load file, try to load EN version
                    if (loadedClip == null)
                    {
                        ambienceClipFilename = string.Format("{0}_{1}", newCutsceneComponent.CutsceneAudioName, "EN");
                        _assetBundleName = GetAudioAssetBundleName(isCutsceneGameOver ? null : GameData.Scenario, "EN");
                        abRequest = AssetBundleManager.LoadAssetAsync(_assetBundleName, ambienceClipFilename, typeof(AudioClip));
                        yield return abRequest;
                        loadedClip = abRequest != null ? abRequest.GetAsset<AudioClip>() : null;
                    }
                    // If neither attempt yields a clip, the cutscene continues without narration.
                    if (loadedClip != null)
                    {
                        CutsceneAudio.LoadCutsceneAudio(loadedClip);
                        CutsceneAudio.Play();
                    }
                }
            }

            FENVIBEXTools.ResetPlayForward(CutsceneFadeIn);

            yield return null;
        }

        public static string GetPrefabResourcePathForCutscene(Cutscene cutsceneToLoad)
        {
            return kPrefabResourcePath + cutsceneToLoad.ToString();
        }

        #region CALLBACKS

        /// <summary>
        /// Checks run in order. A tap inside the delay window is ignored, and once
        /// CoroutineTransitionOut has finished nothing happens. If the prompt is already showing,
        /// the cutscene exits; otherwise the tap reveals everything and restarts the delay.
        /// Example: taps at 0.3 s, 1.0 s, 1.2 s and 1.7 s are ignored, reveal, are ignored, and
        /// exit.
        /// </summary>
        public override void OnCutsceneTapped()
        {
            float timeNow = Time.realtimeSinceStartup;
            if ((timeNow - _delayStartTime) < kInputDelayInSeconds)
            {
                return;
            }
            else if(_cutsceneCompleted)
            {
                // Just exit code here, because we don't want to call OnExitCutscene twice
                return;
            }
            else if (_showingSkip)
            {
                OnExitCutscene();
                return;
            }
            _delayStartTime = timeNow;
            
            OnCutsceneCompleted();
        }

        /// <summary>
        /// Also runs from the prefab's completion event. It sets _showingSkip so the next accepted
        /// tap exits, and the prompt text depends on whether a new game follows.
        /// </summary>
        private void OnCutsceneCompleted()
        {
            _showingSkip = true;
            LabelBeginScenario.gameObject.SetActive(true);

            if (_cutscene != null)
            {
                _cutscene.RevealAllStoryLabels();
            }

            if (_isNewGame)
            {
                LabelBeginScenario.text = Localization.Get("CUTSCENE_START");
            }
            else
            {
                LabelBeginScenario.text = Localization.Get("CUTSCENE_END");
            }
        }

        #endregion

        #region Unity Lifecycle Methods

        /// <summary>
        /// Overrides without calling base.Initialize, so the base setup does not run for this
        /// controller.
        /// </summary>
        override protected void Initialize()
        {
            // Do nothing
        }

        override protected void OnExitCutscene()
        {
            StartCoroutine(CoroutineTransitionOut());
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Prefix for cutscene prefabs under Resources; a prefab's path is this plus the Cutscene
        /// member name.
        /// </summary>
        protected const string kPrefabResourcePath = "Cutscenes/";

        public GameObject CutsceneBG;
        public TweenAlpha SceneTransitioner;
        public TweenAlpha CutsceneFadeIn;

        public UILabel LabelBeginScenario;

        private GameObject _cutsceneObject = null;
        private bool _isNewGame;
        private MoM_CutsceneItem _cutscene;

        /// <summary>
        /// Holds the bundle most recently requested for narration; CoroutineTransitionOut unloads
        /// it when not empty.
        /// </summary>
        private string _assetBundleName = null;
        private float _delayStartTime;
        /// <summary>
        /// Taps closer together than this, or this soon after loading starts, are ignored.
        /// </summary>
        private const float kInputDelayInSeconds = .5f;

        /// <summary>
        /// Bundle names are lowercased: a scenario with abbreviation AB and language FR gives
        /// audio/ab/fr, and no scenario gives audio/general/fr.
        /// </summary>
        private static string GetAudioAssetBundleName(Scenario scenario, string languageCode)
        {
            string abName = null;
            if (scenario != null)
            {
                abName = string.Format("audio/{0}/{1}", scenario.Abbreviation, languageCode).ToLower();
            }
            else
            {
                abName = ("audio/general/" + languageCode).ToLower();
            }

            return abName;
        }

        /// <summary>
        /// For a new game the screen is covered, the cutscene and background are hidden, and the
        /// cover is removed; otherwise the transitioner stays over the screen. Audio stops and the
        /// bundle unloads only after the fade. _cutsceneCompleted is set last, after which taps do
        /// nothing.
        /// </summary>
        private IEnumerator CoroutineTransitionOut()
        {
            SceneTransitioner.gameObject.SetActive(true);
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(SceneTransitioner));

            if (_isNewGame)
            {
                if (_cutsceneObject != null)
                {
                    _cutsceneObject.SetActive(false);
                }

                CutsceneBG.SetActive(false);
                yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(SceneTransitioner));
            }

            CutsceneAudio.Stop();
            if (!string.IsNullOrEmpty(_assetBundleName))
            {
                AssetBundles.AssetBundleManager.UnloadAssetBundle(_assetBundleName);
            }
            _cutsceneCompleted = true;
        }

        #endregion
    }
}
