/*
 * Describes a random starting item as a filter plus trait masks to include and exclude, and
 * ToString formats all three into one line.
 */
using System;
using BitStrap;
using UnityEngine;

[Serializable]
public class InitialItemRandom
{
  public FENVIBEX.MoM.ItemFilter Filter;
  [BitMask(typeof (ItemTraits))]
  public ItemTraits IncludeTraits;
  [BitMask(typeof (ItemTraits))]
  public ItemTraits ExcludeTraits;

  public override string ToString() => string.Format("Filter: {0}, Include: {1}, Exclude: {2}", (object) this.Filter, (object) this.IncludeTraits, (object) this.ExcludeTraits);
}
