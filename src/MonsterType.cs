/*
 * Monster type asset whose equality and hash depend on the asset name, so two separate instances
 * with the same name compare equal.
 */
using System;
using UnityEngine;

[Serializable]
public class MonsterType : ScriptableObject
{
  [SerializeField]
  private RuntimeFsmTemplate _investigatorAttacks;

  public RuntimeFsmTemplate InvestigatorAttacks => this._investigatorAttacks;

  /// <summary>
  /// The cast makes this use the name-based == operator below rather than reference equality.
  /// </summary>
  public bool Equals(MonsterType other) => (MonsterType) this == other;

  public override bool Equals(object obj)
  {
    return obj != null && obj is MonsterType && this.Equals((MonsterType) obj);
  }

  public static bool operator ==(MonsterType k1, MonsterType k2)
  {
    // The null checks cast to object so they do not re-enter this operator. Two nulls are equal
    // through the reference test, and a null and a non-null operand are unequal.
    if (object.ReferenceEquals((object) k1, (object) k2))
      return true;
    return (object) k1 != null && (object) k2 != null && k1.name == k2.name;
  }

  public static bool operator !=(MonsterType k1, MonsterType k2)
  {
    if (object.ReferenceEquals((object) k1, (object) k2))
      return false;
    return (object) k1 == null || (object) k2 == null || k1.name != k2.name;
  }

  /// <summary>
  /// Hashes the name so that equal types share a hash, as dictionaries and sets require.
  /// </summary>
  public override int GetHashCode() => this.name == null ? 0 : this.name.GetHashCode();
}
