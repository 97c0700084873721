/*
 * Holds an optional sprite and FSM template for a model and releases them, unloading each one only
 * when it is set and currently loaded.
 */
using System;
using UnityEngine;

[Serializable]
public class FeatureModel : ModelBase
{
  public RuntimeSprite Image;
  [SerializeField]
  private RuntimeFsmTemplate _startFromTemplate;

  public RuntimeFsmTemplate StartFromTemplate => this._startFromTemplate;

  public void UnloadAssets()
  {
    if (this.Image != null && this.Image.IsLoaded)
      this.Image.Unload();
    if (this._startFromTemplate == null || !this._startFromTemplate.IsLoaded)
      return;
    this._startFromTemplate.Unload();
  }
}
