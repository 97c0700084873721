/*
 * One line of a product's contents: a monster and the number of copies Reset adds for it.
 */
using System;

[Serializable]
public class MonsterComponentEntry
{
  public MonsterModel monster;
  public int count;
}
