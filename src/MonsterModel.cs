/*
 * Monster data asset with a localized name, type, trait flags, toughness and the state-machine
 * templates for its attack, evade and horror behaviour, plus bitwise trait tests.
 */
using System;
using BitStrap;
using UnityEngine;

[Serializable]
public class MonsterModel : FeatureModel
{
  public LocalizationPacket Name;
  public MonsterType Type;
  [BitMask(typeof (MonsterTraits))]
  public MonsterTraits Traits;
  public int Toughness;
  public bool IgnoreNormalActivation;
  [SerializeField]
  private RuntimeFsmTemplate _attack;
  [SerializeField]
  private RuntimeFsmTemplate _evade;
  [SerializeField]
  private RuntimeFsmTemplate _horror;

  public bool HasAllTraits(MonsterTraits traits)
  {
    // True when every bit in traits is set, and always true for None. With Traits A|B, asking for
    // A|C gives false here but true from HasAnyTraits.
    return (this.Traits & traits) == traits;
  }

  public bool HasAnyTraits(MonsterTraits traits)
  {
    // Always false for None, because no bit can overlap an empty mask.
    return (this.Traits & traits) != MonsterTraits.None;
  }

  public string ImagePath => $"Textures/Monsters/{this.name}";

  public RuntimeFsmTemplate Attack => this._attack;

  public RuntimeFsmTemplate Evade => this._evade;

  public RuntimeFsmTemplate Horror => this._horror;
}
