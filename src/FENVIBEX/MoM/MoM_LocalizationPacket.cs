/*
 * A serializable localization entry that resolves text containing {n} placeholders and fills up to
 * five of them from configurable inserts. CalculateArguments scans the localized text for {number}
 * tokens and counts the distinct ones. ResolveLocalization marks that many leading inserts as
 * used, resolves each one through ResolveInsert, and formats the text with the results.
 * ResolveInsert picks or reads a value for each filter type (investigator, item, monster, tile,
 * room, FSM variable, player count, key) and stores it as compressed int, string and extra data;
 * DecompressInsert turns that data back into display text. Some filter types have side effects:
 * resolving random items or monsters spawns them onto the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM
{
    [Serializable]
    public class MoM_LocalizationPacket : LocalizationPacket
    {
        /// <summary>
        /// A packet with no key, whose five inserts default to RandomInvestigator.
        /// </summary>
        public MoM_LocalizationPacket() : this(null, LocalizationFilterType.RandomInvestigator)
        {
        }

        public MoM_LocalizationPacket(string key, LocalizationFilterType defaultFilterType) : base(key)
        {
            // Runs before Inserts exist, since it reads only Key and the localization tables.
            CalculateArguments();

            // Five inserts, matching the five-argument limit in ResolveLocalization and IsValid.
            Inserts = new PacketInsert[5];
            for (int i = 0; i < 5; ++i)
            {
                Inserts[i] = new PacketInsert();
                Inserts[i].Filter = defaultFilterType;
            }
        }

        public int UniqueArgCount
        {
            get { return _argCount; }
        }
        
        public MatchCollection ArgMatches
        {
            get { return _matches; }
        }

        [Serializable]
        public class PacketInsert 
        {
            public const int kMaxLocalizationOptions = 10;
            
            /// <summary>
            /// Set on each resolve: true only for inserts whose index is below UniqueArgCount.
            /// </summary>
            public bool IsUsed = false;
            public LocalizationFilterType Filter;
            public MonsterModel Monster;
            public RoomModel Room;

            public ItemModel Item;
            public bool IsRandomItem = true;
            public ItemFilter ItemFilter;
            public ItemTraits IncludeItemTraits;
            public ItemTraits ExcludeItemTraits;
            
            public bool IsRandomRoom = true;
            
            public bool IsRandomMonster = true;
            public MonsterTraits IncludeMonsterTraits;
            public MonsterTraits ExcludeMonsterTraits;

            public MoM_SpawnPoint MonsterSpawnPoint;

            public InvestigatorGender Gender;

            /// <summary>
            /// Starts with four empty options. Options with an empty key are ignored when the
            /// packet is resolved.
            /// </summary>
            public WeightedKey[] LocalizationOptions = new WeightedKey[]
            {
                new WeightedKey(), new WeightedKey(), new WeightedKey(), new WeightedKey()
            };

            public LocalizationPacket SpecificLocalizationKey = new LocalizationPacket();
            
            public FsmInt VariableInt;
            public FsmBool VariableBool;
            public FsmString VariableString;

            public int Delta = 0;

            /// <summary>
            /// The resolved value, kept in a form DecompressInsert can rebuild text from. These
            /// fields are not serialized, so they hold only the latest resolve's results.
            /// </summary>
            [NonSerialized]
            public int CompressedIntData;
            [NonSerialized]
            public string CompressedStringData;
            [NonSerialized]
            public int CompressedExtraData;
        }

        /// <summary>
        /// Text from the last resolve that formatted placeholders. It is not updated when
        /// ResolveLocalization returns the raw key or unformatted text.
        /// </summary>
        public string LocalizedValue;
        public PacketInsert[] Inserts;
        
        public PacketInsert GetInsert(int index)
        {
            // An index outside 0 to Inserts.Length - 1 throws IndexOutOfRangeException.
            return Inserts[index];
        }

        public int CalculateArguments()
        {
            // A null, empty or unknown key gives zero arguments.
            if (string.IsNullOrEmpty(Key) || !Localization.Exists(Key))
            {
                _argCount = 0;
            }
            else
            {
                // Matches an optionally negative integer in braces and captures the number. For
                // example, "{0} meets {1}, then {0}" yields three matches.
                _matches = Regex.Matches(Localization.Get(Key), @"\{(-?\d+)\}");

                if (_matches == null || _matches.Count == 0)
                {
                    _argCount = 0;
                }
                else
                {
                    // Counts distinct token text, so the example above gives 2. A string with only
                    // "{1}" also counts 1 even though index 0 is absent, which IsValid then
                    // rejects.
                    _argCount = _matches.Cast<Match>().Select(m => m.Value).Distinct().Count();
                }
            }
            
            return _argCount;
        }

        public string ResolveLocalization()
        {
            GameObject _;
            // Discards the alternate message source.
            return ResolveLocalization(out _);
        }

        public string ResolveLocalization(out GameObject altMessageSource)
        {
            altMessageSource = null;
            // Recounted on every resolve, so a changed Key or localized text is picked up.
            CalculateArguments();

            if (UniqueArgCount == 0)
            {
                // Text without placeholders is returned unformatted, and LocalizedValue is left
                // unchanged.
                return Localization.Get(Key);
            }
            
            const int kMaxArgs = 5;
            if (UniqueArgCount > kMaxArgs)
            {
                // More than five distinct placeholders returns the raw key instead of text.
                return Key;
            }

            string returnValue = null;

            try
            {
                var localizationKey = Key;
                string[] replacement = new string[Inserts.Length];
                
                _investigatorPool = null;
                // Fresh copies are taken for each resolve so RandomTile and RandomRoom inserts can
                // remove what they pick. Several such inserts in one string then get different
                // tiles or rooms until a copy runs out.
                _tilePool = MoM_MapTileManager.GetCurrentTilesCopy();
                _roomPool = MoM_RoomManager.GetAllRoomsCopy(true);
                int filterCount = 0;
                int currentInsert = 0;

                for (; currentInsert < Inserts.Length; ++currentInsert)
                {
                    if (Inserts[currentInsert] != null)
                    {
                        // Inserts 0 to UniqueArgCount - 1 are marked used and the rest unused. For
                        // example, with 2 distinct placeholders, inserts 0 and 1 resolve, and
                        // slots 2 to 4 of replacement stay null.
                        Inserts[currentInsert].IsUsed = currentInsert < UniqueArgCount ? true : false;

                        if (Inserts[currentInsert].IsUsed && Inserts[currentInsert].Filter == LocalizationFilterType.RandomInvestigator)
                        {
                            ++filterCount;
                        }
                    }
                }

                // The investigator pool is built only when two or more used inserts draw random
                // investigators, so each draw is distinct while the pool lasts. A single such
                // insert draws from MoM_InvestigatorManager directly.
                if (filterCount > 1)
                {
                    _investigatorPool = new List<InvestigatorModel>(MoM_InvestigatorManager.Investigators);
                }

                for (int index = 0; index < Inserts.Length; ++index)
                {
                    if (Inserts[index].IsUsed)
                    {
                        // Each used insert overwrites altMessageSource, which ends up as whatever
                        // the last used insert set. That is null unless the last insert spawned a
                        // monster at a given spawn point.
                        replacement[index] = ResolveInsert(Inserts[index], out altMessageSource);

                        // A used RandomInvestigator insert that resolves to a female investigator
                        // switches the text to Key + "_ALT". Later inserts cannot switch it back.
                        if (Inserts[index].Filter == LocalizationFilterType.RandomInvestigator && Inserts[index].Gender == InvestigatorGender.Female)
                        {
                            localizationKey = Key + "_ALT";
                        }
                    }
                }

                // Placeholder n takes replacement[n]. A FormatException, raised for example by a
                // placeholder of 5 or above or a negative one, is logged and the key is returned.
                returnValue = string.Format(Localization.Get(localizationKey), replacement);
            }
            catch (FormatException exception)
            {
                DebugBehaviour.LogError(exception.Message);
                return Key;
            }

            LocalizedValue = returnValue;
            return returnValue;
        }

        public bool IsValid(out string errorMessage)
        {
            errorMessage = null;
            // The checks use the counts from the last CalculateArguments call, so that call must
            // follow any change of Key before validating.
            if (UniqueArgCount > 0)
            {
                const int kMaxLocalizeStringUniqueArgs = 5;
                if (UniqueArgCount > kMaxLocalizeStringUniqueArgs)
                {
                    errorMessage = "Cannot have more than 5 unique arguments!";
                    return false;
                }

                if (ArgMatches != null)
                {
                    int parseVar = 0;
                    foreach (Match match in ArgMatches)
                    {
                        // Each index must satisfy 0 <= n < 5 and n < UniqueArgCount. For example,
                        // "{0} {2}" counts 2, so index 2 fails.
                        if (match.Success && Int32.TryParse(match.Groups[1].Value, out parseVar))
                        {
                            if (parseVar < 0)
                            {
                                errorMessage = "Invalid Index detected. Index must be greater than 0";
                                return false;
                            }

                            if (parseVar >= kMaxLocalizeStringUniqueArgs)
                            {
                                errorMessage = "Invalid Index detected. Index must be less than 5";
                                return false;
                            }

                            if (parseVar >= UniqueArgCount)
                            {
                                errorMessage = "Invalid Index detected. Argument indexing starts at 0.";
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        public static string DecompressInsert(PacketInsert insert)
        {
            // Rebuilds text from the insert's stored data without choosing anything again.
            return DecompressInsert((int)insert.Filter, insert.CompressedIntData, insert.CompressedStringData, insert.CompressedExtraData);
        }
                
        public static string DecompressInsert(int insertType, int intData, string stringData, int extraData = 0)
        {
            string returnValue = string.Empty;
            LocalizationFilterType filterType = (LocalizationFilterType)insertType;

            InvestigatorModel investigator = null;

            switch (filterType)
            {
                case LocalizationFilterType.RandomInvestigator:
                    // The int is an index into the current investigator list. An out-of-range
                    // value, including -1 from IndexOf for a model not in that list, gives an
                    // empty string.
                    if (intData >= 0 && intData < MoM_InvestigatorManager.Investigators.Count)
                    {
                        investigator = MoM_InvestigatorManager.Investigators[intData];

                        if (investigator != null)
                        {
                            returnValue = Localization.Get(investigator.Name.Key);
                        }
                    }

                    break;
                
                case LocalizationFilterType.SpecificInvestigatorId:
                    // Here the int is passed to GetInvestigator as an id rather than used as a
                    // list index.
                    investigator = MoM_InvestigatorManager.GetInvestigator((int)intData);

                    if (investigator != null)
                    {
                        returnValue = Localization.Get(investigator.Name.Key);
                    }

                    break;
                
                case LocalizationFilterType.Variable_Int:
                case LocalizationFilterType.PlayerCount:
                    // Int-style values add the extra data as a delta: value 3 with Delta -1 shows
                    // "2".
                    returnValue = (intData + extraData).ToString();
                    break;

                case LocalizationFilterType.Variable_Bool:
                    // Only 1 reads as true.
                    returnValue = intData == 1 ? "true" : "false";
                    break;

                case LocalizationFilterType.MostRecentItem:
                case LocalizationFilterType.RandomItem:
                case LocalizationFilterType.MostRecentMonster:
                case LocalizationFilterType.RandomMonster:
                case LocalizationFilterType.RandomTile:
                case LocalizationFilterType.RandomRoom:
                case LocalizationFilterType.RandomLocalizationKey:
                case LocalizationFilterType.SpecificLocalizationKey:
                case LocalizationFilterType.Variable_String:
                    // Name-style inserts store a localization key and look it up here, including a
                    // null key coming from an unset string variable.
                    returnValue = Localization.Get(stringData);
                    break;
            }

            // Filter types not listed give an empty string.
            return returnValue;
        }

        private string ResolveInsert(PacketInsert insert, out GameObject altMessageSource)
        {
            altMessageSource = null;
            
            if (!insert.IsUsed)
            {
                return string.Empty;
            }

            ItemModel itemModel = null;
            string returnValue = string.Empty;

            switch (insert.Filter)
            {
                case LocalizationFilterType.RandomInvestigator:
                    // Each case starts from bracketed placeholder text, which is returned when no
                    // value is found.
                    returnValue = "(Random Investigator)";
                    InvestigatorModel model = null;

                    if (_investigatorPool != null && _investigatorPool.Count > 0)
                    {
                        // Draws without replacement from the shared pool when one exists;
                        // otherwise it asks the manager, passing true.
                        model = _investigatorPool.GetRandomElementAndRemove();
                    }
                    else
                    {
                        model = MoM_InvestigatorManager.GetRandomInvestigator(true);
                    }

                    if (model != null)
                    {
                        int foundInvestigatorId = MoM_InvestigatorManager.Investigators.IndexOf(model);
                        // Stores the list index for DecompressInsert and records the gender on the
                        // insert. ResolveLocalization reads that gender to choose the _ALT text.
                        insert.CompressedIntData = foundInvestigatorId;
                        insert.CompressedExtraData = (int)model.Gender;
                        insert.Gender = model.Gender;

                        returnValue = DecompressInsert(insert);
                    }
                    break;

                case LocalizationFilterType.MostRecentItem:
                    returnValue = "(Current Item)";
                    // Uses the current item when one is set. Otherwise a random item is picked and
                    // spawned, and that item then becomes CurrentItem.
                    MoM_NodeItem item = MoM_ItemManager.CurrentItem;
                    if (item != null)
                    {
                        insert.CompressedStringData = item.ItemName.Key;
                        returnValue = DecompressInsert(insert);
                    }
                    else
                    {
                        returnValue = "(Random Item)";
                        itemModel = MoM_ItemManager.GetRandomItem(insert.ItemFilter, insert.IncludeItemTraits, insert.ExcludeItemTraits);
                        if (itemModel != null)
                        {
                            // This seems kind of inconsistent but was deemed ok if the
                            // Localization specified a most recent item that ends up being null.
                            // Thus at this point spawning random item.
                            MoM_ItemManager.SpawnItem(itemModel);
                            insert.CompressedStringData = itemModel.Name.Key;
                            returnValue = DecompressInsert(insert);
                        }
                    }

                    break;

                case LocalizationFilterType.RandomItem:
                    returnValue = "(Random Item)";
                    itemModel =
                        MoM_ItemManager.GetRandomItem(insert.ItemFilter, insert.IncludeItemTraits,
                            insert.ExcludeItemTraits);

                    if (itemModel != null)
                    {
                        // Resolving spawns the chosen item at a random spawn point. Each resolve
                        // therefore adds an item to the board and removes its model from later
                        // random pools while the item is in play.
                        MoM_ItemManager.SpawnItem(itemModel);
                        insert.CompressedStringData = itemModel.Name.Key;
                        returnValue = DecompressInsert(insert);
                    }

                    break;

                case LocalizationFilterType.MostRecentMonster:
                    returnValue = "(Most Recent Monster)";
                    MoM_NodeMonster monster = MoM_MonsterManager.MostRecentMonster;
                    if (monster != null)
                    {
                        insert.CompressedStringData = monster.MonsterName.Key;
                        returnValue = DecompressInsert(insert);
                    }
                    break;

                case LocalizationFilterType.RandomMonster:
                    returnValue = "(Random Monster)";
                    MonsterModel model_monster =
                        MoM_MonsterManager.GetRandomMonster(insert.IncludeMonsterTraits, insert.ExcludeMonsterTraits);

                    if (model_monster != null)
                    {
                        // The chosen monster is spawned at the insert's spawn point. Only when a
                        // spawn point is set does the spawned monster become the message source.
                        MoM_NodeMonster spawnedMonster =
                            MoM_MonsterManager.SpawnMonsterOnSpawnPoint(insert.MonsterSpawnPoint, model_monster, null);
                        // if we specified a spawnPoint, we want to say the message is from the monster that was spawned.
                        if (insert.MonsterSpawnPoint != null)
                        {
                            altMessageSource = spawnedMonster.gameObject;
                        }

                        insert.CompressedStringData = model_monster.Name.Key;
                        returnValue = DecompressInsert(insert);
                    }

                    break;

                case LocalizationFilterType.RandomTile:
                    returnValue = "(Random Tile)";

                    MoM_MapTile mapTile = null;
                    if (_tilePool != null && _tilePool.Count > 0)
                    {
                        // Same pool pattern as investigators: draw and remove from this resolve's
                        // tile copy, falling back to the manager once it is empty.
                        mapTile = _tilePool.GetRandomElementAndRemove();
                    }
                    else
                    {
                        mapTile = MoM_MapTileManager.GetRandomCurrentTile();
                    }

                    if (mapTile != null && mapTile.Model != null)
                    {
                        insert.CompressedStringData = mapTile.Model.Name.Key;
                        returnValue = DecompressInsert(insert);
                    }

                    break;
                    
                case LocalizationFilterType.RandomRoom:
                    returnValue = "(Random Room)";

                    RoomModel roomModel = null;
                    if (_roomPool != null && _roomPool.Count > 0)
                    {
                        roomModel = _roomPool.GetRandomElementAndRemove();
                    }
                    else
                    {
                        // Fallback when this resolve's room copy is empty.
                        roomModel = MoM_RoomManager.GetRandomCurrentRoom(false);
                    }

                    if (roomModel != null)
                    {
                        insert.CompressedStringData = roomModel.Name.Key;
                        returnValue = DecompressInsert(insert);
                    }

                    break;

                case LocalizationFilterType.Variable_Int:
                    returnValue = "(Variable Int)";
                    if (insert.VariableInt != null)
                    {
                        // Snapshot of the FSM int at resolve time, with Delta added when
                        // decompressed.
                        insert.CompressedIntData = insert.VariableInt.Value;
                        insert.CompressedExtraData = insert.Delta;
                        returnValue = DecompressInsert(insert);
                    }

                    break;

                case LocalizationFilterType.Variable_Bool:
                    returnValue = "(Variable Bool)";
                    // A missing FSM bool reads as false.
                    bool value = insert.VariableBool != null && insert.VariableBool.Value;
                    insert.CompressedIntData = value ? 1 : 0;
                    returnValue = DecompressInsert(insert);

                    break;

                case LocalizationFilterType.Variable_String:
                    returnValue = "(Variable String)";
                    insert.CompressedStringData = insert.VariableString == null ? null : insert.VariableString.Value;
                    returnValue = DecompressInsert(insert);
                    break;

                case LocalizationFilterType.PlayerCount:
                    returnValue = "(Player Count)";
                    // GameData.PlayerCount plus Delta. For example, 4 players with Delta 1 shows
                    // "5".
                    insert.CompressedIntData = GameData.PlayerCount;
                    insert.CompressedExtraData = insert.Delta;
                    returnValue = DecompressInsert(insert);
                    break;

                case LocalizationFilterType.RandomLocalizationKey:
                {
                    returnValue = "(Random Localization Key)";

                    // Options with null or empty keys are dropped before weighting, and the chosen
                    // index refers to this filtered list. For example, options (1, "A"), (3, ""),
                    // (2, "B") leave A and B with weights 1 and 2.
                    List<WeightedKey> validOptions = insert.LocalizationOptions
                        .Where(opt => opt != null && !string.IsNullOrEmpty(opt.Key))
                        .ToList();

                    int totalWeightedIndex = FENVIBEXTools.GetRandomWeightedIndex(
                        validOptions.Select(opt => opt.Weight));

                    // An index outside the filtered list, such as when there are no valid options,
                    // keeps the placeholder text.
                    if (totalWeightedIndex >= 0 && totalWeightedIndex < validOptions.Count)
                    {
                        insert.CompressedStringData = validOptions[totalWeightedIndex].Key;
                        returnValue = DecompressInsert(insert);
                    }
                }
                    break;

                case LocalizationFilterType.SpecificLocalizationKey:
                    returnValue = "(Specific Localization Key)";
                    if (insert.SpecificLocalizationKey != null
                        && !string.IsNullOrEmpty(insert.SpecificLocalizationKey.Key))
                    {
                        insert.CompressedStringData = insert.SpecificLocalizationKey.Key;
                        returnValue = DecompressInsert(insert);
                    }

                    break;
                
                case LocalizationFilterType.SpecificInvestigatorId:
                    returnValue = "(Investigator Id)";
                    // The id comes from the VariableInt FSM int, or -1 when none is set.
                    insert.CompressedIntData = insert.VariableInt == null ? -1 : insert.VariableInt.Value;
                    returnValue = DecompressInsert(insert);
                    break;
            }

            return returnValue;
        }

        [Serializable]
        public class WeightedKey
        {
            /// <summary>
            /// Relative weight passed to GetRandomWeightedIndex.
            /// </summary>
            public float Weight;
            public string Key;
        }


        /// <summary>
        /// Serialized, so the count from the last CalculateArguments survives serialization.
        /// _matches is not serialized, so ArgMatches stays null until CalculateArguments runs with
        /// an existing key.
        /// </summary>
        [SerializeField]
        private int _argCount;

        private MatchCollection _matches;
        /// <summary>
        /// Pools for a single resolve: ResolveLocalization rebuilds them and ResolveInsert drains
        /// them, so picks do not repeat within one string.
        /// </summary>
        private List<InvestigatorModel> _investigatorPool;
        private List<MoM_MapTile> _tilePool;
        private List<RoomModel> _roomPool;
    }
} // namespace FENVIBEX.MoM
