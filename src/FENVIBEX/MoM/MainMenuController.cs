/*
 * Runs the title screen. Start loads settings, notes whether a save exists and starts
 * CoroutineShowFirstTime. That coroutine waits for the database and asset loader, loads the logo
 * for the current language and plays the camera and fog intro. It then shows up to three startup
 * dialogs one after another, each held open until its done flag flips back to true. Finally it
 * connects and fades in the logo and buttons. Meanwhile Update enables New Game and Continue from
 * the save, asset-bundle and cloud-sync state, and the button handlers confirm through
 * DialogWarning before handing off to TransitionController.
 */
using FENVIBEX.Common;
using FENVIBEX.Core.CloudSave;

using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MainMenuController : MonoBehaviour, ILanguageChangedListener
	{
		/// <summary>
		/// Seconds each startup dialog stays up before its auto-close coroutine hides it, if the
		/// player has not dismissed it first.
		/// </summary>
		[HideInInspector]
		public int autoCloseTimer = 20;

		/// <summary>
		/// Must be set true elsewhere for DisplayContentUpdate to ever return true; while false the
		/// content-update dialog is never shown.
		/// </summary>
		public static bool DisplayNewPromo = false;
		public TweenAlpha CompanionAlpha;
		public TweenScale CompanionScale;
		/// <summary>
		/// Each done flag starts true so KeyboardDismissScreen skips dialogs that are not open.
		/// CoroutineShowFirstTime sets a flag false while its dialog shows and loops until the
		/// matching hide coroutine sets it true again.
		/// </summary>
		bool _companionReminderDone = true;

		public ParticleSystem[] NewContentFX;
		public TweenAlpha ContentUpdateAlpha;
		public TweenScale ContentUpdateScale;
		bool _contentUpdateDone = true;

		public TweenScale GalterixConnectIntroScale;
		public TweenAlpha GalterixConnectIntroAlpha;
		bool _galterixConnectDone = true;
		
		public UIPanel PanelMainMenu;

		public GameObject MenuMain;
		public GameObject QuitButton;
		/// <summary>
		/// Activated to swallow clicks during menu switches and the logo reveal.
		/// </summary>
		public GameObject InputBlocker;

		public TweenAlpha TweenMansionsLogo;
		public UISprite ScreenTransitioner;
		public TweenAlpha TweenScreenTransitioner;
		public TweenAlpha[] TweenButtons;
		public TweenAlpha TweenFog;
		public TweenPosition CameraMansionTween;
		public TweenPosition CameraGateTween;
		public Animator CameraIdleAnimation;
		
		public UITweener[] MainMenuTweeners;
		public UITweener[] SubMenuTweeners;
		
		public Common.MenuOptions MenuOptions;

		[SerializeField]
		UIButton ButtonNewGame;
		[SerializeField]
		UIButton ButtonContinue;
		[SerializeField]
		MainMenuDialogWarning DialogWarning;
		[SerializeField]
		TransitionController Transitioner = null;

		[SerializeField]
		Material MatLogo;

		public Connect GalterixConnect;

		/// <summary>
		/// Cached result of the save-file check; refreshed only in Start and when the cloud
		/// controller reports synced or cleared files.
		/// </summary>
		private bool _doesSaveExist = false;
		/// <summary>
		/// Set true when any startup dialog opens and never cleared here. Space or Return keeps
		/// calling KeyboardDismissScreen afterwards, which does nothing once all three done flags
		/// are true.
		/// </summary>
		private bool _startupDialogOpen = false;
		
		private void Update() {
			if( _startupDialogOpen ) {
				if( Input.GetKeyDown( KeyCode.Space ) || Input.GetKeyDown( KeyCode.Return ) ) {
					KeyboardDismissScreen();
				}
			} 

			bool isSyncing = false;
			if( FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance != null ) {
				isSyncing = FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance.IsSyncing;
				// Each cloud flag is reset to false right after the disk check, so the check runs
				// once per sync or clear event rather than every frame.
				if(FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance.HasSyncedFiles) {
					_doesSaveExist = GameSerializer.DoesSaveFileExist ();
					FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance.HasSyncedFiles = false;
				}
				else if(FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance.IsSaveCleared) {
					_doesSaveExist = GameSerializer.DoesSaveFileExist ();
					FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance.IsSaveCleared = false;
				}
			}
			// While asset bundles are loading or a cloud sync runs, both buttons stay disabled.
			bool DLCHasStatus = AssetBundles.AssetBundleManager.IsBusy;
			if( ButtonNewGame != null ) {
				ButtonNewGame.isEnabled = !DLCHasStatus && !isSyncing;
			}
			if( ButtonContinue != null ) {
				// Continue needs all three conditions, e.g. a save exists but a sync is running,
				// so it stays disabled until the sync ends.
				if( _doesSaveExist && !DLCHasStatus && !isSyncing ) {
					ButtonContinue.isEnabled = true;
				} else {
					ButtonContinue.isEnabled = false;
				}
			}
		}

		private void Start()
		{
			MenuOptions.LoadSettingsFromDisk();
			_doesSaveExist = GameSerializer.DoesSaveFileExist ();
			StartCoroutine( CoroutineShowFirstTime() );
		}

		/// <summary>
		/// Ignored while the warning dialog is up; otherwise plays the main-menu tweeners forward
		/// and the sub-menu tweeners in reverse. ShowSubMenu below does the opposite.
		/// </summary>
		public void ShowMainMenu() {
			if( DialogWarning != null && DialogWarning.IsShowing ) {
				return;
			}
			AudioController.PlaySound( SoundID.UI_Button1 );
			for( int t = 0; t < MainMenuTweeners.Length; t++ ) {
				FENVIBEXTools.ResetPlayForward( MainMenuTweeners[t] );
			}
			for( int t = 0; t < SubMenuTweeners.Length; t++ ) {
				FENVIBEXTools.ResetPlayReverse( SubMenuTweeners[t] );
			}
			StartCoroutine( CoroutineSwitchMenus() );
		}

		public void ShowSubMenu() {
			if( DialogWarning != null && DialogWarning.IsShowing ) {
				return;
			}
			AudioController.PlaySound( SoundID.UI_Button1 );
			for( int t = 0; t < MainMenuTweeners.Length; t++ ) {
				FENVIBEXTools.ResetPlayReverse( MainMenuTweeners[t] );
			}
			for( int t = 0; t < SubMenuTweeners.Length; t++ ) {
				FENVIBEXTools.ResetPlayForward( SubMenuTweeners[t] );
			}
			StartCoroutine( CoroutineSwitchMenus() );
		}

		public void Show()
		{
			gameObject.SetActive( true );
		}

		public void Hide()
		{
			gameObject.SetActive( false );
		}

		/// <summary>
		/// Removing the handler before adding it keeps exactly one subscription, however often
		/// options are opened; OnOptionsFinished removes it again and re-shows this menu.
		/// </summary>
		public void ShowOptions()
		{
			Hide();
			if( MenuOptions != null ) {
				MenuOptions.Finished -= OnOptionsFinished;
				MenuOptions.Finished += OnOptionsFinished;
				MenuOptions.Show();
			}
		}

		public void QuitApplication() {
			if( DialogWarning != null && DialogWarning.IsShowing ) {
				return;
			}
			Application.Quit();
		}

		public void OnGalterixConnectionSuccessful() {
			StartCoroutine( CoroutinePostLoginProcess () );
		}

		/// <summary>
		/// Shows the no-connection panel only when logged in without internet and only if it is not
		/// already active.
		/// </summary>
		public void OnGalterixConnectConnectionFailed() {
			if( CloudSaveController.LoggedToGalterixConnectButNoInternet && !MainMenuSyncingController.Instance.GalterixConnectNoConnection.gameObject.activeInHierarchy ) {
				MainMenuSyncingController.Instance.GalterixConnectNoConnection.Show();
			}
		}

		/// <summary>
		/// With no save data the setup transition starts at once through
		/// OnNewGameWarningClosed(false). With a save, the player must confirm overwriting it, and
		/// a click while the dialog is already up does nothing.
		/// </summary>
		public void OnButtonNewGameClicked() {
			AudioController.PlaySound(SoundID.UI_Button1);
			if( GameData.HasSaveData() ) {
				if( DialogWarning != null && !DialogWarning.IsShowing ) {
					DialogWarning.ShowWarning( "UI_WARNING_NEW_GAME", OnNewGameWarningClosed );
				}
			} else {
				OnNewGameWarningClosed( false );
			}
		}

		public void OnButtonContinueClicked() {
			AudioController.PlaySound(SoundID.UI_Button1);
			// Continue always asks for confirmation when save data exists.
			if( !GameData.HasSaveData() ) {
				return;
			}
			if( DialogWarning != null && !DialogWarning.IsShowing ) {
				DialogWarning.ShowWarning( "UI_WARNING_SAVED_GAME", OnContinueGameWarningClosed );
			}
		}

		/// <summary>
		/// If login was not yet acknowledged, fetches that state from the account first. Sync of
		/// saves, DLCs and the user collection, and loading of the collection, happen only once it
		/// is acknowledged.
		/// </summary>
		IEnumerator CoroutinePostLoginProcess () {
			if (!FENVIBEX.MoM.CloudSave.MoMGalterixConnectUserSettings.LoginAcknowledged) {
				yield return FENVIBEX.MoM.CloudSave.MoMGalterixConnectUserSettings.CoroutineGetLoginAcknowledgedFromAccount ();
			}

			if (FENVIBEX.MoM.CloudSave.MoMGalterixConnectUserSettings.LoginAcknowledged) {
				FENVIBEX.MoM.CloudSave.MoMCloudSaveController.Instance.SyncLocalAndCloud ();
				FENVIBEX.MoM.CloudSave.MoMGalterixConnectOnlineFeatures.SyncDLCs ();
				FENVIBEX.MoM.CloudSave.MoMGalterixConnectOnlineFeatures.SyncUserCollection ();
				UserCollectionManager.LoadUserCollection ();
			}
		}

		IEnumerator CoroutineSwitchMenus() {
			InputBlocker.SetActive( true );
			// Clicks are blocked for 0.4 seconds after a menu switch starts.
			yield return new WaitForSeconds( 0.4f );
			InputBlocker.SetActive( false );
		}

		IEnumerator CoroutineShowFirstTime() {
			// Sized 10 units larger than the panel in each direction, e.g. a 1920x1080 panel gives
			// a 1930x1090 cover.
			ScreenTransitioner.SetDimensions( (int)PanelMainMenu.width + 10, (int)PanelMainMenu.height + 10 );
			ScreenTransitioner.gameObject.SetActive (true);

			// Wait for dbManager initialization...
			while( !MoMDBManager.IsInitialized ) {
				yield return null;
			}
			// Wait for assetLoader initialization...
			// This is to guarantee that we are logged into Aseet Server
			WaitForSeconds assetLoaderQueryDelay = new WaitForSeconds( 0.1f );
			float startTime = Time.realtimeSinceStartup; 
			while( !MoM_AssetLoader.IsInitialized ) {
				// After 3 seconds the wait gives up. CoroutineLoadLogo then does nothing, because
				// it checks IsInitialized itself.
				if( Time.realtimeSinceStartup - startTime > 3.00f ) { // We wait up to 3 seconds
					break;
				}
				yield return assetLoaderQueryDelay;
			}
			
			// We init directly with the main menu ambience instead of going through a secondary canvas fading out, then fading back in
			AudioController.PlayAmbient( LoopID.Ambient_MainMenu, true );
			
			// Cameras are placed at their tween end positions while the screen is still covered.
			CameraMansionTween.gameObject.transform.position = CameraMansionTween.to;
			CameraGateTween.gameObject.transform.position = CameraGateTween.to;
			
			// Buttons start fully transparent; CoroutineDisplayLogoAndButtons fades them in.
			foreach( TweenAlpha button in TweenButtons ) {
				button.GetComponent<UIWidget>().alpha = 0f;
			}
			TweenMansionsLogo.gameObject.SetActive (false);
			// Uses the saved language, or "en" when none is stored.
			yield return StartCoroutine( CoroutineLoadLogo ( FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en") ) );

			yield return new WaitForSeconds( 0.5f );
			yield return null;
			TweenScreenTransitioner.PlayForward();
			AudioController.PlaySound( SoundID.TitleScreen_Crows );
			yield return new WaitForSeconds( 0.25f );
			FENVIBEXTools.ResetPlayForward( TweenFog );
			FENVIBEXTools.ResetPlayForward( CameraGateTween );
			FENVIBEXTools.ResetPlayForward( CameraMansionTween );
			yield return new WaitForSeconds( 2.5f );

			// Defaults to true, so the companion reminder shows on every launch until
			// CoroutineHideCompanionReminder stores false.
			bool isFirstStartup = FENVIBEXPlayerPrefs.GetBool( "PREF_KEY_ISFIRSTSTARTUP", true );
			if( isFirstStartup ) {
				yield return new WaitForSeconds(1.5f);
				_companionReminderDone = false;
				_startupDialogOpen = true;
				ShowCompanionReminder();
				while( !_companionReminderDone ) {
					yield return null;
				}
			}

			// The three dialogs run strictly in order. Each waits for the previous one's done
			// flag, whether set by a keypress, an auto-close or another caller of its Hide method.
			bool displayContentUpdateDLC = DisplayContentUpdate();
			if( displayContentUpdateDLC ) {
				_contentUpdateDone = false;
				_startupDialogOpen = true;
				ShowContentUpdate();
				while( !_contentUpdateDone ) {
					yield return null;
				}
			}

			bool displayGalterixConnectIntro = DisplayGalterixConnectIntro();
			if( displayGalterixConnectIntro ) {
				_galterixConnectDone = false;
				_startupDialogOpen = true;
				ShowGalterixConnectIntro();
				while( !_galterixConnectDone ) {
					yield return null;
				}
			}

			// Connection starts only after every startup dialog has closed.
			GalterixConnect.OnConnect (true);
			StartCoroutine( CoroutineDisplayLogoAndButtons() );
		}

		/// <summary>
		/// Closes only the first dialog still open, in the order companion, content update, connect
		/// intro.
		/// </summary>
		public void KeyboardDismissScreen() {
			if( !_companionReminderDone ) {
				HideCompanionReminder();
				return;
			}else if( !_contentUpdateDone ) {
				HideContentUpdate();
				return;
			}else if( !_galterixConnectDone ) {
				HideGalterixConnectIntro();
				return;
			}
		}

		/// <summary>
		/// Example: with DisplayNewPromo true and no stored version, null differs from the app
		/// version, so the dialog shows. CoroutineDisplayLogoAndButtons then stores the version, so
		/// it is not shown again until the version changes.
		/// </summary>
		bool DisplayContentUpdate() {
			if( MainMenuController.DisplayNewPromo ) {
				String lastKnownVersion = FENVIBEXPlayerPrefs.GetString("PREF_LASTKNOWNVERSION", null);
				string appVersion = global::Version.AppVersion;
				return (lastKnownVersion != appVersion);
			}
			return false;
		}

		/// <summary>
		/// Defaults to true; CoroutineHideGalterixConnectIntro stores false.
		/// </summary>
		bool DisplayGalterixConnectIntro() {
			return FENVIBEXPlayerPrefs.GetBool( "PREF_TORSANIX_INTRO_REMINDER", true );
		}

		/// <summary>
		/// Also starts the auto-close timer. Whichever comes first, dismissal or timeout, hides the
		/// dialog; the timer checks the done flag so a dialog is not hidden twice through it.
		/// </summary>
		public void ShowCompanionReminder() {
			CompanionAlpha.gameObject.SetActive(true);
			CompanionAlpha.PlayForward();
			CompanionScale.PlayForward();
			AudioController.PlaySound(SoundID.UI_UISlideIn);
			StartCoroutine(CoroutineAutoClose_CompanionReminder());
		}
		public void HideCompanionReminder() {
			StartCoroutine( CoroutineHideCompanionReminder() );
		}

		public void ShowContentUpdate() {
			ContentUpdateAlpha.gameObject.SetActive(true);
			ContentUpdateAlpha.PlayForward();
			ContentUpdateScale.PlayForward();
			AudioController.PlaySound(SoundID.UI_NewContent);
			StartCoroutine(CoroutineAutoClose_ContentUpdate());
		}
		public void HideContentUpdate() {
			StartCoroutine( CoroutineHideContentUpdate() );
		}

		public void ShowGalterixConnectIntro() {
			GalterixConnectIntroAlpha.gameObject.SetActive(true);
			GalterixConnectIntroAlpha.PlayForward();
			GalterixConnectIntroScale.PlayForward();
			AudioController.PlaySound(SoundID.UI_UISlideIn);
			StartCoroutine(CoroutineAutoClose_GalterixConnectIntro());
		}
		public void HideGalterixConnectIntro() {
			StartCoroutine( CoroutineHideGalterixConnectIntro() );
		}

		IEnumerator CoroutineAutoClose_CompanionReminder() {
			// WaitForSeconds runs on scaled game time.
			yield return new WaitForSeconds(autoCloseTimer);
			if( !_companionReminderDone ) {
				HideCompanionReminder();
			}
		}

		IEnumerator CoroutineAutoClose_ContentUpdate() {
			yield return new WaitForSeconds(autoCloseTimer);
			if( !_contentUpdateDone ) {
				HideContentUpdate();
			}
		}

		IEnumerator CoroutineAutoClose_GalterixConnectIntro() {
			yield return new WaitForSeconds(autoCloseTimer);
			if( !_galterixConnectDone ) {
				HideGalterixConnectIntro();
			}
		}

		IEnumerator CoroutineHideCompanionReminder() {
			// The first-startup flag is stored before the close animation runs.
			FENVIBEXPlayerPrefs.SetBool( "PREF_KEY_ISFIRSTSTARTUP", false );
			CompanionAlpha.PlayReverse();
			yield return FENVIBEXTools.CoroutinePlayReverse( CompanionScale );
			CompanionAlpha.gameObject.SetActive(false);
			// The done flag is set only after the scale tween has finished reversing, so the
			// startup sequence does not move on mid-animation.
			_companionReminderDone = true;
			yield return new WaitForSeconds( 0.25f );
		}

		IEnumerator CoroutineHideContentUpdate() {
			ContentUpdateAlpha.PlayReverse();
			yield return FENVIBEXTools.CoroutinePlayReverse( ContentUpdateScale );
			ContentUpdateAlpha.gameObject.SetActive(false);
			_contentUpdateDone = true;
			yield return new WaitForSeconds( 0.25f );
		}

		IEnumerator CoroutineHideGalterixConnectIntro() {
			GalterixConnectIntroAlpha.PlayReverse();
			yield return FENVIBEXTools.CoroutinePlayReverse( GalterixConnectIntroScale );
			GalterixConnectIntroAlpha.gameObject.SetActive(false);
			_galterixConnectDone = true;
			yield return new WaitForSeconds( 0.25f );
			// Unlike the companion reminder, this preference is written only after the closing
			// tween and the 0.25 second pause.
			FENVIBEXPlayerPrefs.SetBool("PREF_TORSANIX_INTRO_REMINDER", false);
		}
		
		/// <summary>
		/// Blocks input for 1.5 seconds while the logo and buttons fade in, then starts the idle
		/// camera animation. It records the running app version, which DisplayContentUpdate
		/// compares against next launch.
		/// </summary>
		public IEnumerator CoroutineDisplayLogoAndButtons() {
			InputBlocker.SetActive( true );

			TweenMansionsLogo.gameObject.SetActive(true);
			FENVIBEXTools.ResetPlayForward( TweenMansionsLogo );

			foreach( TweenAlpha button in TweenButtons ) {
				button.PlayForward();
			}
			Show();
			yield return new WaitForSeconds( 1.5f );
			CameraIdleAnimation.enabled = true;
			InputBlocker.SetActive( false );
			FENVIBEXPlayerPrefs.SetString( "PREF_LASTKNOWNVERSION", global::Version.AppVersion );
		}

		public void HideNewContentPromo() {
			StartCoroutine( CoroutineHideNewContentPromo() );
		}

		/// <summary>
		/// Stops and clears the new-content particles, closes the content-update panel, then starts
		/// the logo and button reveal.
		/// </summary>
		IEnumerator CoroutineHideNewContentPromo() {
			foreach (ParticleSystem item in NewContentFX) {
				item.Stop();
				item.Clear();
			}
			
			AudioController.PlaySound(SoundID.UI_UISlideOut);
			ContentUpdateAlpha.PlayReverse();
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse( ContentUpdateScale ));
			ContentUpdateAlpha.gameObject.SetActive(false);
			
			yield return new WaitForSeconds( 0.25f );
			StartCoroutine( CoroutineDisplayLogoAndButtons() );
		}

#region EventListeners
		private void OnOptionsFinished() {
			if( MenuOptions != null ) {
				MenuOptions.Finished -= OnOptionsFinished;
			}
			Show();
		}

		private void OnNewGameWarningClosed( bool canceled ) {
			if( !canceled ) {
				Transitioner.TransitionToSetup();
			}
		}

		private void OnContinueGameWarningClosed( bool canceled ) {
			// TransitionToSavedGameScreen runs only on confirm. The only result acted on is
			// IAP_NOT_OWNED, which brings up a warning after 0.5 seconds with no callback.
			if( !canceled && Transitioner.TransitionToSavedGameScreen() == ErrorCode.IAP_NOT_OWNED ) {
				StartCoroutine( CoroutineShowWarning(0.5f, "IAP_ERROR_NOT_OWNED", null) );
			}

		}

		/// <summary>
		/// Does nothing without a dialog; a delay of zero or less shows the warning immediately.
		/// </summary>
		private IEnumerator CoroutineShowWarning( float delaySeconds, string keyWarning, MainMenuDialogWarning.FinishedDelegate finishedCallback ) {
			if( DialogWarning != null ) {
				if( delaySeconds > 0.0f ) {
					yield return new WaitForSeconds( delaySeconds );
				}
				DialogWarning.ShowWarning( keyWarning, finishedCallback );
			}
		}
#endregion

	   #region Localization

		public void OnLanguageChanged( object languageCode ) {
			if (languageCode != null) {
				// Runs on PersistantGameObject because Unity cannot start a coroutine on an
				// inactive GameObject, and this menu is hidden while options are open.
				PersistantGameObject.Instance.StartCoroutine ( CoroutineLoadLogo(languageCode.ToString()) );
			}
		}

		/// <summary>
		/// Example: "fr" loads asset "Logo_MAD20_FR" from bundle "textures/logomad20/fr". If that
		/// yields no texture, the "en" logo is tried instead. Nothing happens when the asset loader
		/// is not initialized or the load request is null.
		/// </summary>
		IEnumerator CoroutineLoadLogo( string languageCode ) {
			if( MoM_AssetLoader.IsInitialized ) {
				string logoAssetBundleName = GetLogoAssetBundleName( languageCode );
				
				AssetBundles.AssetBundleLoadAssetOperation abRequest = AssetBundles.AssetBundleManager.LoadAssetAsync( logoAssetBundleName, GetLogoAssetName(languageCode), typeof(Texture2D) );
				if (abRequest != null) {
					yield return abRequest;

					Texture2D logoTexture = abRequest.GetAsset<Texture2D>();
					if ( logoTexture != null && MatLogo != null) {
						MatLogo.mainTexture = logoTexture;
					}
					else {
						// NOTE: Fallback to en so there is always something
						logoAssetBundleName = GetLogoAssetBundleName( "en" );

						abRequest = AssetBundles.AssetBundleManager.LoadAssetAsync( logoAssetBundleName, GetLogoAssetName("en"), typeof(Texture2D) );
						if (abRequest != null) {
							yield return abRequest;

							logoTexture = abRequest.GetAsset<Texture2D>();
							if (logoTexture != null && MatLogo != null) {
								MatLogo.mainTexture = logoTexture;
							}
						}
					}
					AssetBundles.AssetBundleManager.UnloadAssetBundle( logoAssetBundleName );
				}
			}
		}

		static string GetLogoAssetBundleName( string languageCode ) {
			return string.Format( "textures/logomad20/" + languageCode );
		}
		static string GetLogoAssetName( string languageCode ) {
			// The language code is upper-cased only in the asset name, not in the bundle name.
			return "Logo_MAD20_" + languageCode.ToUpper();
		}

		#endregion
	}
}
