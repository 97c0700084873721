using System.IO;
using System.Linq;
using System.Reflection;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The title screen's jobs after the real start-up: the TitleScreen objects a scene would hold
	/// (controllers with their NGUI widgets as children, fields set as the inspector would) are built
	/// here and driven by clicks, keys and frames.
	/// </summary>
	public class TitleScreenTests
	{
		// ---- the TitleScreen scene, as a prefab would hold it ----

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
		}

		static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
		{
			UIButton b = Child<UIButton>(parent, name);
			b.onClick.Add(new EventDelegate(target, method));
			return b;
		}

		internal sealed class TitleScreen
		{
			public MainMenuController Menu;
			public MenuOptions Options;
			public MainMenuDialogWarning Dialog;
			public Material Logo;
			public UIButton NewGame, Continue, DialogConfirm;
		}

		internal static TitleScreen BuildTitleScreen()
		{
			var t = new TitleScreen();
			GameObject root = new GameObject("UI Root");
			GameObject menuGo = new GameObject("MainMenu");
			menuGo.transform.parent = root.transform;
			menuGo.SetActive(false);
			MainMenuController m = t.Menu = menuGo.AddComponent<MainMenuController>();

			m.PanelMainMenu = Child<UIPanel>(root, "PanelMainMenu");
			m.ScreenTransitioner = Child<UISprite>(root, "ScreenTransitioner");
			m.TweenScreenTransitioner = m.ScreenTransitioner.gameObject.AddComponent<TweenAlpha>();
			m.CompanionAlpha = Child<TweenAlpha>(root, "CompanionReminder");
			m.CompanionScale = m.CompanionAlpha.gameObject.AddComponent<TweenScale>();
			m.ContentUpdateAlpha = Child<TweenAlpha>(root, "ContentUpdate");
			m.ContentUpdateScale = m.ContentUpdateAlpha.gameObject.AddComponent<TweenScale>();
			m.GalterixConnectIntroAlpha = Child<TweenAlpha>(root, "AccountIntro");
			m.GalterixConnectIntroScale = m.GalterixConnectIntroAlpha.gameObject.AddComponent<TweenScale>();
			foreach (TweenAlpha notice in new[] { m.CompanionAlpha, m.ContentUpdateAlpha, m.GalterixConnectIntroAlpha })
				notice.gameObject.SetActive(false);
			m.NewContentFX = new ParticleSystem[0];
			m.InputBlocker = new GameObject("InputBlocker");
			m.InputBlocker.transform.parent = root.transform;
			m.TweenMansionsLogo = Child<TweenAlpha>(root, "Logo");
			m.TweenFog = Child<TweenAlpha>(root, "Fog");
			m.CameraMansionTween = Child<TweenPosition>(root, "CameraMansion");
			m.CameraGateTween = Child<TweenPosition>(root, "CameraGate");
			m.CameraIdleAnimation = m.CameraMansionTween.gameObject.AddComponent<Animator>();
			m.CameraIdleAnimation.enabled = false;
			m.MainMenuTweeners = new UITweener[0];
			m.SubMenuTweeners = new UITweener[0];
			t.NewGame = Button(menuGo, "ButtonNewGame", m, "OnButtonNewGameClicked");
			t.Continue = Button(menuGo, "ButtonContinue", m, "OnButtonContinueClicked");
			m.TweenButtons = new[] { t.NewGame.gameObject.AddComponent<TweenAlpha>(), t.Continue.gameObject.AddComponent<TweenAlpha>() };
			t.NewGame.gameObject.AddComponent<UISprite>();
			t.Continue.gameObject.AddComponent<UISprite>();
			Set(m, "ButtonNewGame", t.NewGame);
			Set(m, "ButtonContinue", t.Continue);

			GameObject dialogGo = new GameObject("DialogWarning");
			dialogGo.transform.parent = root.transform;
			t.Dialog = dialogGo.AddComponent<MainMenuDialogWarning>();
			Set(t.Dialog, "_labelWarning", Child<UILabel>(dialogGo, "Label"));
			t.DialogConfirm = Button(dialogGo, "Confirm", t.Dialog, "OnButtonConfirm");
			dialogGo.SetActive(false);
			Set(m, "DialogWarning", t.Dialog);

			GameObject optionsGo = new GameObject("Options");
			optionsGo.transform.parent = root.transform;
			optionsGo.SetActive(false);
			t.Options = m.MenuOptions = optionsGo.AddComponent<MenuOptions>();

			Set(m, "Transitioner", Child<TransitionController>(root, "Transitioner"));
			t.Logo = new Material((Shader)null);
			Set(m, "MatLogo", t.Logo);
			m.GalterixConnect = Child<Connect>(root, "Connect");
			menuGo.SetActive(true);
			return t;
		}

		static void PressSpace()
		{
			Input.SetKey(KeyCode.Space, true);
			Engine.Step();
			Input.SetKey(KeyCode.Space, false);
			Engine.Step();
		}

		// ---- job 1: main menu ----

		// Start: the logo comes from the language's bundle, the first-start reminder shows, then the
		// account intro, each closed by a key; then the menu is revealed and the version stored.
		// Continue of a saved paid scenario that is not owned ends in the not-owned warning.
		[Fact]
		public void MainMenuShowsLogoNoticesInOrderThenMenuAndRefusesUnownedContinue()
		{
			StartupTests.ResetWorld();
			PlayerPrefs.SetString("PREF_KEY_SCENARIO", "SCENARIO_ARCHIVE");
			PlayerPrefs.SetString("PREF_KEY_SCENARIO_VARIANT", "ARCHIVE_V1");
			PlayerPrefs.SetString("PREF_KEY_INVESTIGATORS", "INV_MARTA_QUILL,INV_ROSA_VANCE");
			StartupTests.RunStartUp();
			File.WriteAllText(GameSerializer.GetSaveFilePath(), "saved game");
			TitleScreen t = BuildTitleScreen();

			Assert.True(Engine.RunUntil(() => t.Menu.CompanionAlpha.gameObject.activeSelf, 300));
			Assert.NotNull(t.Logo.mainTexture);
			Assert.Equal("Logo_MAD20_EN", t.Logo.mainTexture.name);
			Assert.False(t.Menu.GalterixConnectIntroAlpha.gameObject.activeSelf);
			PressSpace();
			Assert.True(Engine.RunUntil(() => t.Menu.GalterixConnectIntroAlpha.gameObject.activeSelf, 120));
			Assert.False(t.Menu.CompanionAlpha.gameObject.activeSelf);
			Assert.False(PlayerPrefs.GetInt("PREF_KEY_ISFIRSTSTARTUP", 1) == 1);
			PressSpace();
			Assert.True(Engine.RunUntil(() => t.Menu.CameraIdleAnimation.enabled, 200));
			Assert.Equal(Version.AppVersion, PlayerPrefs.GetString("PREF_LASTKNOWNVERSION", null));
			Assert.True(t.NewGame.isEnabled);
			Assert.True(t.Continue.isEnabled);

			UICamera.Click(t.Continue.gameObject);
			Assert.True(t.Dialog.IsShowing);
			UICamera.Click(t.DialogConfirm.gameObject);
			Engine.Run(20);
			Assert.True(t.Dialog.IsShowing);
			Assert.Equal("You do not own the expansion this saved game needs.", Get<UILabel>(t.Dialog, "_labelWarning").text);
		}

		// The keyboard dismissed "the first notice not yet done", counting notices that were never
		// shown: with the first-start reminder skipped, one press must close the account intro.
		[Fact]
		public void OneKeyPressClosesTheVisibleNoticeWhenEarlierOnesWereSkipped()
		{
			StartupTests.ResetWorld();
			PlayerPrefs.SetInt("PREF_KEY_ISFIRSTSTARTUP", 0);
			StartupTests.RunStartUp();
			TitleScreen t = BuildTitleScreen();

			Assert.True(Engine.RunUntil(() => t.Menu.GalterixConnectIntroAlpha.gameObject.activeSelf, 300));
			PressSpace();
			Assert.True(Engine.RunUntil(() => !t.Menu.GalterixConnectIntroAlpha.gameObject.activeSelf, 60));
		}
	
		// ---- job 2: options ----

		// From the main menu: a sound toggle is stored, French is chosen, asked to confirm, its CSV
		// loaded and the labels relocalized, the code stored; closing returns to the menu.
		[Fact]
		public void OptionsStoreTogglesAndChangeLanguageAfterConfirm()
		{
			StartupTests.ResetWorld();
			StartupTests.RunStartUp();
			TitleScreen t = BuildTitleScreen();
			GameObject o = t.Options.gameObject;
			UIToggle music = Child<UIToggle>(o, "ToggleMusic");
			music.onChange.Add(new EventDelegate(t.Options, "OnToggleMusicChanged"));
			FENVIBEX_UIPopupList language = Child<FENVIBEX_UIPopupList>(o, "PopupLanguage");
			language.onChange.Add(new EventDelegate(t.Options, "OnPopupLanguageChanged"));
			Set(t.Options, "ToggleMusic", music);
			Set(t.Options, "PopupLanguage", language);
			Set(t.Options, "LabelSelectedLanguage", Child<UILabel>(o, "LabelLanguage"));
			Set(t.Options, "PopupFont", Child<FENVIBEX_UIPopupList>(o, "PopupFont"));
			Set(t.Options, "LabelSelectedFont", Child<UILabel>(o, "LabelFont"));
			GameObject confirm = new GameObject("DialogLanguageConfirm");
			confirm.transform.parent = o.transform;
			confirm.SetActive(false);
			Set(t.Options, "DialogLanguageConfirm", confirm);
			UILabel newGameLabel = Child<UILabel>(t.NewGame.gameObject, "Label");
			newGameLabel.gameObject.AddComponent<UILocalize>().key = "UI_NEW_GAME";
			Engine.Run(2);
			Assert.Equal("New Game", newGameLabel.text);

			t.Menu.ShowOptions();
			Assert.True(o.activeSelf);
			Assert.False(t.Menu.gameObject.activeSelf);
			Engine.Step();
			UICamera.Click(music.gameObject);
			Assert.Equal(0, PlayerPrefs.GetInt("PREF_MUSIC", 1));
			Assert.True(language.Choose("Fran\u00e7ais"));
			Assert.True(confirm.activeSelf);
			Assert.Equal("en", PlayerPrefs.GetString("PREF_LANGUAGE", null));
			t.Options.OnLanguageChangeConfirmed();
			Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("PREF_LANGUAGE", null) == "fr", 30));
			Assert.False(confirm.activeSelf);
			Assert.Equal("French", Localization.language);
			t.Options.Hide();
			Engine.Step();
			Assert.True(t.Menu.gameObject.activeSelf);
			Assert.Equal("Nouvelle partie", newGameLabel.text);
		}
}
}
