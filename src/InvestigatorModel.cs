/*
 * Defines an investigator asset with a localized name, a gender, fixed and random starting items,
 * and portrait paths built from the asset's Unity object name under Resources. CompareTo orders
 * investigators by their localized name text, so sort order follows the current language.
 */
using System;
using UnityEngine;

[Serializable]
public class InvestigatorModel : ModelBase, IComparable
{
  public LocalizationPacket Name;
  public InvestigatorGender Gender;
  [SerializeField]
  private ItemModel[] _specificStartingItems;
  [SerializeField]
  private InitialItemRandom[] _randomStartingItems;

  public ItemModel[] SpecificStartingItems => this._specificStartingItems;

  public InitialItemRandom[] RandomStartingItems => this._randomStartingItems;

  /// <summary>
  /// A null argument counts as smaller, so nulls sort first. Any argument that is not an
  /// InvestigatorModel throws ArgumentException.
  /// </summary>
  public int CompareTo(object obj)
  {
    if (obj == null)
      return 1;
    InvestigatorModel investigatorModel = obj as InvestigatorModel;
    return investigatorModel == null ? throw new ArgumentException("Argument is not an Investigator Model cannot compare.") : Localization.Get(this.Name.Key, true).CompareTo(Localization.Get(investigatorModel.Name.Key, true));
  }

  /// <summary>
  /// The asset name picks the file: an asset named X loads
  /// Textures/Investigators/OvalPortraits/Oval_X, and IconPath works the same way with the Circle_
  /// prefix.
  /// </summary>
  public string ImagePath => "Textures/Investigators/OvalPortraits/Oval_" + this.name;

  public string IconPath => "Textures/Investigators/CirclePortraits/Circle_" + this.name;

  public Texture2D LoadImage() => Resources.Load<Texture2D>(this.ImagePath);

  public ResourceRequest LoadImageAsync() => Resources.LoadAsync<Texture2D>(this.ImagePath);

  public Sprite LoadIcon() => Resources.Load<Sprite>(this.IconPath);

  public ResourceRequest LoadIconAsync() => Resources.LoadAsync<Sprite>(this.IconPath);
}
