/*
 * Serializable pair of a localization file and a key, both starting as empty strings.
 */
using System;

[Serializable]
public class LocalizedKey
{
  public string File;
  public string Key;

  public LocalizedKey()
  {
    this.File = "";
    this.Key = "";
  }
}
