/*
 * A single message popup shown in one of four modes: plain message, confirm/cancel, multiple
 * choice or challenge. Each Show method runs the shared InitializePopup, subscribes the button
 * controller's matching event to a private handler and stores the caller's delegate.
 * InitializePopup applies text size and background anchors, localizes the text, picks the icon
 * sprites, activates the object with alpha 0 and starts a coroutine. One frame later that
 * coroutine either moves the camera so the icon lines up with a world point, or fades the popup in
 * at once. Progress, decision and choice handlers clear their callback before calling it, so one
 * click resolves once; challenge handlers keep theirs for repeated calls.
 */
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_MessagePopup : MonoBehaviour
    {
        /// <summary>
        /// Callback signatures for the show modes; each is kept in the matching protected field
        /// below and called from a private handler.
        /// </summary>
        public delegate void ChallengeResultDelegate();

        public delegate void ChallengeValueChangedDelegate(int delta);

        public delegate void ChoiceSelectedDelegate(MessageChoiceItem Item);

        public delegate void DecisionDelegate(bool confirmed);

        public delegate void ProgressDelegate();

        [SerializeField]
        protected LocalizedTextNGUI _localizedText;

        [SerializeField]
        protected UILabel _textLabel;

        [SerializeField]
        protected MoM_MessageButtonController _buttonController;

        [SerializeField]
        private UI2DSprite _spriteIconInside;

        [SerializeField]
        private UI2DSprite _spriteIconOutside;

        [SerializeField]
        private UIWidget _widgetBackground;

        [SerializeField]
        private UISprite _spriteExtraOutside;

        [SerializeField]
        private UISprite _spriteExtraInside;

        [SerializeField]
        private UISprite _messageBG;

        /// <summary>
        /// Stored callbacks, set by the Show methods and cleared by their handlers, ClearCallbacks
        /// or OnDestroy.
        /// </summary>
        protected DecisionDelegate _decisionCallback;

        protected ChoiceSelectedDelegate _choiceSelectedCallback;

        protected ChallengeResultDelegate _challengeCallback;

        protected ChallengeValueChangedDelegate _challengeValueChangedCallback;

        protected ProgressDelegate _progressCallback;

        /// <summary>
        /// Items from the last multiple-choice show; the controller reports a choice as an index
        /// into this array.
        /// </summary>
        private MessageChoiceItem[] _items;

        /// <summary>
        /// Saved so CoroutineLayoutText, which runs a frame later, reads the placement of the
        /// latest show.
        /// </summary>
        private FENVIBEX.Common.PopupPlacement _placement;

        [SerializeField]
        private TweenAlpha _tweenAlpha;

        [SerializeField]
        public UIPanel TweenAlphaPanel;

        /// <summary>
        /// Drops every delegate and the item array so a destroyed popup keeps no references to
        /// callers' objects.
        /// </summary>
        private void OnDestroy()
        {
            _decisionCallback = null;
            _choiceSelectedCallback = null;
            _challengeCallback = null;
            _challengeValueChangedCallback = null;
            _progressCallback = null;
            _items = null;
        }

        /// <summary>
        /// True only while the object is active in the hierarchy, so an inactive parent also makes
        /// this false.
        /// </summary>
        public bool IsVisible => base.gameObject.activeInHierarchy;

        public bool IsTweening
        {
            get
            {
                // Counts as tweening only while the alpha tween's object is active and the
                // component is enabled; with no tween assigned this is always false.
                if (_tweenAlpha != null && _tweenAlpha.gameObject.activeInHierarchy)
                {
                    return _tweenAlpha.enabled;
                }

                return false;
            }
        }

        public void ShowNormalMessage(LocalizationPacket messageLocalization, FENVIBEX.Common.PopupStyle style, FENVIBEX.Common.PopupPlacement placement, ProgressDelegate callbackProgress)
        {
            InitializePopup(messageLocalization, style, placement);
            if (_buttonController != null)
            {
                // Removing before adding keeps exactly one subscription however many times the
                // popup is shown, so one click calls the handler once.
                _buttonController.MessageProgress -= OnMessageProgress;
                _buttonController.MessageProgress += OnMessageProgress;
                _buttonController.InitializeEmpty();
            }

            // Replaces any earlier progress callback; OnMessageProgress calls it once and then
            // clears it.
            _progressCallback = callbackProgress;
        }

        public void SetTextSize(int fontSize, int widthSize, int ySpacing)
        {
            // The background width changes only when a background widget is assigned; the label
            // itself must be assigned.
            if (_widgetBackground != null)
            {
                _widgetBackground.width = widthSize;
            }

            _textLabel.spacingY = ySpacing;
            _textLabel.fontSize = fontSize;
        }

        public void SetBGOffset()
        {
            _messageBG.ResetAnchors();
            // The language preference defaults to "en". Thai keeps the same 40-unit total vertical
            // padding but moves 8 units from the bottom edge to the top.
            if (FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en") == "th")
            {
                _messageBG.topAnchor.absolute = 28;
                _messageBG.bottomAnchor.absolute = -12;
            }
            else
            {
                _messageBG.topAnchor.absolute = 20;
                _messageBG.bottomAnchor.absolute = -20;
            }
            _messageBG.ResetAnchors();
        }

        public void ShowConfirmCancelMessage(LocalizationPacket messageLocalization, ConfirmCancelLocalization popupLocalization, FENVIBEX.Common.PopupStyle style, FENVIBEX.Common.PopupPlacement placement, DecisionDelegate callbackDecision)
        {
            InitializePopup(messageLocalization, style, placement);
            if (_buttonController != null)
            {
                _buttonController.MessageResult -= OnMessageResult;
                _buttonController.MessageResult += OnMessageResult;
                _buttonController.InitializeConfirmCancel(popupLocalization);
            }

            _decisionCallback = callbackDecision;
        }

        public void ShowMultipleChoiceMessage(LocalizationPacket messageLocalization, FENVIBEX.Common.PopupStyle style, FENVIBEX.Common.PopupPlacement placement, MessageChoiceItem[] items, MessageChoiceItem cancelChoice, ChoiceSelectedDelegate callbackChoice)
        {
            InitializePopup(messageLocalization, style, placement);
            // Counts the buttons that will appear: non-null items, except flagged items whose flag
            // is false, plus the cancel choice if it has an event. Four plain items and a cancel
            // with an event give 5.
            int visibleButtonCount = 0;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] == null)
                {
                    continue;
                }

                if (!(items[i] is MessageChoiceItemWithFlag messageChoiceItemWithFlag) || messageChoiceItemWithFlag.Value)
                {
                    visibleButtonCount++;
                }
            }

            if (cancelChoice != null && cancelChoice.Event != null)
            {
                visibleButtonCount++;
            }

            // Five or more buttons raise the popup to y 200, overriding the 35 or 100 set in
            // InitializePopup.
            if (visibleButtonCount > 4)
            {
                base.transform.localPosition = new Vector3(0f, 200f, 0f); ;
            }

            if (_buttonController != null)
            {
                _buttonController.MessageMultipleChoiceResult -= OnMultipleChoiceResult;
                _buttonController.MessageMultipleChoiceResult += OnMultipleChoiceResult;
                // Cancel arrives on the same MessageResult event as confirm/cancel. If the popup
                // was shown earlier in that mode, OnMessageResult is still subscribed too, but
                // each handler acts only while its own callback is set.
                _buttonController.MessageResult -= OnMultipleChoiceCancelled;
                _buttonController.MessageResult += OnMultipleChoiceCancelled;
                _buttonController.InitializeMultipleChoice(items, cancelChoice);
            }

            // Kept so the index reported by the controller maps back into the same array that was
            // passed to InitializeMultipleChoice.
            _items = items;
            _choiceSelectedCallback = callbackChoice;
        }

        public void ShowChallengeMessage(LocalizationPacket messageLocalization, FENVIBEX.Common.PopupStyle style, FENVIBEX.Common.PopupPlacement placement, ChallengeResultDelegate callbackChallenge, ChallengeValueChangedDelegate callbackValueChanged)
        {
            InitializePopup(messageLocalization, style, placement);
            if (_buttonController != null)
            {
                // Both challenge events use the same remove-then-add pattern, so repeated shows
                // don't stack handlers.
                _buttonController.MessageChallengeResult -= OnChallengeResult;
                _buttonController.MessageChallengeResult += OnChallengeResult;
                _buttonController.MessageChallengeValueChanged -= OnChallengeValueChanged;
                _buttonController.MessageChallengeValueChanged += OnChallengeValueChanged;
                _buttonController.InitializeChallenge();
            }

            _challengeCallback = callbackChallenge;
            _challengeValueChangedCallback = callbackValueChanged;
        }

        /// <summary>
        /// Only the delegates are cleared; event subscriptions and the item array stay, so later
        /// button events still reach the handlers but call nothing.
        /// </summary>
        public void ClearCallbacks()
        {
            _challengeCallback = null;
            _challengeValueChangedCallback = null;
            _choiceSelectedCallback = null;
            _decisionCallback = null;
            _progressCallback = null;
        }

        /// <summary>
        /// Shared setup for every show mode. The font-size preference is reapplied first, and the
        /// porthole is set up before the popup is activated and its layout coroutine is started.
        /// </summary>
        private void InitializePopup(LocalizationPacket messageLocalization, FENVIBEX.Common.PopupStyle style, FENVIBEX.Common.PopupPlacement placement)
        {
            FENVIBEX.Common.PersistantGameObject.Instance.ContollerSetTextSize(FENVIBEXPlayerPrefs.GetString("PREF_FONT", null));
            SetBGOffset();

            if (_localizedText != null && messageLocalization != null)
            {
                // The cast picks the UpdateLocalization overload for the more specific packet
                // type.
                if (messageLocalization is MoM_LocalizationPacket)
                {
                    _localizedText.UpdateLocalization(messageLocalization as MoM_LocalizationPacket);
                }
                else
                {
                    _localizedText.UpdateLocalization(messageLocalization);
                }
            }

            InitializePorthole(style, placement);
            _placement = placement;
            // Stops a running fade-out or layout from an earlier show, so the earlier
            // CoroutineHide can't deactivate the popup that is being shown now.
            StopAllCoroutines();
            gameObject.SetActive(value: true);
            if (_tweenAlpha != null)
            {
                // Alpha 0 keeps the popup invisible until OnCameraMoveFinished plays the tween
                // forward.
                _tweenAlpha.value = 0f;
            }

            // World-placed popups pivoting on the outside icon sit at y 35; every other placement
            // sits at y 100.
            if (placement.UseWorldPosition && placement.Pivot == FENVIBEX.Common.PopupPlacement.PopupCenterOn.OutsideIcon)
            {
                base.transform.localPosition = new Vector3(0f, 35f, 0f);
            }
            else
            {
                base.transform.localPosition = new Vector3(0f, 100f, 0f);
            }

            StartCoroutine(CoroutineLayoutText(placement));
        }

        private IEnumerator CoroutineLayoutText(FENVIBEX.Common.PopupPlacement placement)
        {
            // Waits one frame so positions read below reflect the layout changes made during this
            // show.
            yield return null;
            if (_placement.UseWorldPosition)
            {
                Camera main = Camera.main;
                Camera mainCamera = UICamera.mainCamera;
                Transform iconTransform = ((_placement.Pivot == FENVIBEX.Common.PopupPlacement.PopupCenterOn.InsideIcon) ? _spriteIconInside.transform : _spriteIconOutside.transform);
                // Viewport-space distance, in the UI camera, between the popup's parent (or the
                // popup itself) and the chosen icon.
                Vector3 iconViewportOffset = mainCamera.WorldToViewportPoint((base.transform.parent != null) ? base.transform.parent.position : base.transform.position) - mainCamera.WorldToViewportPoint(iconTransform.position);
                Vector3 cameraPosition = main.ViewportToWorldPoint(main.WorldToViewportPoint(_placement.WorldPosition) + iconViewportOffset);
                // The current focal point and zoom are saved so the temporary snap below can be
                // undone.
                Vector3 focalPointPosition = FENVIBEX.Common.CameraController.FocalPoint.position;
                float zoomPercentage = FENVIBEX.Common.CameraController.ZoomPercentage;
                // Snaps to zoom 1 only to measure where the world point plus offset lands at the
                // zoom the move ends at.
                FENVIBEX.Common.CameraController.SnapCameraTo(cameraPosition, 1f);
                Vector3 cameraTargetAtZoom1 = main.ViewportToWorldPoint(main.WorldToViewportPoint(_placement.WorldPosition) + iconViewportOffset);
                // Restores the player's view so the move animates from there instead of jumping.
                FENVIBEX.Common.CameraController.SnapCameraTo(focalPointPosition, zoomPercentage);
                // The fade-in waits for the camera move to finish through the OnCameraMoveFinished
                // callback.
                FENVIBEX.Common.CameraController.MoveCameraTo(cameraTargetAtZoom1, 1f, 1f, OnCameraMoveFinished);
            }
            else
            {
                // Popups without a world position fade in right after the one-frame wait.
                OnCameraMoveFinished();
            }
        }

        public void Hide(bool tween, bool hideChildren = true)
        {
            // The non-short-circuit & evaluates both sides; with hideChildren false the buttons
            // stay as they are.
            if (_buttonController != null & hideChildren)
            {
                _buttonController.HideAll();
            }

            // The fade needs a coroutine, which Unity can't start on an inactive object, so an
            // inactive popup is simply deactivated.
            if (tween && base.gameObject.activeInHierarchy)
            {
                StartCoroutine(CoroutineHide());
            }
            else
            {
                gameObject.SetActive(value: false);
            }
        }

        private IEnumerator CoroutineHide()
        {
            if (_tweenAlpha != null)
            {
                yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(_tweenAlpha));
            }

            // After the fade-out finishes, 0.1 is added to the game's input delay before the popup
            // deactivates.
            GameController.InputDelay += 0.1f;
            gameObject.SetActive(value: false);
        }

        private void OnCameraMoveFinished()
        {
            if (_tweenAlpha != null)
            {
                // Restarts the fade-in from its beginning, after InitializePopup set alpha to 0.
                FENVIBEXTools.ResetPlayForward(_tweenAlpha);
            }

            FENVIBEX.Common.AudioController.PlaySound(SoundID.TextAppears_Text);
            gameObject.SetActive(value: true);
            if (_buttonController != null)
            {
                // Starts the button controller's input delay as the popup appears.
                _buttonController.StartInputDelay();
            }
        }

        private void InitializePorthole(FENVIBEX.Common.PopupStyle style, FENVIBEX.Common.PopupPlacement placement)
        {
            UI2DSprite iconSprite = null;
            UISprite extraSprite = null;
            // All four icon and extra sprites start hidden; the steps below turn on at most one
            // icon and one extra sprite.
            if (_spriteIconInside != null)
            {
                _spriteIconInside.gameObject.SetActive(value: false);
            }

            if (_spriteIconOutside != null)
            {
                _spriteIconOutside.gameObject.SetActive(value: false);
            }

            if (_spriteExtraOutside != null)
            {
                _spriteExtraOutside.gameObject.SetActive(value: false);
            }

            if (_spriteExtraInside != null)
            {
                _spriteExtraInside.gameObject.SetActive(value: false);
            }

            // A Center pivot shows no icon. A world-placed popup always picks the icon matching
            // its pivot and an extra sprite when the style names one. A popup without a world
            // position gets an icon only when the style has a NodeSprite, and never an extra
            // sprite.
            if (placement.Pivot != FENVIBEX.Common.PopupPlacement.PopupCenterOn.Center)
            {
                if (placement.UseWorldPosition)
                {
                    if (placement.Pivot == FENVIBEX.Common.PopupPlacement.PopupCenterOn.InsideIcon)
                    {
                        iconSprite = _spriteIconInside;
                        if (!string.IsNullOrEmpty(style.SpriteExtraName))
                        {
                            extraSprite = _spriteExtraInside;
                        }
                    }
                    else
                    {
                        iconSprite = _spriteIconOutside;
                        if (!string.IsNullOrEmpty(style.SpriteExtraName))
                        {
                            extraSprite = _spriteExtraOutside;
                        }
                    }
                }
                else if (style.NodeSprite != null)
                {
                    if (placement.Pivot == FENVIBEX.Common.PopupPlacement.PopupCenterOn.InsideIcon)
                    {
                        iconSprite = _spriteIconInside;
                    }
                    else
                    {
                        iconSprite = _spriteIconOutside;
                    }
                }
            }

            if (placement.Pivot == FENVIBEX.Common.PopupPlacement.PopupCenterOn.InsideIcon)
            {
                Vector3 localPosition = Vector3.zero;
                // The inside icon's x offset is -251 with the default text-size preference and
                // -332 with any other.
                localPosition.x = (FENVIBEXPlayerPrefs.GetString("PREF_FONT", "UI_DEFAULT_TEXTSIZE") == "UI_DEFAULT_TEXTSIZE" ? -251 : -332);
                _spriteIconInside.transform.localPosition = localPosition;
            }

            if (iconSprite != null)
            {
                iconSprite.gameObject.SetActive(value: true);
                iconSprite.sprite2D = style.NodeSprite;
                // 0.29257143 world units is the reference width that maps to 88 pixels, and a null
                // sprite uses scale 1. A 128-pixel sprite at 100 pixels per unit is 1.28 units
                // wide, a scale of 4.375, giving a width of 385.
                float spriteWorldWidth = ((style.NodeSprite != null) ? ((float)style.NodeSprite.rect.width / style.NodeSprite.pixelsPerUnit) : 0.29257143f);
                float widthScale = spriteWorldWidth / 0.29257143f;
                int width = (int)(88f * widthScale);
                iconSprite.width = width;
                if (extraSprite != null)
                {
                    extraSprite.gameObject.SetActive(value: true);
                    extraSprite.spriteName = style.SpriteExtraName;
                }
            }

            // The label needs _localizedText to be assigned. An inside-icon layout moves the label
            // to x 70, left-aligns it and makes it 160 narrower than the background; any other
            // layout centres it and makes it 70 narrower. With a 700-wide background that is 540
            // or 630.
            UILabel label = _localizedText.GetComponent<UILabel>();
            if (label != null)
            {
                
                Vector3 labelPosition = label.transform.localPosition;
                if (placement.Pivot == FENVIBEX.Common.PopupPlacement.PopupCenterOn.InsideIcon)
                {
                    labelPosition.x = 70f;
                    label.transform.localPosition = labelPosition;
                    label.width = ((_widgetBackground != null) ? (_widgetBackground.width - 160) : 504);
                    label.alignment = NGUIText.Alignment.Left;
                }
                else
                {
                    labelPosition.x = 0f;
                    label.transform.localPosition = labelPosition;
                    label.width = ((_widgetBackground != null) ? (_widgetBackground.width - 70) : 590);
                    label.alignment = NGUIText.Alignment.Center;
                }

                label.UpdateAnchors();
            }
        }

        private void OnMessageProgress()
        {
            if (_progressCallback != null)
            {
                // The callback is copied and the field cleared before the call, so a callback that
                // shows a new message can store its own callback without it being wiped, and a
                // second click does nothing.
                ProgressDelegate progressCallback = _progressCallback;
                _progressCallback = null;
                progressCallback();
            }
        }

        private void OnMessageResult(bool result)
        {
            if (_decisionCallback != null)
            {
                // The button sound plays only when a decision callback is waiting.
                FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button2);
                DecisionDelegate decisionCallback = _decisionCallback;
                _decisionCallback = null;
                decisionCallback(result);
            }
        }

        private void OnMultipleChoiceResult(int index)
        {
            if (_choiceSelectedCallback != null && _items != null)
            {
                // The index goes straight into _items, so the controller must report a position
                // inside the array it was given.
                MessageChoiceItem item = _items[index];
                ChoiceSelectedDelegate choiceSelectedCallback = _choiceSelectedCallback;
                _items = null;
                _choiceSelectedCallback = null;
                choiceSelectedCallback(item);
            }
        }

        /// <summary>
        /// Cancelling passes null as the chosen item. The callback is cleared here, as after a
        /// normal choice.
        /// </summary>
        private void OnMultipleChoiceCancelled(bool result)
        {
            // The bool reported by the controller is not used.
            if (_choiceSelectedCallback != null)
            {
                ChoiceSelectedDelegate choiceSelectedCallback = _choiceSelectedCallback;
                _items = null;
                _choiceSelectedCallback = null;
                choiceSelectedCallback(null);
            }
        }

        private void OnChallengeResult()
        {
            if (_challengeCallback != null)
            {
                // Not cleared after the call, so the challenge result can fire any number of times
                // while the popup is shown.
                _challengeCallback();
            }
        }

        private void OnChallengeValueChanged(int delta)
        {
            // The sound plays on every value change, even when no callback is set.
            FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
            if (_challengeValueChangedCallback != null)
            {
                _challengeValueChangedCallback(delta);
            }
        }
    }

    /// <summary>
    /// Labels for the confirm and cancel buttons, passed to the button controller's
    /// InitializeConfirmCancel. One constructor builds both packets from keys, the other takes
    /// ready-made packets.
    /// </summary>
    public struct ConfirmCancelLocalization
    {
        public readonly LocalizationPacket ConfirmLocalization;
        public readonly LocalizationPacket CancelLocalization;

        public ConfirmCancelLocalization(string keyConfirm, string keyCancel)
        {
            ConfirmLocalization = new LocalizationPacket(keyConfirm);
            CancelLocalization = new LocalizationPacket(keyCancel);
        }

        public ConfirmCancelLocalization(LocalizationPacket confirmLocalization, LocalizationPacket cancelLocalization)
        {
            ConfirmLocalization = confirmLocalization;
            CancelLocalization = cancelLocalization;
        }
    }
}
