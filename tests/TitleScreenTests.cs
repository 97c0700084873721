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
	/// The title screen after the real start-up: the TitleScreen objects a scene would hold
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

		// ---- Main menu ----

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
	
		// The Start scene's audio controller: the title screen plays the menu loop on a background
		// source, the options button plays its click, and the music toggle silences the
		// background and turns it back up.
		[Fact]
		public void TitleScreenPlaysItsLoopAButtonEffectAndTheMusicToggleSetsTheVolume()
		{
			StartupTests.ResetWorld();
			StartupTests.RunStartUp();
			TitleScreen t = BuildTitleScreen();
			UIButton options = Button(t.Menu.gameObject, "ButtonOptions", t.Menu, "ShowOptions");
			OptionsPopups(t.Options);
			UIToggle music = Child<UIToggle>(t.Options.gameObject, "ToggleMusic");
			music.onChange.Add(new EventDelegate(t.Options, "OnToggleMusicChanged"));
			Set(t.Options, "ToggleMusic", music);
			Assert.True(Engine.RunUntil(() => t.Menu.CompanionAlpha.gameObject.activeSelf, 300));
			AudioSource background = Assert.Single(StartupTests.PlayingBackground());
			Assert.Equal("MainMenu_01", background.clip.name);
			AudioSource effects = UnityEngine.Object.FindObjectOfType<MoM_AudioController>().AudioSourceFx;
			Assert.True(Engine.RunUntil(() => !effects.isPlaying, 100));

			UICamera.Click(options.gameObject);
			Assert.True(effects.isPlaying);
			Engine.Step();
			UICamera.Click(music.gameObject);
			Assert.Equal(0f, background.volume);
			UICamera.Click(music.gameObject);
			Assert.Equal(1f, background.volume);
		}

		// Over the title screen's loop, a track started while a cross-fade is still running ends
		// as the only one playing, and a track asked for without looping does not loop.
		[Fact]
		public void BackgroundTrackStartedDuringAFadeEndsAloneAndKeepsItsLooping()
		{
			StartupTests.ResetWorld();
			StartupTests.RunStartUp();
			TitleScreen t = BuildTitleScreen();
			Assert.True(Engine.RunUntil(() => t.Menu.CompanionAlpha.gameObject.activeSelf, 300));
			Assert.Equal("MainMenu_01", Assert.Single(StartupTests.PlayingBackground()).clip.name);

			AudioController.PlayAmbient(LoopID.Ambient_Setup);
			Engine.Step();
			AudioController.PlayAmbient(LoopID.Ambient_GameViewAtmosphere);
			Engine.Run(30);
			AudioSource background = Assert.Single(StartupTests.PlayingBackground());
			Assert.Equal("GameViewAtmosphere_01", background.clip.name);
			Assert.Equal(1f, background.volume);

			AudioController.PlayAmbient(LoopID.Ambient_Setup, false);
			Engine.Run(30);
			background = Assert.Single(StartupTests.PlayingBackground());
			Assert.Equal("Setup_01", background.clip.name);
			Assert.False(background.loop);
			Assert.False(AudioController.IsBGLooping);
		}

		// ---- Options ----

		/// <summary>The options widgets MenuOptions.Show reads (language and text-size popups with their labels).</summary>
		static FENVIBEX_UIPopupList OptionsPopups(MenuOptions options)
		{
			GameObject o = options.gameObject;
			Set(options, "PopupLanguage", Child<FENVIBEX_UIPopupList>(o, "PopupLanguage"));
			Set(options, "LabelSelectedLanguage", Child<UILabel>(o, "LabelLanguage"));
			FENVIBEX_UIPopupList font = Child<FENVIBEX_UIPopupList>(o, "PopupFont");
			font.onChange.Add(new EventDelegate(options, "OnPopupFontChanged"));
			Set(options, "PopupFont", font);
			Set(options, "LabelSelectedFont", Child<UILabel>(o, "LabelFont"));
			return font;
		}

		sealed class GraphicsPanel
		{
			public MoM_GraphicSettings Panel;
			public UIButton Open, Back;
			public UIToggle Fullscreen;
			public UIScrollablePopupList Resolution;
			public FENVIBEX_UIPopupList Quality;
			public UILabel LabelResolution, LabelQuality;
		}

		/// <summary>
		/// The TitleScreen's graphics part: GraphicSettings on the UI Root, the options' Graphics
		/// button, and the graphics panel (hidden) with its widgets wired as the inspector would.
		/// </summary>
		static GraphicsPanel AddGraphics(TitleScreen t)
		{
			var g = new GraphicsPanel();
			t.Menu.transform.parent.gameObject.AddComponent<GraphicSettings>();
			GameObject o = t.Options.gameObject;
			GameObject p = new GameObject("GraphicSettings");
			p.transform.parent = o.transform;
			p.SetActive(false);
			g.Panel = p.AddComponent<MoM_GraphicSettings>();
			g.Fullscreen = Child<UIToggle>(p, "ToggleFullScreen");
			g.Fullscreen.onChange.Add(new EventDelegate(g.Panel, "OnToggleFullscreenChanged"));
			g.Resolution = Child<UIScrollablePopupList>(p, "PopupResolution");
			g.Resolution.onChange.Add(new EventDelegate(g.Panel, "OnPopupResolutionChanged"));
			g.Quality = Child<FENVIBEX_UIPopupList>(p, "PopupQuality");
			g.Quality.onChange.Add(new EventDelegate(g.Panel, "OnPopupQualityChanged"));
			UIToggle vsync = Child<UIToggle>(p, "ToggleVSync");
			vsync.onChange.Add(new EventDelegate(g.Panel, "OnToggleVSyncChanged"));
			Set(g.Panel, "ToggleFullScreen", g.Fullscreen);
			Set(g.Panel, "ScrollablePopupResolution", g.Resolution);
			Set(g.Panel, "LabelSelectedResolution", g.LabelResolution = Child<UILabel>(p, "LabelResolution"));
			Set(g.Panel, "PopupQuality", g.Quality);
			Set(g.Panel, "LabelSelectedQuality", g.LabelQuality = Child<UILabel>(p, "LabelQuality"));
			Set(g.Panel, "ToggleVSync", vsync);
			g.Back = Button(p, "Back", g.Panel, "OnBackButtonClicked");
			g.Open = Button(o, "ButtonGraphics", t.Options, "OnGraphicsButtonClicked");
			Set(t.Options, "GraphicsButton", g.Open);
			Set(t.Options, "DialogGraphicSettings", g.Panel);
			OptionsPopups(t.Options);
			return g;
		}

		// Graphics: a smaller resolution and the lowest quality chosen in the panel are applied to
		// the screen (windowed) and stored; on the next start-up, with the same data folder, the
		// panel reads them back; going fullscreen again takes the display's own size.
		[Fact]
		public void GraphicSettingsAreStoredAndReadBackOnTheNextStart()
		{
			try
			{
				StartupTests.ResetWorld();
				StartupTests.RunStartUp();
				TitleScreen t = BuildTitleScreen();
				GraphicsPanel g = AddGraphics(t);
				t.Menu.ShowOptions();
				Engine.Step();
				UICamera.Click(g.Open.gameObject);
				Engine.Run(10);
				Assert.True(g.Panel.IsVisible());
				Assert.Equal("1920 x 1080", g.LabelResolution.text);
				Assert.True(g.Resolution.Choose("1280 x 720"));
				Assert.Equal(1280, Screen.width);
				Assert.False(Screen.fullScreen);
				Assert.False(g.Fullscreen.value);
				Assert.True(g.Quality.Choose(g.Quality.items[0]));
				Assert.Equal(0, GraphicSettings.Quality);
				UICamera.Click(g.Back.gameObject);
				Engine.Run(10);
				t.Options.Hide();
				Engine.Quit();

				Engine.Reset();
				StartupTests.RunStartUp();
				t = BuildTitleScreen();
				g = AddGraphics(t);
				t.Menu.ShowOptions();
				Engine.Step();
				UICamera.Click(g.Open.gameObject);
				Engine.Run(10);
				Assert.False(g.Fullscreen.value);
				Assert.Equal("1280 x 720", g.LabelResolution.text);
				Assert.Equal(g.Quality.items[0], g.LabelQuality.text);
				UICamera.Click(g.Fullscreen.gameObject);
				Assert.True(Screen.fullScreen);
				Assert.Equal(1920, Screen.width);
				Assert.Equal("1920 x 1080", g.LabelResolution.text);
			}
			finally
			{
				// The screen and quality level outlive the engine's reset, as a display does: put them back.
				Screen.SetResolution(1920, 1080, false);
				QualitySettings.SetQualityLevel(2);
			}
		}

		// Text size: the size chosen in the options reaches the in-game UI root's controller, which
		// sets both message views' font size and width (Large: 28 and 825), and is stored.
		[Fact]
		public void TextSizeChosenInOptionsReachesTheMessageViews()
		{
			StartupTests.ResetWorld();
			StartupTests.RunStartUp();
			GameObject root = new GameObject("UI Root");
			root.tag = "UIRoot";
			root.SetActive(false);
			MoM_UIController ui = root.AddComponent<MoM_UIController>();
			MoM_MessagePopup popup = Child<MoM_MessagePopup>(root, "MessagePopup");
			MoM_MonsterMenuViewManager monsters = Child<MoM_MonsterMenuViewManager>(root, "MonsterMenu");
			monsters.MessageView = Child<MoM_MenuMessageView>(monsters.gameObject, "MessageView");
			foreach (MoM_MessagePopup view in new[] { popup, monsters.MessageView })
			{
				Set(view, "_textLabel", Child<UILabel>(view.gameObject, "Text"));
				FieldInfo background = typeof(MoM_MessagePopup).GetField("_widgetBackground", BindingFlags.Instance | BindingFlags.NonPublic);
				background.SetValue(view, Child<UIWidget>(view.gameObject, "Background"));
			}
			Set(ui, "MessagePopup", popup);
			Set(ui, "MonsterPanel", monsters);
			Set(ui, "InGameMenu", Child<MoM_InGameMenuManager>(root, "InGameMenu"));
			GameObject optionsGo = new GameObject("Options");
			optionsGo.transform.parent = root.transform;
			optionsGo.SetActive(false);
			MenuOptions options = optionsGo.AddComponent<MenuOptions>();
			FENVIBEX_UIPopupList font = OptionsPopups(options);
			root.SetActive(true);
			Engine.Step();

			options.Show();
			Engine.Step();
			Assert.Equal("Default", font.value);
			Assert.True(font.Choose("Large"));
			Assert.Equal("UI_LARGE_TEXTSIZE", PlayerPrefs.GetString("PREF_FONT", null));
			foreach (MoM_MessagePopup view in new[] { popup, monsters.MessageView })
			{
				Assert.Equal(28, Get<UILabel>(view, "_textLabel").fontSize);
				Assert.Equal(825, view.transform.Find("Background").GetComponent<UIWidget>().width);
			}
		}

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
