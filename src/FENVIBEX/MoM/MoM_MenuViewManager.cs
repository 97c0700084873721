/*
 * Extends the shared generic menu manager with a message popup, a list drawer tween, a tracked
 * selection and a lock flag. The static helpers reach the singleton through _instance and do
 * nothing when it is missing. Because _instance is used statically inside a generic type, each
 * type argument has its own instance, so the item and monster menus never share it. Message
 * helpers open the menu first when it is hidden. Click handling ignores input while any message is
 * showing or the menu is locked.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_MenuViewManager<T> : FENVIBEX.Common.MenuViewManager<T>
    {
        #region Fields
        //--------------------------------------------------
        // Fields

        public MoM_MenuMessageView MessageView;

        [SerializeField]
        protected TweenPosition _tweenListDrawer;

        /// <summary>
        /// Null means nothing is selected. OnMiniViewClicked compares against it so a second click
        /// on the selected view deselects it, and IsItemSelected reads it.
        /// </summary>
        protected MiniViewBase<T> _selectedMiniView;

        /// <summary>
        /// While set, mini-view clicks and the unselect button are ignored. Derived classes set it
        /// around modal steps.
        /// </summary>
        protected bool _isLocked;

        #endregion Fields
        
        #region Properties
        //--------------------------------------------------
        // Properties

        public static bool IsLocked
        {
            get
            {
                // Reads false when there is no instance; the setter does nothing in that case.
                var instance = _instance as MoM_MenuViewManager<T>;
                return instance != null && instance._isLocked;
            }
            set
            {
                var instance = _instance as MoM_MenuViewManager<T>;
                if (instance != null && instance._isLocked != value)
                    instance._isLocked = value;
            }
        }

        public virtual bool IsShowingMessage
        {
            // A popup that is still fading counts as showing, so input stays blocked until the
            // tween ends.
            get { return MessageView != null && (MessageView.IsVisible || MessageView.IsTweening); }
        }
        #endregion Properties


        #region Protected Functions
        //--------------------------------------------------
        // Protected Functions

        protected override void ImplShow()
        {
            // Sound and drawer come first, then the base show logic.
            AudioController.PlaySound(SoundID.UI_UISlideIn);
            if (_tweenListDrawer != null)
                FENVIBEXTools.ResetPlayForward(_tweenListDrawer);
            base.ImplShow();
        }

        protected override void ImplHide()
        {
            AudioController.PlaySound(SoundID.UI_UISlideOut);
            if (_tweenListDrawer != null)
                FENVIBEXTools.ResetPlayReverse(_tweenListDrawer);
            base.ImplHide();
        }
        #endregion Protected Functions


        #region Public Functions
        //--------------------------------------------------
        // Public Functions

        public static void ShowBinaryMessage(LocalizationPacket messageLocalization, LocalizationPacket option0Localization, LocalizationPacket option1Localization, MoM_MessagePopup.DecisionDelegate callbackDecision)
        {
            if (_instance != null)
            {
                // Each message helper opens the menu if needed and passes the base style and
                // placement on to the popup.
                if (!IsVisible)
                    Show();
                (_instance as MoM_MenuViewManager<T>).MessageView.ShowConfirmCancelMessage(messageLocalization, 
                    new ConfirmCancelLocalization(option0Localization, option1Localization), 
                    GetStyle(),
                    GetPlacement(),
                    callbackDecision);
            }
        }

        public static void ShowMessage(LocalizationPacket messageLocalization, MoM_MessagePopup.ProgressDelegate callbackProgress)
        {
            if (_instance != null)
            {
                if (!IsVisible)
                    Show();
                (_instance as MoM_MenuViewManager<T>).MessageView.ShowNormalMessage(messageLocalization, 
                    GetStyle(),
                    GetPlacement(),
                    callbackProgress);
            }
        }

        public static void ShowMultipleChoiceMessage(LocalizationPacket messageLocalization, MessageChoiceItem[] choices, MessageChoiceItem cancelChoice, MoM_MessagePopup.ChoiceSelectedDelegate choiceCallback)
        {
	        if (_instance != null)
	        {
		        if (!IsVisible)
			        Show();
		        ( _instance as MoM_MenuViewManager<T> ).MessageView.ShowMultipleChoiceMessage( messageLocalization, 
			        GetStyle(), 
			        GetPlacement(), 
			        choices,
                    cancelChoice,
			        choiceCallback );
	        }
        }

        public static void ShowChallengeMessage(LocalizationPacket messageLocalization, MoM_MessagePopup.ChallengeResultDelegate resultCallback, MoM_MessagePopup.ChallengeValueChangedDelegate valueChangedCallback)
        {
            if ( _instance != null )
            {
                if ( !IsVisible )
                    Show();
                ( _instance as MoM_MenuViewManager<T> ).MessageView.ShowChallengeMessage( messageLocalization,
                    GetStyle(),
                    GetPlacement(),
                    resultCallback,
                    valueChangedCallback );
            }
        }

        public static void Select(T toSelect)
        {
	        if ( _instance != null )
	        {
		        var derivedInstance = _instance as MoM_MenuViewManager<T>;

		        // A null argument clears the selection through SelectMiniView(null).
		        if ( toSelect == null )
		        {
			        derivedInstance.SelectMiniView( null );
		        }
		        else
		        {
			        // Matches with Equals rather than by reference. If no view matches, the
			        // selection is left unchanged.
			        var miniView = derivedInstance.FindView( curView => ( (MiniViewBase<T>)curView ).Model.Equals( toSelect ) );

			        var miniViewTyped = miniView as MiniViewBase<T>;
			        if ( miniViewTyped != null )
			        {
				        derivedInstance.SelectMiniView( miniViewTyped );
			        }
		        }
	        }
        }

        public static void SetMessageViewVisibility(bool isVisible)
        {
            var instance = _instance as MoM_MenuViewManager<T>;
            if (instance != null)
            {
                instance.ImplSetMessageViewVisibility(isVisible);
            }
        }

        public static bool IsItemSelected
        {
            get
            {
                var instance = _instance as MoM_MenuViewManager<T>;
                // False when there is no instance or nothing is selected.
                return instance != null && instance._selectedMiniView != null;
            }
        }
        #endregion Public Functions


        #region Protected Functions
        //--------------------------------------------------
        // Protected Functions

        protected override void OnMiniViewClicked(MiniViewBase miniView)
	    {
		    // A message open anywhere in the game blocks list clicks, not just this menu's popup.
		    if (MoM_Globals.IsShowingMessage || _isLocked)
			    return;

		    // Clicking the view that is already selected deselects it.
		    if (miniView == _selectedMiniView)
		    {
			    UnselectSelection();
                AudioController.PlaySound(SoundID.UI_Button2);
                return;
		    }
		    
		    SelectMiniView(miniView);
            AudioController.PlaySound(SoundID.UI_Button2);
	    }

	    protected override void OnUnselectButtonClicked(GameViewButton button)
	    {
		    if (_isLocked)
			    return;
		    UnselectSelection();
	    }

        protected void ImplSetMessageViewVisibility(bool isVisible)
        {
            if (MessageView != null)
            {
                MessageView.gameObject.SetActive(isVisible);
                // Alpha is set directly so the popup appears or vanishes at once, with no fade.
                MessageView.TweenAlphaPanel.alpha = isVisible ? 1 : 0;
            }
        }

        protected bool IsMessageViewVisible
        {
			// Uses activeInHierarchy, so it also reads false when a parent is inactive.
			// IsShowingMessage instead asks the popup for its own visibility and tween state.
			get { return MessageView != null && MessageView.gameObject.activeInHierarchy; }
        }
        #endregion Protected Functions
    }

}
