/*
 * Drives the in-game HUD: static helpers reach the single instance through the base class
 * s_instance to show, hide or relabel it. Register and Unregister attach and detach the
 * button-click and menu-visibility handlers, and Start subscribes to GameController.PhaseChanged,
 * which starts the matching phase transition and updates the phase label. The end-phase button
 * opens a confirm/cancel popup, and a confirmed answer records two messages and ends the current
 * phase. Every HUD button except main menu is refused while a message, a camera move, a monster
 * message, a locked monster menu or the puzzle view is active.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_GameViewManager : FENVIBEX.Common.GameViewManager
	{
		private void Start()
		{
			if (GameController.Instance != null)
			{
				// Removing before adding means this handler is attached at most once, even if it
				// was already subscribed.
				GameController.Instance.PhaseChanged -= this.OnPhaseChanged;
				GameController.Instance.PhaseChanged += this.OnPhaseChanged;
			}
		}

		public static void SetPhaseButtonVisibility(bool isVisible)
		{
			// The cast gives null when the base instance is not this subclass, and each static
			// helper then does nothing.
			MoM_GameViewManager instance = (FENVIBEX.Common.GameViewManager.s_instance as MoM_GameViewManager);
			if (instance != null && instance._buttonEndPhase != null)
			{
				instance._buttonEndPhase.gameObject.SetActive(isVisible);
			}
		}

		public static void Show(bool tween)
		{
			MoM_GameViewManager instance = (FENVIBEX.Common.GameViewManager.s_instance as MoM_GameViewManager);
			if (instance != null)
			{
				// Note: 'tween' is ignored.
				if (instance._tweenAlpha != null)
				{
					// With an alpha tween assigned, the view is shown by replaying that tween
					// forward; only without one is the GameObject activated.
					FENVIBEXTools.ResetPlayForward(instance._tweenAlpha);
				}
				else
				{
					instance.gameObject.SetActive(true);
				}
			}
		}

		public static void Hide(bool tween)
		{
			MoM_GameViewManager instance = (FENVIBEX.Common.GameViewManager.s_instance as MoM_GameViewManager);
			if (instance != null)
			{
				// Note: 'tween' is ignored.
				if (instance._tweenAlpha != null)
				{
					// The fade-out path also hides the monster and item menus, while the
					// deactivation path leaves them as they are.
					FENVIBEXTools.ResetPlayReverse(instance._tweenAlpha);
					FENVIBEX.Common.MenuViewManager<MoM_NodeMonster>.Hide();
					FENVIBEX.Common.MenuViewManager<MoM_NodeItem>.Hide();
				}
				else
				{
					instance.gameObject.SetActive(false);
				}
			}
		}

		public static void SetPhaseLabel(GamePhase phase)
		{
			MoM_GameViewManager instance = (FENVIBEX.Common.GameViewManager.s_instance as MoM_GameViewManager);
			if (instance != null && instance._labelCurrentPhase != null)
			{
				// The key comes from the upper-cased enum name; for example, GamePhase.Mythos
				// gives UI_PHASE_MYTHOS.
				instance._labelCurrentPhase.UpdateLocalization(new LocalizationPacket("UI_PHASE_" + phase.ToString().ToUpper()));
			}
		}

		protected override void Register()
		{
			// Each subscription is skipped when its serialized reference is unassigned; Unregister
			// removes the same set.
			base.Register();
			if (this._buttonMainMenu != null)
			{
				this._buttonMainMenu.Clicked += this.OnMainMenuButtonClicked;
			}
			if (this._buttonMonsterMenu != null)
			{
				this._buttonMonsterMenu.Clicked += this.OnMonsterMenuButtonClicked;
			}
			if (this._buttonItemsMenu != null)
			{
				this._buttonItemsMenu.Clicked += this.OnItemsMenuButtonClicked;
			}
			if (this._buttonEndPhase != null)
			{
				this._buttonEndPhase.Clicked += this.OnButtonEndPhaseClicked;
			}
			if (this._buttonOptions != null)
			{
				this._buttonOptions.Clicked += this.OnOptionsButtonClicked;
			}
			if (this._monsterViewManager != null)
			{
				this._monsterViewManager.VisibilityChanged += this.OnMonsterMenuVisibilityChanged;
			}
			if (this._itemViewManager != null)
			{
				this._itemViewManager.VisibilityChanged += this.OnItemMenuVisibilityChanged;
			}
		}

		protected override void Unregister()
		{
			base.Unregister();
			if (this._buttonMainMenu != null)
			{
				this._buttonMainMenu.Clicked -= this.OnMainMenuButtonClicked;
			}
			if (this._buttonMonsterMenu != null)
			{
				this._buttonMonsterMenu.Clicked -= this.OnMonsterMenuButtonClicked;
			}
			if (this._buttonItemsMenu != null)
			{
				this._buttonItemsMenu.Clicked -= this.OnItemsMenuButtonClicked;
			}
			if (this._buttonEndPhase != null)
			{
				this._buttonEndPhase.Clicked -= this.OnButtonEndPhaseClicked;
			}
			if (this._buttonOptions != null)
			{
				this._buttonOptions.Clicked -= this.OnOptionsButtonClicked;
			}
			if (this._monsterViewManager != null)
			{
				this._monsterViewManager.VisibilityChanged -= this.OnMonsterMenuVisibilityChanged;
			}
			if (this._itemViewManager != null)
			{
				this._itemViewManager.VisibilityChanged -= this.OnItemMenuVisibilityChanged;
			}
			// PhaseChanged is subscribed in Start rather than in Register, but it is removed here.
			if (GameController.Instance != null)
			{
				GameController.Instance.PhaseChanged -= this.OnPhaseChanged;
			}
		}

		private void OnMainMenuButtonClicked(FENVIBEX.Common.GameViewButton button)
		{
			// Unlike the other buttons, the main menu opens without the CanClickHUD check.
			FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);

			this._inGameMenuManager.ShowMenu();
		}

		private void OnOptionsButtonClicked(FENVIBEX.Common.GameViewButton button)
		{
			if (!this.CanClickHUD())
			{
				return;
			}

			this._inGameOptionsManager.Show();
		}

		private void OnMonsterMenuButtonClicked(FENVIBEX.Common.GameViewButton button)
		{
			if (!this.CanClickHUD())
			{
				return;
			}
			FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
			FENVIBEX.Common.MenuViewManager<MoM_NodeMonster>.ToggleVisibility();
		}

		private void OnItemsMenuButtonClicked(FENVIBEX.Common.GameViewButton button)
		{
			if (!this.CanClickHUD())
			{
				return;
			}
			FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);
			FENVIBEX.Common.MenuViewManager<MoM_NodeItem>.ToggleVisibility();
		}

		private void OnButtonEndPhaseClicked(FENVIBEX.Common.GameViewButton button)
		{
			if (!this.CanClickHUD())
			{
				return;
			}

			// Any open monster or item menu is closed before the confirmation popup appears.
			if (FENVIBEX.Common.MenuViewManager<MoM_NodeMonster>.IsVisible)
			{
				FENVIBEX.Common.MenuViewManager<MoM_NodeMonster>.Hide();
			}
			if (FENVIBEX.Common.MenuViewManager<MoM_NodeItem>.IsVisible)
			{
				FENVIBEX.Common.MenuViewManager<MoM_NodeItem>.Hide();
			}

			FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_Button1);

			FENVIBEX.Common.PopupStyle style = default(FENVIBEX.Common.PopupStyle);
			FENVIBEX.Common.PopupPlacement placement = new FENVIBEX.Common.PopupPlacement(false, FENVIBEX.Common.PopupPlacement.PopupCenterOn.Center, Vector3.zero);

			// In the Mythos phase the prompt asks to end the Mythos phase; in any other phase it
			// asks to end the investigator phase.
			string msgKey = GameController.CurrentPhase == GamePhase.Mythos ? "END_MYTHOS_PHASE" : "END_INVESTIGATOR_PHASE";
			MessageViewManager.ShowConfirmCancel(
				new LocalizationPacket()
				{
					Key = msgKey
				},
				new ConfirmCancelLocalization(
					new LocalizationPacket()
					{
						Key = "UI_CONFIRM"
					},
					new LocalizationPacket()
					{
						Key = "UI_CANCEL"
					}),
				style,
				placement,
				this.OnPhaseProgressDecision);
		}

		/// <summary>
		/// Returns false at the first blocking condition; _monsterViewManager is read without a
		/// null check, so it must be assigned for any guarded button to work.
		/// </summary>
		private bool CanClickHUD()
		{
			if (MoM_Globals.IsShowingMessage)
			{
				return false;
			}

			if (FENVIBEX.Common.CameraController.IsCameraMoving)
			{
				return false;
			}

			if (this._monsterViewManager.IsShowingMessage)
			{
				return false;
			}

			if (MoM_MenuViewManager<MoM_NodeMonster>.IsLocked)
			{
				return false;
			}

			if (PuzzleViewController.IsVisible)
			{
				return false;
			}

			return true;
		}

		private void OnPhaseProgressDecision(bool confirm)
		{
			// The popup closes whatever the answer.
			MessageViewManager.Hide();

			if (confirm)
			{
				// State can change while the popup is open, so the monster checks run again; a
				// blocked confirm closes the popup without ending the phase.
				if (this._monsterViewManager.IsShowingMessage)
				{
					// Prevent confirm if monster message is up.
					return;
				}

				if (MoM_MenuViewManager<MoM_NodeMonster>.IsLocked)
				{
					// Prevent confirm if monster view is locked.
					return;
				}

				string confirmationKey = GameController.CurrentPhase == GamePhase.Mythos ? "END_MYTHOS_PHASE" : "END_INVESTIGATOR_PHASE";
				// Both the prompt key and the confirm key are stored under the current round
				// before the phase ends.
				MoM_MasterMessageCache.AddMessage(GameData.Round, confirmationKey);
				MoM_MasterMessageCache.AddMessage(GameData.Round, "UI_CONFIRM");

				GameController.EndCurrentPhase(true);
			}
		}

		private void OnMonsterMenuVisibilityChanged(bool isVisible)
		{
			// The menu button glows while its menu is visible.
			MoM_GameViewManager.ToggleButtonGlow(this._buttonMonsterMenu, isVisible);
		}

		private void OnItemMenuVisibilityChanged(bool isVisible)
		{
			MoM_GameViewManager.ToggleButtonGlow(this._buttonItemsMenu, isVisible);
		}

		private void OnPhaseChanged(GamePhase newPhase)
		{
			// A phase other than Mythos or Investigator starts no transition, but the label is
			// still updated.
			if (newPhase == GamePhase.Mythos)
			{
				if (this._phaseTransitioner != null)
				{
					this._phaseTransitioner.BeginMythosPhase();
				}
			}
			else if (newPhase == GamePhase.Investigator)
			{
				if (this._phaseTransitioner != null)
				{
					this._phaseTransitioner.BeginInvestigatorPhase();
				}
			}

			SetPhaseLabel(newPhase);
		}

		private static void ToggleButtonGlow(FENVIBEX.Common.GameViewButton buttonHUD, bool isVisible)
		{
			if (buttonHUD == null)
			{
				return;
			}

			// The search includes inactive children, because the glow object is deactivated
			// whenever it is hidden.
			TweenAlpha tweenAlpha = buttonHUD.GetComponentInChildren<TweenAlpha>(true);
			if (tweenAlpha != null)
			{
				if (isVisible)
				{
					tweenAlpha.gameObject.SetActive(true);
					FENVIBEXTools.ResetPlayForward(tweenAlpha);
					return;
				}
				// Hiding only deactivates the glow; the tween is not played in reverse.
				tweenAlpha.gameObject.SetActive(false);
			}
		}

		public static bool ShowDebugInfo;

		[SerializeField]
		private FENVIBEX.Common.GameViewButton _buttonMonsterMenu;

		[SerializeField]
		private FENVIBEX.Common.GameViewButton _buttonItemsMenu;

		[SerializeField]
		private FENVIBEX.Common.GameViewButton _buttonMainMenu;

		[SerializeField]
		private FENVIBEX.Common.GameViewButton _buttonOptions;
		
		[SerializeField]
		private MoM_ItemMenuViewManager _itemViewManager;

		[SerializeField]
		private MoM_MonsterMenuViewManager _monsterViewManager;

		[SerializeField]
		private MoM_InGameMenuManager _inGameMenuManager;

		[SerializeField]
		private FENVIBEX.Common.MenuOptions _inGameOptionsManager;

		[SerializeField]
		private FENVIBEX.Common.GameViewButton _buttonEndPhase;

		/// <summary>
		/// When this is null, phase changes play no transition, but the label still changes.
		/// </summary>
		[SerializeField]
		private MoM_GamePhaseTransition _phaseTransitioner;

		/// <summary>
		/// When assigned, Show and Hide fade through this tween instead of toggling the GameObject.
		/// </summary>
		[SerializeField]
		private TweenAlpha _tweenAlpha;

		[SerializeField]
		private LocalizedTextNGUI _labelCurrentPhase;
	}
}
