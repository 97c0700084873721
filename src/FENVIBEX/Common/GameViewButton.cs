/*
 * Turns a UIEventTrigger click into a Clicked event carrying the button, and drops clicks that
 * come closer together than ClickDelay seconds. Awake caches the trigger and the child localized
 * label, Start hooks the trigger and OnDestroy unhooks it. SetLocalization initializes on demand,
 * so it can run before Awake. SetVisible either switches the object on or off at once, or fades
 * its alpha between 0 and 0.2.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    [RequireComponent(typeof(UIEventTrigger))]
    public class GameViewButton : MonoBehaviour
    {
        public delegate void ClickedDelegate(GameViewButton button);
        public event ClickedDelegate Clicked;
        
        public float ClickDelay;

        UIEventTrigger _eventTrigger;
        LocalizedTextNGUI _localizedButtonText;
        bool _initialized;
        TweenAlpha _tweenAlpha;
        /// <summary>
        /// Real time of the last click passed on; it starts at 0, so clicks within ClickDelay
        /// seconds of startup are dropped.
        /// </summary>
        float _lastClickTime;

        void Awake()
        {
            Initialize();
        }

        void Start()
        {
            Register();
        }

        void OnDestroy()
        {
            Unregister();
        }

        public void SetVisible(bool isVisible, bool tween)
        {
            if(!tween)
            {
                gameObject.SetActive(isVisible);
                if(_tweenAlpha != null)
                {
                    _tweenAlpha.value = isVisible ? 0.2f : 0f;
                }
            }
            else
            {
                // The tweened path only fades and leaves the active state alone.
                _tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
                _tweenAlpha.duration = 0.5f;
                _tweenAlpha.from = 0f;
                _tweenAlpha.to = 0.2f;
                if(isVisible)
                {
                    FENVIBEXTools.ResetPlayForward(_tweenAlpha);
                }
                else
                {
                    FENVIBEXTools.ResetPlayReverse(_tweenAlpha);
                }
            }
        }

        public void SetLocalization(LocalizationPacket labelLocalization)
        {
            if(!_initialized)
            {
                Initialize();
            }
            if(_localizedButtonText != null)
            {
                _localizedButtonText.UpdateLocalization(labelLocalization);
            }
        }

        void Register()
        {
            // Unregister clears every delegate on the trigger's onClick list, including any not
            // added here, so only this handler remains.
            Unregister();
            _eventTrigger.onClick.Add(new EventDelegate(OnButtonClicked));
        }

        void Unregister()
        {
            _eventTrigger.onClick.Clear();
        }

        void OnButtonClicked()
        {
            if(Clicked != null)
            {
                float curTime = Time.realtimeSinceStartup;
                // Uses realtimeSinceStartup, so the throttle ignores timeScale. With ClickDelay
                // 0.5, a click at 10.0 passes, one at 10.3 is dropped and one at 10.6 passes. The
                // timestamp only advances while a handler is subscribed.
                if(curTime - _lastClickTime < ClickDelay)
                {
                    return;
                }
                _lastClickTime = curTime;
                Clicked.Invoke(this);
            }
        }

        void Initialize()
        {
            _eventTrigger = GetComponent<UIEventTrigger>();
            _localizedButtonText = GetComponentInChildren<LocalizedTextNGUI>(true);
            _initialized = true;
        }
    }
}
