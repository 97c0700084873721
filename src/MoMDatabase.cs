/*
 * Stores the authored model arrays as one ScriptableObject and answers lookups over them with
 * LINQ. Scenario and room lookups return null when their array is missing, and name lookups
 * compare localization keys without regard to case. The random puzzle pickers narrow first by size
 * where a size applies, then by an inclusive difficulty range, and fall back to a broader set when
 * the range matches nothing. UnloadRuntimeAssets walks items, monsters and mythos events and
 * releases whatever they have loaded.
 */
using FENVIBEX.MoM;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MoMDatabase : ScriptableObject
{
  public const string DB_PATH = "Assets/Resources/Database/";
  public const string DB_FILE = "Assets/Resources/Database/Database.Asset";
  public const string TEMPLATES_PATH = "Assets/Resources/Database/Templates/";
  [SerializeField]
  private ProductModel[] _products;
  [SerializeField]
  private InvestigatorModel[] _investigators;
  [SerializeField]
  private MonsterModel[] _monsters;
  [SerializeField]
  private ItemModel[] _items;
  [SerializeField]
  private MythosEventModel[] _mythosEvents;
  [SerializeField]
  private RoomModel[] _rooms;
  [SerializeField]
  private Scenario[] _scenarios;
  [SerializeField]
  private SlidePuzzleModel[] _puzzlesSlide;
  [SerializeField]
  private LockPuzzleModel[] _puzzlesLock;
  [SerializeField]
  private TowerPuzzleModel[] _puzzlesTower;
  [SerializeField]
  private PipePuzzleModel[] _puzzlesPipe;
  [SerializeField]
  private ProductModel _debugProduct;

  public InvestigatorModel[] Investigators => this._investigators;

  public MonsterModel[] Monsters => this._monsters;

  public ItemModel[] Items => this._items;

  public MythosEventModel[] MythosEvents => this._mythosEvents;

  /// <summary>
  /// Returns the first scenario whose Id equals id, skipping null entries. Returns null if the
  /// array is missing or nothing matches.
  /// </summary>
  public Scenario GetScenario(int id) => this._scenarios == null ? (Scenario) null : ((IEnumerable<Scenario>) this._scenarios).FirstOrDefault<Scenario>((Func<Scenario, bool>) (s => s != null && s.Id == id));

  /// <summary>
  /// Matches the localization key rather than the translated text, ignoring case. Scenarios with no
  /// Name are skipped.
  /// </summary>
  public Scenario GetScenarioByName(string scenarioNameKey) => this._scenarios == null ? (Scenario) null : ((IEnumerable<Scenario>) this._scenarios).FirstOrDefault<Scenario>((Func<Scenario, bool>) (s => s != null && s.Name != null && string.Compare(s.Name.Key, scenarioNameKey, true) == 0));

  /// <summary>
  /// Returns the first scenario that owns any variant whose SceneName matches exactly, case
  /// included. The Variants array of every non-null scenario is enumerated directly, so it must be
  /// set.
  /// </summary>
  public Scenario GetScenarioBySceneName(string sceneName) => this._scenarios == null ? (Scenario) null : ((IEnumerable<Scenario>) this._scenarios).FirstOrDefault<Scenario>((Func<Scenario, bool>) (s =>
  {
    if (s == null)
      return false;
    return s != null && ((IEnumerable<ScenarioVariant>) s.Variants).Any<ScenarioVariant>((Func<ScenarioVariant, bool>) (sv => sv != null && sv.SceneName == sceneName));
  }));

  /// <summary>
  /// Asks each non-null scenario, in array order, for its own variant by this scene name and
  /// returns the first hit, or null. It indexes _scenarios directly, so the array must be set.
  /// </summary>
  public ScenarioVariant GetVariantByName(string sceneName)
  {
    ScenarioVariant variantByName = (ScenarioVariant) null;
    for (int index = 0; index < this._scenarios.Length; ++index)
    {
      if (this._scenarios[index] != null)
      {
        variantByName = this._scenarios[index].GetVariantByName(sceneName);
        if (variantByName != null)
          return variantByName;
      }
    }
    return (ScenarioVariant) null;
  }

  /// <summary>
  /// Collects the non-empty SKUs of scenarios flagged IsIAP, in array order. Duplicates are kept,
  /// and entries are read without a null check, so the array must hold no nulls.
  /// </summary>
  public IEnumerable<string> GetIAPSKUs()
  {
    List<string> skus = new List<string>();
    IEnumerable<Scenario> iapScenarios = ((IEnumerable<Scenario>) this._scenarios).Where<Scenario>((Func<Scenario, bool>) (s => s.IsIAP));
    if (iapScenarios != null)
    {
      foreach (Scenario scenario in iapScenarios)
      {
        string sku = scenario.GetSKU();
        if (!string.IsNullOrEmpty(sku))
          skus.Add(sku);
      }
    }
    return (IEnumerable<string>) skus;
  }

  /// <summary>
  /// Uses an exact, case-sensitive match on ProductCode and returns null when no product matches.
  /// </summary>
  public ProductModel GetProductByCode(string code) => ((IEnumerable<ProductModel>) this.GetProducts()).FirstOrDefault<ProductModel>((Func<ProductModel, bool>) (p => p.ProductCode == code));

  public IEnumerable<ProductModel> GetProducts() => (IEnumerable<ProductModel>) this._products;

  /// <summary>
  /// The filter is lazy, so it runs again on each enumeration against the current array.
  /// </summary>
  public IEnumerable<ProductModel> GetProductsByLine(ProductLine line) => this.GetProducts().Where<ProductModel>((Func<ProductModel, bool>) (p => p.Line == line));

  /// <summary>
  /// With ownedOnly false, the raw array is returned as it is. Otherwise only scenarios whose
  /// IsAvailable is true are yielded, lazily.
  /// </summary>
  public IEnumerable<Scenario> GetAvailableScenarios(bool ownedOnly) => !ownedOnly ? (IEnumerable<Scenario>) this._scenarios : ((IEnumerable<Scenario>) this._scenarios).Where<Scenario>((Func<Scenario, bool>) (s => s.IsAvailable()));

  /// <summary>
  /// Unions the investigators of every product the user holds a positive count of. The HashSet
  /// drops investigators that several products share, so if products A and B both list the same
  /// investigator it appears once. The result is then sorted by localized name.
  /// </summary>
  public IEnumerable<InvestigatorModel> GetAvailableInvestigators()
  {
    HashSet<InvestigatorModel> investigators = new HashSet<InvestigatorModel>();
    Dictionary<ProductModel, int> productCollection = UserCollectionManager.GetProductCollection();
    foreach (ProductModel product in productCollection.Keys)
    {
      if (productCollection[product] > 0)
        investigators.UnionWith((IEnumerable<InvestigatorModel>) product.Investigators);
    }
    return investigators.OrderBy<InvestigatorModel, string>((Func<InvestigatorModel, string>) (i => Localization.Get(i.Name.Key, true)));
  }

  /// <summary>
  /// Picks a random slide puzzle of the given size, preferring those with Difficulty in the
  /// inclusive range. For example, if the size matches have difficulties 1, 2 and 5 and the range
  /// is 3 to 4, none fits, so any of the three may be returned. Returns null only when the array is
  /// missing or no puzzle has that size.
  /// </summary>
  public SlidePuzzleModel GetRandomSlidePuzzle(PicturePuzzleManager.PicturePuzzleType size, int minDifficulty, int maxDifficulty)
  {
    if (this._puzzlesSlide == null)
      return (SlidePuzzleModel) null;
    IEnumerable<SlidePuzzleModel> sizeMatches = ((IEnumerable<SlidePuzzleModel>) this._puzzlesSlide).Where<SlidePuzzleModel>((Func<SlidePuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Size == size));
    if (sizeMatches == null)
      return (SlidePuzzleModel) null;
    if (sizeMatches.Count<SlidePuzzleModel>() == 0)
      return (SlidePuzzleModel) null;
    IEnumerable<SlidePuzzleModel> difficultyMatches = sizeMatches.Where<SlidePuzzleModel>((Func<SlidePuzzleModel, bool>) (puzzle => puzzle.Difficulty >= minDifficulty && puzzle.Difficulty <= maxDifficulty));
    return difficultyMatches == null || difficultyMatches.Count<SlidePuzzleModel>() == 0 ? sizeMatches.GetRandomElement<SlidePuzzleModel>() : difficultyMatches.GetRandomElement<SlidePuzzleModel>();
  }

  /// <summary>
  /// Counts puzzles of one size at exactly this difficulty. It returns -1 for a missing array,
  /// which keeps that case apart from zero matches.
  /// </summary>
  public int GetSlidePuzzleCountofSize(PicturePuzzleManager.PicturePuzzleType size, int difficulty) => this._puzzlesSlide == null ? -1 : ((IEnumerable<SlidePuzzleModel>) this._puzzlesSlide).Where<SlidePuzzleModel>((Func<SlidePuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Size == size && puzzle.Difficulty == difficulty)).Count<SlidePuzzleModel>();

  /// <summary>
  /// Picks a random lock puzzle in the inclusive difficulty range. When none is in range, the pick
  /// falls back to the whole lock array without filtering.
  /// </summary>
  public LockPuzzleModel GetRandomLockPuzzle(int minDifficulty, int maxDifficulty)
  {
    if (this._puzzlesLock == null)
      return (LockPuzzleModel) null;
    IEnumerable<LockPuzzleModel> source = ((IEnumerable<LockPuzzleModel>) this._puzzlesLock).Where<LockPuzzleModel>((Func<LockPuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Difficulty >= minDifficulty && puzzle.Difficulty <= maxDifficulty));
    return source == null || source.Count<LockPuzzleModel>() == 0 ? ((IEnumerable<LockPuzzleModel>) this._puzzlesLock).GetRandomElement<LockPuzzleModel>() : source.GetRandomElement<LockPuzzleModel>();
  }

  /// <summary>
  /// Returns -1 when the array is missing, otherwise the number of non-null lock puzzles at exactly
  /// this difficulty.
  /// </summary>
  public int GetLockPuzzleCountofDifficulty(int difficulty) => this._puzzlesLock == null ? -1 : ((IEnumerable<LockPuzzleModel>) this._puzzlesLock).Where<LockPuzzleModel>((Func<LockPuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Difficulty == difficulty)).Count<LockPuzzleModel>();

  /// <summary>
  /// Uses the same size-then-difficulty narrowing and fallback as the slide picker, keyed on the
  /// tower size type.
  /// </summary>
  public TowerPuzzleModel GetRandomTowerPuzzle(TowerPuzzleManager.TowerPuzzleType size, int minDifficulty, int maxDifficulty)
  {
    if (this._puzzlesTower == null)
      return (TowerPuzzleModel) null;
    IEnumerable<TowerPuzzleModel> sizeMatches = ((IEnumerable<TowerPuzzleModel>) this._puzzlesTower).Where<TowerPuzzleModel>((Func<TowerPuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Size == size));
    if (sizeMatches == null)
      return (TowerPuzzleModel) null;
    if (sizeMatches.Count<TowerPuzzleModel>() == 0)
      return (TowerPuzzleModel) null;
    IEnumerable<TowerPuzzleModel> difficultyMatches = sizeMatches.Where<TowerPuzzleModel>((Func<TowerPuzzleModel, bool>) (puzzle => puzzle.Difficulty >= minDifficulty && puzzle.Difficulty <= maxDifficulty));
    return difficultyMatches == null || difficultyMatches.Count<TowerPuzzleModel>() == 0 ? sizeMatches.GetRandomElement<TowerPuzzleModel>() : difficultyMatches.GetRandomElement<TowerPuzzleModel>();
  }

  /// <summary>
  /// Counts towers of every size at this difficulty, since size is not considered here.
  /// </summary>
  public int GetTowerPuzzleCountofDifficulty(int difficulty) => this._puzzlesTower == null ? -1 : ((IEnumerable<TowerPuzzleModel>) this._puzzlesTower).Where<TowerPuzzleModel>((Func<TowerPuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Difficulty == difficulty)).Count<TowerPuzzleModel>();

  /// <summary>
  /// Uses the same range-then-whole-array fallback as the lock picker.
  /// </summary>
  public PipePuzzleModel GetRandomPipePuzzle(int minDifficulty, int maxDifficulty)
  {
    if (this._puzzlesPipe == null)
      return (PipePuzzleModel) null;
    IEnumerable<PipePuzzleModel> source = ((IEnumerable<PipePuzzleModel>) this._puzzlesPipe).Where<PipePuzzleModel>((Func<PipePuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Difficulty >= minDifficulty && puzzle.Difficulty <= maxDifficulty));
    return source == null || source.Count<PipePuzzleModel>() == 0 ? ((IEnumerable<PipePuzzleModel>) this._puzzlesPipe).GetRandomElement<PipePuzzleModel>() : source.GetRandomElement<PipePuzzleModel>();
  }

  /// <summary>
  /// Returns -1 for a missing array, otherwise the count of pipe puzzles at exactly this
  /// difficulty.
  /// </summary>
  public int GetPipePuzzleCountofDifficulty(int difficulty) => this._puzzlesPipe == null ? -1 : ((IEnumerable<PipePuzzleModel>) this._puzzlesPipe).Where<PipePuzzleModel>((Func<PipePuzzleModel, bool>) (puzzle => puzzle != null && puzzle.Difficulty == difficulty)).Count<PipePuzzleModel>();

  /// <summary>
  /// Keeps events whose Type appears in types, using default equality. The query is lazy, so
  /// changes made to the types array before enumeration are seen.
  /// </summary>
  public IEnumerable<MythosEventModel> GetMythosEventsForTypes(
    MythosEventTypeModel[] types)
  {
    return ((IEnumerable<MythosEventModel>) this._mythosEvents).Where<MythosEventModel>((Func<MythosEventModel, bool>) (e => ((IEnumerable<MythosEventTypeModel>) types).Contains<MythosEventTypeModel>(e.Type)));
  }

  public IEnumerable<MythosEventModel> GetMythosEventsForType(
    MythosEventTypeModel type)
  {
    // Returns a lazy filter that yields the events whose Type equals type.
    return ((IEnumerable<MythosEventModel>) this._mythosEvents).Where<MythosEventModel>((Func<MythosEventModel, bool>) (e => type == e.Type));
  }

  /// <summary>
  /// Matches the Name key ignoring case and skips rooms without a Name. Entries themselves are not
  /// null-checked.
  /// </summary>
  public RoomModel GetRoomByName(string roomName) => this._rooms == null ? (RoomModel) null : ((IEnumerable<RoomModel>) this._rooms).FirstOrDefault<RoomModel>((Func<RoomModel, bool>) (room => room.Name != null && string.Compare(room.Name.Key, roomName, true) == 0));

  /// <summary>
  /// Returns the first room with this Id, so when Ids repeat the earliest entry wins.
  /// </summary>
  public RoomModel GetRoomById(int roomId) => this._rooms == null ? (RoomModel) null : ((IEnumerable<RoomModel>) this._rooms).FirstOrDefault<RoomModel>((Func<RoomModel, bool>) (room => room.Id == roomId));

  /// <summary>
  /// Releases runtime-loaded assets: items through their FeatureModel unload, monsters through
  /// their own UnloadAssets, and each mythos event's logic asset if it is loaded. Null arrays and
  /// null entries are skipped.
  /// </summary>
  public void UnloadRuntimeAssets()
  {
    if (this._items != null)
    {
      for (int index = 0; index < this._items.Length; ++index)
      {
        if (this._items[index] != null)
          this._items[index].UnloadAssets();
      }
    }
    if (this._monsters != null)
    {
      for (int index = 0; index < this._monsters.Length; ++index)
      {
        if (this._monsters[index] != null)
          this._monsters[index].UnloadAssets();
      }
    }
    // A missing mythos array ends the method early. This only works because it is the last step,
    // so any step added after it would be skipped too.
    if (this._mythosEvents == null)
      return;
    for (int index = 0; index < this._mythosEvents.Length; ++index)
    {
      if (this._mythosEvents[index] != null && this._mythosEvents[index].MythosEventLogic != null && this._mythosEvents[index].MythosEventLogic.IsLoaded)
        this._mythosEvents[index].MythosEventLogic.Unload();
    }
  }
}
