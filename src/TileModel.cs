/*
 * Map tile asset with a localized name, a shape, and an image path built from its asset name.
 */
using UnityEngine;

public class TileModel : ScriptableObject
{
  public LocalizationPacket Name;
  public MapTileShape Shape;

  public string ImagePath => $"Assets/Textures/Tiles/{this.name}.png";
}
