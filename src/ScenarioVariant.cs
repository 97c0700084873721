/*
 * A scenario variant whose scene name is its asset name, plus the products it needs beyond the
 * base ones.
 */
using System;
using UnityEngine;

[Serializable]
public class ScenarioVariant : ScriptableObject
{
  [SerializeField]
  private ProductModel[] _requiredAdditionalProducts;

  public ProductModel[] RequiredAdditionalProducts => this._requiredAdditionalProducts;

  public string SceneName => this.name;
}
