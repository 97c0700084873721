/*
 * One line of a product's contents: an item and the number of copies it adds to the available
 * counts.
 */
using System;

[Serializable]
public class ItemComponentEntry
{
  public ItemModel item;
  public int count;
}
