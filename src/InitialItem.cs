/*
 * Serializable record that pairs an item with a selection mode and trait flags.
 */
using System;

[Serializable]
public class InitialItem
{
  public ItemSelectionMode mode;
  public ItemModel item;
  public ItemTraits Traits;
}
