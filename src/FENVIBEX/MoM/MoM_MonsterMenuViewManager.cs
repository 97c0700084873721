/*
 * Drives the monster list, the selected-monster detail panel with its damage counter, and a
 * separate discard confirmation. Two pairs of a coroutine handle and a direction flag track the
 * main panel and the detail panel tweens. A new tween stops a running one that goes the other way,
 * and IsTweening reports the direction in flight. Raising damage to a monster's toughness opens
 * the discard dialog, which locks the menu and disables the damage buttons until
 * OnDiscardDecision. A discard confirmed during the Mythos phase queues the monster's death
 * instead of removing it at once.
 */
using FENVIBEX.Common;
using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM
{
    public class MoM_MonsterMenuViewManager : MoM_MenuViewManager<MoM_NodeMonster>
    {
        #region Fields
        //--------------------------------------------------
        // Fields

        public UILabel MonsterDamage;
        public TweenAlpha MonsterMainMenuView;
        public TweenPosition SelectedMonsterView;
        public TweenAlpha ActionResultView;
        public UIButton DamageIncreaseButton;
        public UIButton DamageDecreaseButton;

        public UISprite SpriteToken;
        public UILabel LabelMaxHealth;

        public MoM_MenuMessageView DiscardMonsterMessageView;
        /// <summary>
        /// Records whether the normal message popup was open when the discard dialog took over, so
        /// OnDiscardDecision can bring it back.
        /// </summary>
        bool _interruptedByDiscard;
        /// <summary>
        /// The monster captured when the dialog opened, so the decision applies to that monster
        /// even if the selection changes in the meantime.
        /// </summary>
        MoM_NodeMonster _monsterToDiscard;

        /// <summary>
        /// Non-null only while a show or hide coroutine for the main panel is running. The flag
        /// beside it tells which direction is running.
        /// </summary>
        Coroutine _coroutineShowHideMainMenuView;
        bool _tweeningMainMenuForward;

        Coroutine _coroutineShowHideSelectedView;
        bool _tweeningSelectedViewForward;
        #endregion Fields


        #region Protected Functions
        //--------------------------------------------------
        // Protected Functions

        protected override void ImplShow()
        {
            base.ImplShow();
            // The detail panel starts hidden each time the list opens.
            SelectedMonsterView.gameObject.SetActive(false);

            // If a coroutine is running and its not the same as the one we want to play - stop it.
            if (_coroutineShowHideMainMenuView != null && !_tweeningMainMenuForward)
            {
                StopCoroutine(_coroutineShowHideMainMenuView);
                _coroutineShowHideMainMenuView = null;
            }

            _coroutineShowHideMainMenuView = StartCoroutine(CoroutineShowMainMenu());

            // Showing monsters hides the item panel; the item manager does the same in reverse.
            if (MoM_ItemMenuViewManager.IsVisible)
                MoM_ItemMenuViewManager.Hide();
        }

        /// <summary>
        /// Skips the base ImplHide. Sound and drawer are handled here, and the visibility signal is
        /// sent by CoroutineHideMainMenu after the fade.
        /// </summary>
        protected override void ImplHide()
        {
            UnselectSelection();

            AudioController.PlaySound(SoundID.UI_UISlideOut);
            if (_tweenListDrawer != null)
                FENVIBEXTools.ResetPlayReverse(_tweenListDrawer);

            // If a coroutine is running and its not the same as the one we want to play - stop it.
            if (_coroutineShowHideMainMenuView != null && _tweeningMainMenuForward)
            {
                StopCoroutine(_coroutineShowHideMainMenuView);
                _coroutineShowHideMainMenuView = null;
            }

            _coroutineShowHideMainMenuView = StartCoroutine(CoroutineHideMainMenu());
        }

        protected override bool IsTweening(bool forward)
        {
            // With no main-panel coroutine running, the base decides. Otherwise only the running
            // direction reads true: during a hide, IsTweening(false) is true and IsTweening(true)
            // is false.
            if (_coroutineShowHideMainMenuView == null)
                return base.IsTweening(forward);

            return _tweeningMainMenuForward == forward;
        }

        public void DisplayEvadeTest()
        {
	        // Each monster test is ignored while the message popup is active or the menu is
	        // locked, and needs a selected monster.
	        if (IsMessageViewVisible || _isLocked)
				return;

	        if (_selectedMiniView != null)
            {
                AudioController.PlaySound(SoundID.UI_Button1);
                _selectedMiniView.Model.EvadeTest();
            }
        }

        public void DisplayHorrorTest()
        {
	        if (IsMessageViewVisible || _isLocked)
				return;

	        if (_selectedMiniView != null)
            {
                AudioController.PlaySound(SoundID.UI_Button1);
                _selectedMiniView.Model.HorrorTest();
            }
        }

        public void DisplayAttack()
        {
	        if (IsMessageViewVisible || _isLocked)
				return;

	        if (_selectedMiniView != null)
            {
                AudioController.PlaySound(SoundID.UI_Button1);
                _selectedMiniView.Model.AttackTest();
            }
        }

        /// <summary>
        /// Called when a new monster node is added to this.
        /// </summary>
        public void CreateMonsterView(MoM_NodeMonster monster)
        {
            // Null monsters get no view.
            if (monster == null)
                return;

            CreateNewView<MoM_MonsterMiniView>().Model = monster;
        }

        /// <summary>
        /// Called by the monster manager when a monster is removed.
        /// </summary>
        public void RemoveMonsterView(MoM_NodeMonster monster)
        {
            if (monster != null)
            {
                // Finds the view by reference; if none matches, a warning is logged.
                var miniViewFound = FindView(delegate (MiniViewBase curView) {
                    return ((MoM_MonsterMiniView)curView).Model == monster;
                }) as MoM_MonsterMiniView;

                if (miniViewFound != null)
                {
                    RemoveView(miniViewFound);
                }
                else
                {
                    Debug.LogWarningFormat("Unable to find view with source {0}", monster);
                }
            }
        }

        public void MonsterIncreaseDamage()
        {
            MonsterDamageChange(1);
        }

        public void MonsterDecreaseDamage()
        {
            MonsterDamageChange(-1);
        }

        public void OnDiscardButtonClicked()
        {
	        if (_isLocked)
		        return;
	        OpenDiscardDialogue();
        }
        #endregion Public Functions


        #region Properties
        //--------------------------------------------------
        // Properties

        public override bool IsShowingMessage
        {
            get
            {
                return base.IsShowingMessage || (DiscardMonsterMessageView != null && (DiscardMonsterMessageView.IsVisible || DiscardMonsterMessageView.IsTweening));
            }
        }
        #endregion Properties


        #region Private Functions
        //--------------------------------------------------
        // Private Functions

        /// <summary>
        /// The monster discard dialogue is seperate from the normal menu dialogue and requires
        /// its own seperate logic and interactions.
        /// </summary>
        void OpenDiscardDialogue()
        {
            // Hides the normal popup if it is open, remembering that it was, because the two
            // dialogs are not shown together.
            _interruptedByDiscard = this.MessageView.gameObject.activeInHierarchy;
            if (_interruptedByDiscard)
                this.MessageView.Hide(false, false);

            if (_selectedMiniView != null)
            {
                _monsterToDiscard = _selectedMiniView.Model;
            }

            // The text is resolved at once against MostRecentMonster, which SelectMiniView keeps
            // pointing at the selected monster.
            var locKey = new MoM_LocalizationPacket("MONSTER_COMMON_DISCARD", LocalizationFilterType.MostRecentMonster);
            locKey.LocalizedValue = locKey.ResolveLocalization();

            DiscardMonsterMessageView.ShowConfirmCancelMessage(locKey,
	            new ConfirmCancelLocalization("UI_CONFIRM", "UI_CANCEL"),
                MenuViewManager<MoM_NodeMonster>.GetStyle(),
                MenuViewManager<MoM_NodeMonster>.GetPlacement(),
                OnDiscardDecision);
            // Locking blocks clicks and tests, and the disabled buttons stop the damage from
            // changing while a decision is pending.
            _isLocked = true;
            DamageDecreaseButton.isEnabled = false;
            DamageIncreaseButton.isEnabled = false;
        }

        void OnDiscardDecision(bool confirm)
        {
            DiscardMonsterMessageView.Hide(false, true);
            bool discarded = false;

            if (confirm && _monsterToDiscard != null)
            {
                // During Mythos the monster is queued to die and is still counted, so discarded
                // stays false. In other phases it is removed now.
                if (GameController.CurrentPhase == GamePhase.Mythos)
                {
                    MoM_MonsterManager.QueuePendingDeath(_monsterToDiscard);
                }
                else
                {
                    FENVIBEX.Common.Manager<MoM_NodeMonster>.RemoveItem(_monsterToDiscard);
                    discarded = true;
                }

                _monsterToDiscard = null;
            }
			else if (_selectedMiniView != null && _selectedMiniView.Model.DamageCount >= _selectedMiniView.Model.Toughness)
			{
				// Cancelling when damage reached toughness undoes one point of damage, dropping
				// it back below the discard threshold, e.g. toughness 4, damage 4 becomes 3.
				MonsterDecreaseDamage();
			}
			
			// The lock stays on only when the discard interrupted an open message and no monster
			// was removed. The popup is then reactivated so that message can go on.
			_isLocked = _interruptedByDiscard && !discarded;

            MessageView.gameObject.SetActive(_isLocked);

	        if (!_isLocked)
	        {
				// With the lock released, an empty monster list closes the menu. Otherwise a
				// confirm clears the selection, even when the monster was only queued.
				if (FENVIBEX.Common.Manager<MoM_NodeMonster>.Count == 0)
					FENVIBEX.Common.MenuViewManager<MoM_NodeMonster>.Hide();
				else if (confirm)
					UnselectSelection();
	        }
				
            _interruptedByDiscard = false;
            // The decrease button comes back disabled only for a selected monster at zero damage.
            // The increase button is always re-enabled.
            DamageDecreaseButton.isEnabled = _selectedMiniView == null || _selectedMiniView.Model.DamageCount != 0;
            DamageIncreaseButton.isEnabled = true;
        }

        protected override void SelectMiniView(MiniViewBase miniView, bool tween = true)
        {
            // Any earlier action result is hidden before the selection changes.
            ActionResultView.gameObject.SetActive(false);
            if (miniView == null)
            {
                UnselectSelection();
                return;
            }

	        // During the horror step a click runs the horror test directly, without selecting the
	        // monster. It is ignored while any message is showing.
	        if (MoM_Globals.IsHorrorStep)
	        {
				if (MoM_Globals.IsShowingMessage)
					return;
		        
		        var monsterView = miniView as MiniViewBase<MoM_NodeMonster>;
		        MoM_MonsterManager.MostRecentMonster = monsterView.Model;
		        monsterView.Model.HorrorTest();
		        return;
	        }

	        // With tween false the panel snaps fully open by setting tweenFactor to 1. Otherwise
	        // the show coroutine plays, and a running hide coroutine is stopped first.
	        if (!SelectedMonsterView.gameObject.activeInHierarchy)
            {
                SelectedMonsterView.gameObject.SetActive(true);

                if (tween)
	            {
		            _coroutineShowHideSelectedView = StartCoroutine(CoroutineShowSelectedView());
	            }
                else
		            SelectedMonsterView.tweenFactor = 1f;
            }
            else
            {
                SelectedMonsterView.gameObject.SetActive(true);

                if (tween)
                {
	                // If a coroutine is running and its not the same as the one we want to play - stop it.
	                if (_coroutineShowHideSelectedView != null && !_tweeningSelectedViewForward)
	                {
		                StopCoroutine(_coroutineShowHideSelectedView);
		                _coroutineShowHideSelectedView = null;
	                }

	                _coroutineShowHideSelectedView =StartCoroutine(CoroutineShowSelectedView());
                }
                else
                    SelectedMonsterView.tweenFactor = 1f;
            }

            _selectedMiniView = miniView as MiniViewBase<MoM_NodeMonster>;
            MoM_MonsterManager.MostRecentMonster = _selectedMiniView.Model;

            _largeItemView.sprite2D = _selectedMiniView.Model.Image;
            MonsterDamage.text = _selectedMiniView.Model.DamageCount.ToString();
            LabelMaxHealth.text = _selectedMiniView.Model.Toughness.ToString();
            _itemName.UpdateLocalization(_selectedMiniView.Model.MonsterName);
            // The decrease button is disabled at zero damage, so the buttons cannot push the
            // counter below zero.
            DamageDecreaseButton.isEnabled = _selectedMiniView.Model.DamageCount != 0;

            if(SpriteToken != null)
            {
                SpriteToken.spriteName = MoM_NodeMonster.GetSpriteForToken(_selectedMiniView.Model.CopyID);
                // The token frame is shown only when the copy ID maps to a sprite name that is not
                // empty.
                SpriteToken.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(SpriteToken.spriteName));
            }
        }

        protected override void UnselectSelection()
        {
            // Unity cannot start a coroutine on an inactive object, so the hide tween runs only
            // while active. The selection is cleared in either case.
            if (this.gameObject.activeInHierarchy)
            {
	            // If a coroutine is running and its not the same as the one we want to play - stop it.
	            if (_coroutineShowHideSelectedView != null && _tweeningSelectedViewForward)
	            {
		            StopCoroutine(_coroutineShowHideSelectedView);
		            _coroutineShowHideSelectedView = null;
	            }

	            _coroutineShowHideSelectedView = StartCoroutine(CoroutineHideSelectedView());
            }
            _selectedMiniView = null;
        }

        void MonsterDamageChange(int value)
        {
            if (_selectedMiniView == null)
                return;

            AudioController.PlaySound(SoundID.UI_Button1);
            // Example: with toughness 3 and damage 2, one increase gives 3, which reaches
            // toughness and opens the discard dialog. One decrease from damage 1 gives 0, which
            // disables the decrease button.
            _selectedMiniView.Model.DamageCount += value;
            var dmg = _selectedMiniView.Model.DamageCount;
            MonsterDamage.text = dmg.ToString();
            DamageDecreaseButton.isEnabled = dmg != 0;

            if (dmg >= _selectedMiniView.Model.Toughness)
            {
                OpenDiscardDialogue();
            }
        }

        IEnumerator CoroutineShowMainMenu()
        {
            // The direction flag is set before the first yield, so IsTweening and the stop checks
            // see it at once. Clearing the handle at the end lets IsTweening fall back to the
            // base.
            _tweeningMainMenuForward = true;
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(MonsterMainMenuView));
            _coroutineShowHideMainMenuView = null;
        }
        IEnumerator CoroutineHideMainMenu()
        {
            _tweeningMainMenuForward = false;
            // The message popup is snapped hidden before the fade. The panel is deactivated and
            // the visibility signal is sent only after the reverse tween ends.
            SetMessageViewVisibility(false);
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(MonsterMainMenuView));
            MonsterMainMenuView.gameObject.SetActive(false);
            SignalVisibilityChanged(false);
            _coroutineShowHideMainMenuView = null;
        }

        IEnumerator CoroutineShowSelectedView()
        {
            _tweeningSelectedViewForward = true;
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(SelectedMonsterView));
            _coroutineShowHideSelectedView = null;
        }
        IEnumerator CoroutineHideSelectedView()
        {
            // Hides the message popup as the detail panel closes. The direction flag tells
            // SelectMiniView whether a running coroutine is a hide it must stop.
            _tweeningSelectedViewForward = false;
            SetMessageViewVisibility(false);
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(SelectedMonsterView));
            _coroutineShowHideSelectedView = null;
        }

        #endregion Private Functions
    }
}
