/*
 * Drives the item list panel shown during play, with one mini view per item node. Item views are
 * added and removed by matching their model node. Clicking an item does not hold a selection; it
 * calls the item's Interact. Showing this panel hides the monster panel, and hiding it fades
 * ItemMainMenuView out before signalling that the visibility changed.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Controls the item list shown during play.
    /// </summary>
    public class MoM_ItemMenuViewManager : FENVIBEX.MoM.MoM_MenuViewManager<MoM_NodeItem>
    {

        #region Fields
        //--------------------------------------------------
        // Fields


        public TweenAlpha ItemMainMenuView;

        #endregion Fields


        #region Unity Functions
        //--------------------------------------------------
        // Unity Functions

        void Start()
        {
            // The panel starts at zero alpha and inactive, and then the show sequence runs.
            this.gameObject.GetComponent<UIPanel>().alpha = 0;
            this.gameObject.SetActive(false);
            ImplShow();
        }
        #endregion Unity Functions


        #region Public Functions
        //--------------------------------------------------
        // Public Functions

        /// <summary>
        /// Called when a new item node is added to this.
        /// </summary>
        public void CreateItemView(MoM_NodeItem sourceNode)
        {
            CreateNewView<MoM_ItemMiniView>().Model = sourceNode;
        }

        /// <summary>
        /// Called by the item manager when an item is removed.
        /// </summary>
        public void RemoveItemView(MoM_NodeItem sourceNode)
        {
            if (sourceNode != null)
            {
                // Finds the view by reference equality with the node. If no view matches, a
                // warning is logged and nothing is removed.
                var miniViewFound = FindView(delegate (MiniViewBase curView) {
                    return ((MoM_ItemMiniView)curView).Model == sourceNode;
                }) as MoM_ItemMiniView;

                if (miniViewFound != null)
                {
                    RemoveView(miniViewFound);
                }
                else
                {
                    Debug.LogWarningFormat( "Unable to find view with source {0}", sourceNode );
                }
            }
        }

        protected override void ImplShow()
        {
            base.ImplShow();
            // Item and monster panels are never left open together: showing one hides the other.
            this.ItemMainMenuView.PlayForward();

            if (MoM_MonsterMenuViewManager.IsVisible)
                MoM_MonsterMenuViewManager.Hide();
        }

        protected override void ImplHide()
        {
            // This override does not call the base ImplHide. It plays the slide-out sound and
            // reverses the drawer itself, and the visibility signal comes from the coroutine once
            // the fade ends.
            UnselectSelection();



            AudioController.PlaySound(SoundID.UI_UISlideOut);
            if (_tweenListDrawer != null)
                FENVIBEXTools.ResetPlayReverse(_tweenListDrawer);
            StartCoroutine(CoroutineHideMenu(ItemMainMenuView));
        }

        protected override void SelectMiniView(MiniViewBase miniView, bool tween = true)
        {
	        if (miniView == null)
	        {
		        UnselectSelection();
		        return;
	        }

			// No selection is stored here, so _selectedMiniView stays null for this class. The
			// base toggle-off check never matches, and every click on an item reaches Interact.
			AudioController.PlaySound(SoundID.UI_Button2);
			(miniView as MoM_ItemMiniView).Model.Interact();
        }

        protected override void UnselectSelection()
        {
			// Clears the selection field and plays the click sound; there is no detail view to
			// hide.
			_selectedMiniView = null;
	        AudioController.PlaySound(SoundID.UI_Button2);
        }
        #endregion Public Functions


        #region Private Functions
        //--------------------------------------------------
        // Private Functions

        void LoadButton(GameViewButton button, MoM_NodeItem.InteractionOption option)
        {
            // Hides the button when the option has no event name, and still applies the option's
            // localization.
            if (button == null || option == null)
                return;

            button.gameObject.SetActive(!string.IsNullOrEmpty(option.EventName));
            button.SetLocalization(option.Localization);
        }

        IEnumerator CoroutineHideMenu(TweenAlpha menuTween)
        {
	        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(menuTween));
            // Deactivation and the visibility signal wait until the reverse tween is done, so
            // listeners hear about the change only after the fade.
            menuTween.gameObject.SetActive(false);
            SignalVisibilityChanged(false);
        }
        #endregion Private Functions
    }
}
