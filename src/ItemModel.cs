/*
 * Item asset that adds a localized name, an item type and trait flags to the image and template it
 * inherits.
 */
using System;
using BitStrap;

[Serializable]
public class ItemModel : FeatureModel
{
  public LocalizationPacket Name;
  public ItemType Type;
  [BitMask(typeof (ItemTraits))]
  public ItemTraits Traits;

  /// <summary>
  /// HasAllTraits needs every bit of the mask set, and HasAnyTraits needs at least one. A zero mask
  /// makes HasAllTraits true and HasAnyTraits false.
  /// </summary>
  public bool HasAllTraits(ItemTraits traits) => (this.Traits & traits) == traits;

  public bool HasAnyTraits(ItemTraits traits) => (this.Traits & traits) != 0;
}
