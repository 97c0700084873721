/*
 * Data asset that describes a mythos event: its type, its round, threat and product prerequisites,
 * the rooms, flags, monsters and items it needs, and the state-machine template that runs it.
 * Requirements kept in private serialized arrays are exposed through get-only properties. The code
 * shown only stores these requirements and applies none of the checks itself.
 */
using System;
using BitStrap;
using UnityEngine;

[Serializable]
public class MythosEventModel : ModelBase
{
  public string Name;
  public MythosEventTypeModel Type;
  public int RequiredRound;
  public int ThreatCost;
  public int RequiredTotalThreat;
  public ProductModel[] RequiredProducts;
  public int MinimumRoomCount;
  [SerializeField]
  private RoomModel[] _requiredRooms;
  [SerializeField]
  private string[] _requiredRoomNames;
  [SerializeField]
  private string[] _requiredFlagNames;
  [SerializeField]
  private MonsterModel[] _requiredMonsters;
  [SerializeField]
  private ItemModel[] _requiredItems;
  [SerializeField]
  private MonsterModel _requiredAvailableMonsterInCollection;
  /// <summary>
  /// In these trait masks None means no constraint, the same rule
  /// AvailableComponentsManager.Contains applies to its required and forbidden arguments.
  /// </summary>
  [BitMask(typeof (MonsterTraits))]
  public MonsterTraits RequiredAvailableMonsterTraitsInCollection;
  [BitMask(typeof (MonsterTraits))]
  public MonsterTraits ForbiddenAvailableMonsterTraitsInCollection;
  [SerializeField]
  private RuntimeFsmTemplate _mythosEventLogic;

  public RuntimeFsmTemplate MythosEventLogic => this._mythosEventLogic;

  public RoomModel[] RequiredRooms => this._requiredRooms;

  public string[] RequiredRoomNames => this._requiredRoomNames;

  public string[] RequiredFlagNames => this._requiredFlagNames;

  public MonsterModel[] RequiredMonsters => this._requiredMonsters;

  public ItemModel[] RequiredItems => this._requiredItems;

  public MonsterModel RequiredAvailableMonsterInCollection
  {
    get => this._requiredAvailableMonsterInCollection;
  }
}
