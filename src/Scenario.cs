/*
 * Scenario asset holding its variants, item and monster rules, mythos event types, language
 * support, presentation data and store SKU. Whether a scenario is playable depends on
 * UserCollectionManager: a single variant whose required products are all owned is enough.
 * GenerateStartingItems builds the starting item list. It draws from the items that
 * AvailableComponentsManager currently reports, minus blacklisted and reserved ones. Fixed items
 * go in first, then one random pick for each rule. The result is also cached in
 * GeneratedStartingItems.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Scenario : ModelBase
{
  [SerializeField]
  private FENVIBEX.Common.IAPSKU _skus;
  [SerializeField]
  private ScenarioVariant[] _variants;
  [SerializeField]
  private ItemModel[] _blacklistedItems;
  [SerializeField]
  private ItemModel[] _reservedItems;
  [SerializeField]
  private MonsterModel[] _reservedMonsters;
  [SerializeField]
  private ItemModel[] _initialItemsToSpawn;
  [SerializeField]
  private ItemModel[] _initialItemsAlreadyInScene;
  [SerializeField]
  private MythosEventTypeModel[] _mythosEventTypes;
  [SerializeField]
  private MythosEventModel[] _blacklistedMythosEvents;
  [SerializeField]
  private InitialItemRandom[] _initialItemsRandom;
  [SerializeField]
  private LocalizationPacket _iconKey;
  [SerializeField]
  private string _abbreviation;
  public LocalizationPacket Name;
  public LocalizationPacket Description;
  public int DifficultyLevel;
  public int MinDuration;
  public int MaxDuration;
  public RuntimeTexture Image;
  public Cutscene PrologueCutscene;
  [SerializeField]
  private Scenario.LanguageSupport _languageSupport;
  [SerializeField]
  private Scenario.LanguageSupport _languageAudioSupport;
  public int StartingClueTokens;
  /// <summary>
  /// Not serialized; filled by GenerateStartingItems and replaced on each call.
  /// </summary>
  [NonSerialized]
  public List<ItemModel> GeneratedStartingItems;

  /// <summary>
  /// Counts as an in-app purchase whenever the Steam SKU is non-empty.
  /// </summary>
  public bool IsIAP => !string.IsNullOrEmpty(this.GetSKU());

  public ScenarioVariant[] Variants => this._variants;

  public Scenario.LanguageSupport TextLanguagesSupported
  {
    get => this._languageSupport;
    set => this._languageSupport = value;
  }

  public Scenario.LanguageSupport AudioLanguagesSupported
  {
    get => this._languageAudioSupport;
    set => this._languageAudioSupport = value;
  }

  public ItemModel[] BlacklistedItems => this._blacklistedItems;

  public ItemModel[] ReservedItems => this._reservedItems;

  public MonsterModel[] ReservedMonsters => this._reservedMonsters;

  public ItemModel[] InitialItemsToSpawn => this._initialItemsToSpawn;

  public ItemModel[] InitialItemsAlreadyInScene => this._initialItemsAlreadyInScene;

  public MythosEventTypeModel[] MythosEventTypes => this._mythosEventTypes;

  public MythosEventModel[] BlacklistedMythosEvents => this._blacklistedMythosEvents;

  public InitialItemRandom[] InitialItemsRandom => this._initialItemsRandom;

  public LocalizationPacket IconKey => this._iconKey;

  public string Abbreviation => this._abbreviation;

  public bool IsAvailable()
  {
    // Equivalent product codes count toward ownership. A variant with no required product list
    // passes, because IsAllOwned treats a null list as fully owned. An empty variant array gives
    // false.
    return ((IEnumerable<ScenarioVariant>) this._variants).Any<ScenarioVariant>((Func<ScenarioVariant, bool>) (variant => UserCollectionManager.IsAllOwned((IEnumerable<ProductModel>) variant.RequiredAdditionalProducts, true)));
  }

  public bool IsLanguageAudioSupported(string languageCode)
  {
    // Codes are lowercased first, so EN and en behave the same.
    return this.IsLanguageSupported(this._languageAudioSupport, languageCode.ToLower());
  }

  public bool IsLanguageTextSupported(string languageCode)
  {
    return this.IsLanguageSupported(this._languageSupport, languageCode.ToLower());
  }

  private bool IsLanguageSupported(Scenario.LanguageSupport languageSupport, string languageCode)
  {
    if (languageCode != null)
    {
      switch (languageCode)
      {
        // English is supported for every scenario. Codes not listed below, including regional
        // forms such as en-us, give false.
        case "en":
          return true;
        case "es":
          return languageSupport.Spanish;
        case "fr":
          return languageSupport.French;
        case "de":
          return languageSupport.German;
        case "it":
          return languageSupport.Italian;
        case "pt":
          return languageSupport.Portuguese;
        case "pl":
          return languageSupport.Polish;
        case "ja":
          return languageSupport.Japanese;
        case "zh":
          return languageSupport.Chinese;
        case "cz":
          return languageSupport.Czech;
        case "ru":
          return languageSupport.Russian;
        case "ko":
          return languageSupport.Korean;
        case "th":
          return languageSupport.Thai;
        case "uk":
          return languageSupport.Ukrainian;
      }
    }
    return false;
  }

  public string GetSKU() => this._skus.Steam;

  public ScenarioVariant GetVariantByName(string sceneName)
  {
    // Variant names are the variant asset names, matched without regard to case. The result is
    // null when nothing matches.
    return ((IEnumerable<ScenarioVariant>) this._variants).FirstOrDefault<ScenarioVariant>((Func<ScenarioVariant, bool>) (variant => string.Compare(variant.SceneName, sceneName, true) == 0));
  }

  public List<ItemModel> GenerateStartingItems(List<InvestigatorModel> investigators)
  {
    // Empties the previously cached list before a new one is assigned below, so any caller still
    // holding the old list sees it cleared.
    if (this.GeneratedStartingItems != null)
      this.GeneratedStartingItems.Clear();
    List<ItemModel> fixedItems = new List<ItemModel>(16);
    List<InitialItemRandom> randomItemRules = new List<InitialItemRandom>(16);
    if (this._initialItemsToSpawn != null)
      fixedItems.AddRange(this._initialItemsToSpawn);
    if (this._initialItemsAlreadyInScene != null)
      fixedItems.AddRange(this._initialItemsAlreadyInScene);
    if (this.InitialItemsRandom != null)
      randomItemRules.AddRange(this.InitialItemsRandom);
    if (investigators != null)
    {
      for (int index = 0; index < investigators.Count; ++index)
      {
        if (investigators[index] != null)
        {
          if (investigators[index].SpecificStartingItems != null)
            fixedItems.AddRange(investigators[index].SpecificStartingItems);
          if (investigators[index].RandomStartingItems != null)
            randomItemRules.AddRange(investigators[index].RandomStartingItems);
        }
      }
    }
    // The pool is a snapshot of items with a free copy at this moment. Items later used in
    // AvailableComponentsManager stay in it for the rest of this call.
    List<ItemModel> itemPool = new List<ItemModel>(MoMDBManager.CollectionManager.GetAvailableItems().Where<ItemModel>((Func<ItemModel, bool>) (item => !((IEnumerable<ItemModel>) this._blacklistedItems).Contains<ItemModel>(item) && !((IEnumerable<ItemModel>) this._reservedItems).Contains<ItemModel>(item))));
    List<ItemModel> startingItems = new List<ItemModel>(16);
    foreach (ItemModel itemModel in fixedItems)
    {
      if (itemModel != null)
      {
        // Fixed items are taken out of the pool so random rules cannot pick them again. A fixed
        // item that is not in the pool is still added to the starting list.
        itemPool.Remove(itemModel);
        startingItems.Add(itemModel);
      }
    }
    ItemModel randomItem = null;
    // Scenario rules are processed before investigator rules, so they choose from the larger pool.
    // Each rule adds at most one item, and a rule that finds no match adds nothing.
    foreach (InitialItemRandom initialItemRandom in randomItemRules)
    {
      if (initialItemRandom != null)
      {
        randomItem = MoM_ItemManager.GetRandomItem((IEnumerable<ItemModel>) itemPool, initialItemRandom.Filter, initialItemRandom.IncludeTraits, initialItemRandom.ExcludeTraits);
        if (randomItem != null)
        {
          // Removing the pick keeps later rules from drawing the same item.
          itemPool.Remove(randomItem);
          startingItems.Add(randomItem);
        }
      }
    }
    // The cache is a separate copy, so changes to the returned list do not affect
    // GeneratedStartingItems.
    this.GeneratedStartingItems = new List<ItemModel>(startingItems);
    return startingItems;
  }

  [Serializable]
  public struct LanguageSupport
  {
    public bool Spanish;
    public bool French;
    public bool German;
    public bool Italian;
    public bool Portuguese;
    public bool Polish;
    public bool Japanese;
    public bool Chinese;
    public bool Czech;
    public bool Russian;
    public bool Korean;
    public bool Thai;
    public bool Ukrainian;
  }
}
