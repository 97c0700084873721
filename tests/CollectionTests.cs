/*
 * Builds the title-screen pieces (collection screen, other-apps page, credits, main menu) from
 * bare GameObjects, wires their fields and buttons the way the scene would, then drives them with
 * UICamera clicks and Engine frames. Most tests first go through StartupTests.ResetWorld and
 * RunStartUp, because PlayerPrefs, MoMDBManager's database and the collection counts are shared
 * state that start-up fills. Node, W, Button and Labels make the hierarchy. BuildCollection and
 * Display assemble the collection prefab, and Tile finds a product tile by its code. The
 * assertions then read labels, active flags, PlayerPrefs, opened URLs and the database's
 * availability queries.
 */
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The collection screen, the other-apps page and
	/// the credits, and the main menu's New Game and language change, each built as the TitleScreen
	/// scene would hold it after the real start-up and driven by clicks and frames.
	/// </summary>
	public class CollectionTests
	{
		/// <summary>
		/// Makes a named GameObject, as a root when parent is null. It is parented with
		/// worldPositionStays false so its local transform stays at identity, and its active flag
		/// is set only after parenting.
		/// </summary>
		static GameObject Node(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// Shorthand for adding component T to a new child node. The node's active flag is set
		/// before the component is added.
		/// </summary>
		static T W<T>(GameObject parent, string name, bool active = true) where T : Component
		{
			return Node(parent, name, active).AddComponent<T>();
		}

		/// <summary>
		/// Wires the button's onClick to a method chosen by name on target through an
		/// EventDelegate. target must be a MonoBehaviour, or the cast throws.
		/// </summary>
		static UIButton Button(GameObject parent, string name, object target, string method)
		{
			UIButton b = W<UIButton>(parent, name);
			b.onClick.Add(new EventDelegate((MonoBehaviour)target, method));
			return b;
		}

		/// <summary>
		/// Makes n labels numbered from zero. For example, name "Scenario" with n 2 gives Scenario0
		/// and Scenario1.
		/// </summary>
		static UILabel[] Labels(GameObject parent, string name, int n)
		{
			return Enumerable.Range(0, n).Select(i => W<UILabel>(parent, name + i)).ToArray();
		}

		// ---- the collection screen, as its prefab would hold it ----

		sealed class Collection
		{
			public MenuCollectionManager Menu;
			public CollectionProductMenu Product;
			public CollectionProductDisplay Expansions, Figures;
		}

		/// <summary>
		/// Root, Prefabs and every page start inactive. The Product tile and the Page table under
		/// the inactive Prefabs node are the templates each display gets as its ProductPrefab and
		/// ProductPagePrefab.
		/// </summary>
		static Collection BuildCollection()
		{
			var c = new Collection();
			GameObject root = Node(null, "Collection", false);
			GameObject prefabs = Node(root, "Prefabs", false);
			c.Menu = root.AddComponent<MenuCollectionManager>();
			c.Menu.Edition1stMenu = Node(root, "Edition1st", false);

			GameObject pm = Node(root, "ProductMenu", false);
			CollectionProductMenu m = c.Product = pm.AddComponent<CollectionProductMenu>();
			m.ProductImage = W<UITexture>(pm, "Image");
			m.ProductTitle = W<UILabel>(pm, "Title");
			m.ColorStroke = W<UISprite>(pm, "Stroke");
			// The button's label is a child of the Toggle button, so a click on Toggle runs
			// ToggleProduct and the test reads "Disabled"/"Enabled" from this label.
			m.ButtonLabel = W<UILabel>(Button(pm, "Toggle", m, "ToggleProduct").gameObject, "Label");
			m.VariantsLabel = W<UILabel>(pm, "Variants");
			m.ScenarioTable = W<UITable>(pm, "Scenarios");
			m.ScenarioLabels = Labels(m.ScenarioTable.gameObject, "Scenario", 2);
			m.InvestigatorsLabels = Labels(pm, "Investigator", 3);
			m.MonstersLabels = Labels(pm, "Monster", 3);
			m.MapTilesLabel = W<UILabel>(pm, "Tiles");
			m.StoreButton = Button(pm, "Store", m, "OnWebstoreClicked").gameObject;
			m.TweenVisible = W<TweenAlpha>(pm, "Fade");
			m.TweenVisible.duration = 0.2f;
			m.EnabledColor = Color.green;
			m.DisabledColor = Color.red;
			// The Close button is kept in no field; the first test reaches it by
			// transform.Find("Close").
			Button(pm, "Close", m, "Hide");

			GameObject product = Node(prefabs, "Product");
			CollectionProduct p = product.AddComponent<CollectionProduct>();
			p.OwnedGraphics = Node(product, "Owned");
			p.NotOwnedGraphics = Node(product, "NotOwned");
			p.ProductImage = W<UITexture>(product, "Image");
			p.ProductTitle = W<UILabel>(product, "Title");
			// The tap handler sits on the tile's root object, so a click on the tile itself opens
			// the product page.
			product.AddComponent<UIButton>().onClick.Add(new EventDelegate(p, "ProductTapped"));
			UITable page = W<UITable>(prefabs, "Page");

			// The Expansions page is handed over as MainMenu and the Figures page as
			// Edition2ndMenu. ShowMenu(Edition2ndMenu) later turns MainMenu off.
			c.Menu.MainMenu = Node(root, "Expansions", false);
			c.Expansions = Display(c.Menu.MainMenu, m, product, page, ProductLine.BaseGame);
			c.Menu.Edition2ndMenu = Node(root, "Figures", false);
			c.Figures = Display(c.Menu.Edition2ndMenu, m, product, page, ProductLine.Figures);
			return c;
		}

		/// <summary>
		/// Both displays share one product page and one set of templates, and only their Line
		/// differs. With DisplayNumPerPage 1 each page holds a single product, so the base line's
		/// indicator counts its products ("1 / 2", then "2 / 2" after Next).
		/// </summary>
		static CollectionProductDisplay Display(GameObject page, CollectionProductMenu menu, GameObject product, UITable pagePrefab, ProductLine line)
		{
			GameObject holder = Node(page, "Display", false);
			CollectionProductDisplay d = holder.AddComponent<CollectionProductDisplay>();
			d.ProductMenu = menu;
			d.ProductPrefab = product;
			d.ProductPagePrefab = pagePrefab;
			d.Line = line;
			d.DisplayNumPerPage = 1;
			GameObject view = Node(holder, "ScrollView");
			view.AddComponent<UIPanel>();
			d.ProductScrollView = view.AddComponent<UIScrollView>();
			d.PageGrid = W<UIGrid>(view, "Grid");
			d.ProductCenter = d.PageGrid.gameObject.AddComponent<UICenterOnChild>();
			d.ProductPageIndicator = W<PageIndicator>(holder, "Pages");
			d.ProductPageIndicator.IndicatorType = PageIndicator.PageIndicatorType.Text;
			d.ProductPageIndicator.LabelPageIndicator = W<UILabel>(d.ProductPageIndicator.gameObject, "Label");
			// The indicator is text-only. Paging goes through the separate Next and Back buttons
			// wired below.
			d.ProductPageIndicator.PageArrows = new UIButton[0];
			d.ButtonNext = Button(holder, "Next", d, "PageNext");
			d.ButtonBack = Button(holder, "Back", d, "PagePrev");
			// The holder is switched on only after every field is set.
			holder.SetActive(true);
			return d;
		}

		/// <summary>
		/// Includes inactive tiles (true), since tiles on other pages may be off. Single throws
		/// unless exactly one tile has that product code.
		/// </summary>
		static CollectionProduct Tile(CollectionProductDisplay d, string code)
		{
			return d.GetComponentsInChildren<CollectionProduct>(true).Single(p => p.Model.ProductCode == code);
		}

		static void Boot()
		{
			StartupTests.ResetWorld();
			StartupTests.RunStartUp();
		}

		// The collection shows the base line two pages, the expansion unowned; tapping it
		// opens its page (contents listed, "Disabled"); toggling marks it owned and stored, and from
		// then on the expansion's scenario, investigator and monster count are available. The
		// figures page offers the web store, opened through OpenURL.
		[Fact]
		public void MarkingAnExpansionOwnedUnlocksItsScenarioInvestigatorAndMonsters()
		{
			Boot();
			Collection c = BuildCollection();
			c.Menu.ShowCollectionMenu();
			Engine.Step();
			Scenario archive = MoMDBManager.DB.GetScenario(2);
			MonsterModel shade = MoMDBManager.DB.GetProductByCode("MAD21").Monsters[0].monster;
			// The expansion's scenario is closed before the product is owned.
			Assert.False(archive.IsAvailable());

			Assert.Equal("1 / 2", c.Expansions.ProductPageIndicator.LabelPageIndicator.text);
			UICamera.Click(c.Expansions.ButtonNext.gameObject);
			Assert.Equal("2 / 2", c.Expansions.ProductPageIndicator.LabelPageIndicator.text);
			CollectionProduct mad21 = Tile(c.Expansions, "MAD21");
			Assert.True(mad21.NotOwnedGraphics.activeSelf);
			Assert.Equal("The Sealed Archive Expansion (B)", mad21.ProductTitle.text);
			UICamera.Click(mad21.gameObject);
			Assert.True(c.Product.gameObject.activeSelf);
			Assert.Equal("Disabled", c.Product.ButtonLabel.text);
			Assert.Equal("The Sealed Archive", c.Product.ScenarioLabels[0].text);
			Assert.Equal("Tobias Crane", c.Product.InvestigatorsLabels[0].text);
			Assert.Equal("Shade", c.Product.MonstersLabels[0].text);
			Assert.False(c.Product.StoreButton.activeSelf);

			// The toggle marks the product owned. The PlayerPrefs key is the product code, and 1
			// means owned.
			UICamera.Click(c.Product.transform.Find("Toggle").gameObject);
			Assert.Equal("Enabled", c.Product.ButtonLabel.text);
			Assert.True(mad21.OwnedGraphics.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("MAD21", 0));
			Assert.True(archive.IsAvailable());
			Assert.Contains(MoMDBManager.DB.GetAvailableInvestigators(), i => i.Name.Key == "INV_TOBIAS_CRANE");
			// Reset rebuilds the copy counts from the now-owned products, so the expansion's Shade
			// is counted.
			MoMDBManager.CollectionManager.Reset();
			Assert.Equal(1, MoMDBManager.CollectionManager.GetAvailableCount(shade));
			UICamera.Click(c.Product.transform.Find("Close").gameObject);
			// Close runs the page's fade, so the page goes inactive only after some frames.
			Assert.True(Engine.RunUntil(() => !c.Product.gameObject.activeSelf, 30));

			c.Menu.ShowMenu(c.Menu.Edition2ndMenu);
			Engine.Step();
			Assert.False(c.Menu.MainMenu.activeSelf);
			UICamera.Click(Tile(c.Figures, "MAD22").gameObject);
			UICamera.Click(c.Product.StoreButton);
			// OpenedURLs records every URL passed to OpenURL; Last is the one the store button
			// just opened.
			Assert.Equal("https://store.boardgames.example/products/mad22", Application.OpenedURLs.Last());
		}

		// The collection is kept in PlayerPrefs and read back at the next start over the base game
		// seeded as owned; a product switched off stays off. A figure pack listed as an equivalent
		// product opens the expansion's scenario without lending it the expansion's investigator.
		[Fact]
		public void CollectionIsReadBackAtStartAndEquivalentProductOpensScenarioOnly()
		{
			StartupTests.ResetWorld();
			// Written before start-up so start-up reads them. The 0 for MAD20 overrides the base
			// game's seeded ownership.
			PlayerPrefs.SetInt("MAD20", 0);
			PlayerPrefs.SetInt("MAD22", 1);
			StartupTests.RunStartUp();
			Engine.Step();

			Assert.False(MoMDBManager.DB.GetProductByCode("MAD20").Owned);
			Assert.True(MoMDBManager.DB.GetProductByCode("MAD22").Owned);
			Assert.True(MoMDBManager.DB.GetScenario(2).IsAvailable());
			// The figure pack opens scenario 2 without lending it the expansion's investigator.
			Assert.DoesNotContain(MoMDBManager.DB.GetAvailableInvestigators(), i => i.Name.Key == "INV_TOBIAS_CRANE");
		}

		// Copy counts: the same monster in two owned products adds up; Use never goes below zero;
		// the trait query sees only monsters with copies left.
		[Fact]
		public void MonsterCopiesAddUpAcrossProductsAndAreDrawnDown()
		{
			Boot();
			// Owning MAD22 adds its copies to the base game's, so the ghoul count is their sum.
			UserCollectionManager.SetProductQuantity(MoMDBManager.DB.GetProductByCode("MAD22"), 1);
			AvailableComponentsManager counts = MoMDBManager.CollectionManager;
			counts.Reset();
			MonsterModel ghoul = counts.GetMonster("ghoul", false);
			Assert.Equal(4, counts.GetAvailableCount(ghoul));
			ItemModel knife = counts.GetAvailableItems().Single(i => i.name == "Knife");
			counts.Use(knife);
			counts.Use(knife);
			// Two uses bring the knife to zero, and GetAvailableItems no longer lists it.
			Assert.Equal(0, counts.GetAvailableCount(knife));
			Assert.DoesNotContain(knife, counts.GetAvailableItems());
			// The list is copied first, since each UseAll can take a monster out of what
			// GetAvailableMonsters returns.
			foreach (MonsterModel m in counts.GetAvailableMonsters().ToList()) counts.UseAll(m);
			// With no trait filter, Contains is true only while some monster still has a copy
			// left. Releasing one ghoul makes it true again.
			Assert.False(counts.Contains(MonsterTraits.None, MonsterTraits.None));
			counts.Release(ghoul);
			Assert.True(counts.Contains(MonsterTraits.None, MonsterTraits.None));
		}

		// ---- Other apps and credits ----

		// The other-apps page hides the three retired titles, loads the shown ones' art; an entry
		// opens the product popup with its large art and More Info opens that title's store page.
		// The credits show the first list, the arrows cycle (wrapping), and the list scrolls by
		// itself and loops back to its start.
		[Fact]
		public void OtherAppsOpenStorePageAndCreditsCycleAndScroll()
		{
			Boot();
			GameObject root = Node(null, "UI Root");
			GameObject popupGo = Node(root, "StorePopup", false);
			StoreProductPopup popup = popupGo.AddComponent<StoreProductPopup>();
			popup.TweenStoreAlpha = popupGo.AddComponent<TweenAlpha>();
			popup.TweenStoreScale = popupGo.AddComponent<TweenScale>();
			popup.MarketingImage = W<UITexture>(popupGo, "Marketing");
			Button(popupGo, "MoreInfo", popup, "OnMoreInfoClicked");
			Button(popupGo, "Close", popup, "Hide");
			GameObject appsGo = Node(root, "OtherApps", false);
			MenuOtherApps apps = appsGo.AddComponent<MenuOtherApps>();
			// The children keep this order, so at 713 the middle entry, XCOMTBG, is the hidden
			// one.
			foreach (StoreItem.ItemID id in new[] { StoreItem.ItemID.ElderSignOmens, StoreItem.ItemID.XCOMTBG, StoreItem.ItemID.EldritchHorror })
			{
				StoreItem item = W<StoreItem>(appsGo, id.ToString());
				item.gameObject.AddComponent<UITexture>();
				item.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(item, "Clicked"));
				item.MyID = id;
				item.MyStoreMenu = popup;
				// The textures' names come from these file names, as the asserts on "_small" and
				// "_large" show.
				item.SmallImage = new RuntimeTexture { Path = "Assets/Resources/Textures/Store/" + id + "_small.png" };
				item.LargeImage = new RuntimeTexture { Path = "Assets/Resources/Textures/Store/" + id + "_large.png" };
			}

			apps.Show();
			Engine.Run(3);
			StoreItem[] items = appsGo.GetComponentsInChildren<StoreItem>(true);
			Assert.Equal(new[] { true, false, true }, items.Select(i => i.gameObject.activeSelf));
			Assert.Equal("ElderSignOmens_small", items[0].GetComponent<UITexture>().mainTexture.name);
			UICamera.Click(items[2].gameObject);
			Engine.Run(3);
			Assert.True(popupGo.activeSelf);
			Assert.Equal("EldritchHorror_large", popup.MarketingImage.mainTexture.name);
			UICamera.Click(popupGo.transform.Find("MoreInfo").gameObject);
			Assert.Equal("https://www.boardgames.example/en/products/eldritch-horror/", Application.OpenedURLs.Last());
			UICamera.Click(popupGo.transform.Find("Close").gameObject);
			Assert.True(Engine.RunUntil(() => !popupGo.activeSelf, 60));
			// Hiding the popup clears its large image.
			Assert.Null(popup.MarketingImage.mainTexture);
			apps.Hide();
			Assert.False(appsGo.activeSelf);

			GameObject creditsGo = Node(root, "Credits", false);
			Credits credits = creditsGo.AddComponent<Credits>();
			credits.TweenVisible = creditsGo.AddComponent<TweenAlpha>();
			credits.CreditName = W<UILabel>(creditsGo, "Name");
			GameObject view = Node(creditsGo, "ScrollView");
			credits.PanelClip = view.AddComponent<UIPanel>();
			credits.ScrollView = view.AddComponent<UIScrollView>();
			credits.ScrollSpeed = 30f;
			credits.ScrollBegin = 10f;
			// Each list scrolls from ScrollBegin 10 to its ScrollEnd of -5 at ScrollSpeed 30.
			credits.CreditLists = new[] { "PRODUCT_MAD20", "PRODUCT_MAD21", "PRODUCT_MAD22" }.Select((key, i) =>
			{
				MoM_CreditList list = W<MoM_CreditList>(view, "List" + i);
				list.CreditNameKey = key;
				list.ScrollEnd = -5f;
				return list;
			}).ToArray();

			credits.Show();
			Assert.True(credits.CreditLists[0].gameObject.activeSelf);
			// Left from the first list wraps to the third (PRODUCT_MAD22, shown as "Figure Pack"),
			// and Right at 750 wraps back to the first.
			credits.ButtonLeft();
			Assert.Equal("Figure Pack", credits.CreditName.text);
			Assert.False(credits.CreditLists[0].gameObject.activeSelf);
			Assert.True(credits.CreditLists[2].gameObject.activeSelf);
			credits.ButtonRight();
			Assert.True(credits.CreditLists[0].gameObject.activeSelf);
			Engine.Run(3);
			// The view moves up while the clip offset moves by the same amount the other way (3
			// and -3), so the clipped window stays in place while the content scrolls.
			Assert.Equal(3f, view.transform.localPosition.y, 3);
			Assert.Equal(-3f, credits.PanelClip.clipOffset.y, 3);
			Engine.Run(3);
			// Three frames later the list has looped back to its start, and both values return to
			// 0.
			Assert.Equal(0f, view.transform.localPosition.y, 3);
			Assert.Equal(0f, credits.PanelClip.clipOffset.y, 3);
			credits.Hide();
			Assert.True(Engine.RunUntil(() => !creditsGo.activeSelf, 60));
		}

		// ---- New Game and the language change ----

		// New Game over a saved game asks first; Cancel stays on the title; Confirm asks the
		// transition for the setup view, which replaces the title.
		[Fact]
		public void NewGameOverASaveAsksThenGoesToSetup()
		{
			// The callback sets both prefs to 0 before start-up reads them.
			SetupWorld w = SetupWorld.Boot(() =>
			{
				PlayerPrefs.SetInt("PREF_KEY_ISFIRSTSTARTUP", 0);
				PlayerPrefs.SetInt("PREF_TORSANIX_INTRO_REMINDER", 0);
			});
			GameData.Initialize(new GameDataModel { GameScenario = MoMDBManager.DB.GetScenario(1), GameVariant = MoMDBManager.DB.GetScenario(1).Variants[0], Investigators = MoMDBManager.DB.Investigators.Take(2).ToList() });
			GameData.SaveGameData();
			// A save file on disk is what makes New Game ask first. The game data above goes with
			// it.
			System.IO.File.WriteAllText(GameSerializer.GetSaveFilePath(), "save");
			TitleScreenTests.TitleScreen t = TitleScreenTests.BuildTitleScreen();
			// Set by reflection so Confirm drives this world's transition, whose SetupView the
			// test watches.
			SetupWorld.Set(t.Menu, "Transitioner", w.Transition);
			GameObject cancel = Button(t.Dialog.gameObject, "Cancel", t.Dialog, "OnButtonCancel").gameObject;
			// Clicks wait until the title's camera idle animation runs.
			Assert.True(Engine.RunUntil(() => t.Menu.CameraIdleAnimation.enabled, 300));

			UICamera.Click(t.NewGame.gameObject);
			Assert.True(t.Dialog.IsShowing);
			UICamera.Click(cancel);
			// Gives a transition time to start, so the assert can show that Cancel started none.
			Engine.Run(10);
			Assert.False(w.Transition.SetupView.activeSelf);
			UICamera.Click(t.NewGame.gameObject);
			UICamera.Click(t.DialogConfirm.gameObject);
			Assert.True(Engine.RunUntil(() => w.Transition.SetupView.activeSelf && !w.Transition.TitleScreenView.activeSelf, 100));
		}

		// A confirmed language change from the options reaches the hidden main menu, which loads the
		// logo of the new language (nothing told the menu before, so the logo stayed English).
		[Fact]
		public void LanguageChangeReloadsTheLogo()
		{
			StartupTests.ResetWorld();
			PlayerPrefs.SetInt("PREF_KEY_ISFIRSTSTARTUP", 0);
			PlayerPrefs.SetInt("PREF_TORSANIX_INTRO_REMINDER", 0);
			StartupTests.RunStartUp();
			TitleScreenTests.TitleScreen t = TitleScreenTests.BuildTitleScreen();
			GameObject o = t.Options.gameObject;
			// The options' language and font popups and labels are wired in by reflection, as the
			// scene would hold them.
			FENVIBEX_UIPopupList language = W<FENVIBEX_UIPopupList>(o, "PopupLanguage");
			language.onChange.Add(new EventDelegate(t.Options, "OnPopupLanguageChanged"));
			SetupWorld.Set(t.Options, "PopupLanguage", language);
			SetupWorld.Set(t.Options, "LabelSelectedLanguage", W<UILabel>(o, "LabelLanguage"));
			SetupWorld.Set(t.Options, "PopupFont", W<FENVIBEX_UIPopupList>(o, "PopupFont"));
			SetupWorld.Set(t.Options, "LabelSelectedFont", W<UILabel>(o, "LabelFont"));
			Assert.True(Engine.RunUntil(() => t.Menu.CameraIdleAnimation.enabled, 300));
			Assert.Equal("Logo_MAD20_EN", t.Logo.mainTexture.name);

			t.Menu.ShowOptions();
			Engine.Step();
			// Choose picks the French entry and reports whether that entry was found.
			Assert.True(language.Choose("Fran\u00e7ais"));
			t.Options.OnLanguageChangeConfirmed();
			// The confirmed change reaches the hidden main menu, which swaps the EN logo for the
			// FR one within 60 frames.
			Assert.True(Engine.RunUntil(() => t.Logo.mainTexture.name == "Logo_MAD20_FR", 60));
		}
	}
}
