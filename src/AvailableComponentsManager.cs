/*
 * Tracks how many copies of each monster and item the user's owned products provide, and lets
 * gameplay take them and give them back one at a time. Reset rebuilds the counts from
 * UserCollectionManager's product collection. After that, Use, UseAll and Release move single
 * counts down or up. The query methods report only features whose count is above zero. The counts
 * are shared mutable state, so every query reflects each Use and Release made since the last
 * Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AvailableComponentsManager
{
  /// <summary>
  /// Maps each feature to the copies still free. A used-up feature keeps its key at zero, which is
  /// what lets Release restore it later.
  /// </summary>
  private Dictionary<FeatureModel, int> _featureCounts = new Dictionary<FeatureModel, int>();

  public int GetAvailableCount(FeatureModel model)
  {
    // Features that were never counted read as 0 instead of throwing.
    return this._featureCounts == null || !this._featureCounts.ContainsKey(model) ? 0 : this._featureCounts[model];
  }

  public void Reset()
  {
    if (this._featureCounts != null)
      this._featureCounts.Clear();
    Dictionary<ProductModel, int> productCollection = UserCollectionManager.GetProductCollection();
    // When there is no collection, the error is logged and the counts stay empty, so every query
    // reports nothing available.
    if (productCollection == null)
    {
      DebugBehaviour.LogError((object) "Product Collection is null");
    }
    else
    {
      foreach (KeyValuePair<ProductModel, int> productEntry in productCollection)
      {
        // Products held at quantity zero or less add nothing. A product's component counts are
        // added once whatever its quantity: owning 3 copies of a product that lists 2 of a monster
        // still gives 2.
        if (productEntry.Value > 0)
        {
          foreach (MonsterComponentEntry monsterEntry in productEntry.Key.Monsters)
          {
            // Counts from different products add up. Two owned products that each list 2 of the
            // same monster give 4.
            if (!this._featureCounts.ContainsKey(monsterEntry.monster))
              this._featureCounts.Add(monsterEntry.monster, monsterEntry.count);
            else
              this._featureCounts[monsterEntry.monster] += monsterEntry.count;
          }
          foreach (ItemComponentEntry itemComponentEntry in productEntry.Key.Items)
          {
            if (!this._featureCounts.ContainsKey(itemComponentEntry.item))
              this._featureCounts.Add(itemComponentEntry.item, itemComponentEntry.count);
            else
              this._featureCounts[itemComponentEntry.item] += itemComponentEntry.count;
          }
        }
      }
    }
  }

  public bool Contains(MonsterTraits requiredTraits, MonsterTraits forbiddenTraits)
  {
    if (this._featureCounts != null)
    {
      foreach (KeyValuePair<FeatureModel, int> featureCount in this._featureCounts)
      {
        if (featureCount.Value > 0)
        {
          // None on either side means no constraint, so with both set to None any monster with a
          // free copy matches. Items fail the type test and are skipped.
          if (featureCount.Key is MonsterModel monster && monster != null && (requiredTraits == MonsterTraits.None || monster.HasAllTraits(requiredTraits)) && (forbiddenTraits == MonsterTraits.None || !monster.HasAnyTraits(forbiddenTraits)))
            return true;
        }
      }
    }
    return false;
  }

  public void Use(FeatureModel model)
  {
    if (model == null || this._featureCounts == null || !this._featureCounts.ContainsKey(model))
      return;
    int count = this._featureCounts[model];
    if (count <= 0)
      return;
    // The count never goes below zero.
    this._featureCounts[model] = Mathf.Max(count - 1, 0);
  }

  public void UseAll(FeatureModel model)
  {
    if (this._featureCounts == null || !this._featureCounts.ContainsKey(model))
      return;
    int count = this._featureCounts[model];
    if (count <= 0)
      return;
    // Drops every remaining copy at once. Untracked features and counts already at zero are left
    // as they are.
    this._featureCounts[model] = 0;
  }

  public void Release(FeatureModel model)
  {
    if (model == null || this._featureCounts == null || !this._featureCounts.ContainsKey(model))
      return;
    // Only features that are already tracked can be released. There is no upper cap, so a Release
    // without a matching Use raises the count above what Reset produced.
    this._featureCounts[model] = this._featureCounts[model] + 1;
  }

  public IEnumerable<ItemModel> GetAvailableItems()
  {
    // The filter is deferred LINQ, so each count is read when the result is enumerated, not when
    // this method returns.
    return this._featureCounts == null || this._featureCounts.Keys == null ? (IEnumerable<ItemModel>) null : this._featureCounts.Keys.OfType<ItemModel>().Where<ItemModel>((Func<ItemModel, bool>) (model => this._featureCounts[(FeatureModel) model] > 0));
  }

  public IEnumerable<MonsterModel> GetAvailableMonsters()
  {
    return this._featureCounts == null ? (IEnumerable<MonsterModel>) null : this._featureCounts.Keys.OfType<MonsterModel>().Where<MonsterModel>((Func<MonsterModel, bool>) (model => this._featureCounts[(FeatureModel) model] > 0));
  }

  public MonsterModel GetMonster(int id, bool availableOnly)
  {
    // With availableOnly false, a monster whose copies are all used up can still be found.
    return this._featureCounts == null ? (MonsterModel) null : this._featureCounts.Keys.OfType<MonsterModel>().FirstOrDefault<MonsterModel>((Func<MonsterModel, bool>) (model => model.Id == id && (!availableOnly || this._featureCounts[(FeatureModel) model] > 0)));
  }

  public MonsterModel GetMonster(string assetName, bool availableOnly)
  {
    // The asset name comparison ignores case.
    return this._featureCounts == null ? (MonsterModel) null : this._featureCounts.Keys.OfType<MonsterModel>().FirstOrDefault<MonsterModel>((Func<MonsterModel, bool>) (model => string.Compare(model.name, assetName, true) == 0 && (!availableOnly || this._featureCounts[(FeatureModel) model] > 0)));
  }

  public void PrintAvailableFeatures()
  {
    if (this._featureCounts == null)
      return;
    foreach (KeyValuePair<FeatureModel, int> keyValuePair in this._featureCounts.OrderBy<KeyValuePair<FeatureModel, int>, string>((Func<KeyValuePair<FeatureModel, int>, string>) (pair => pair.Key.name)))
      Debug.Log((object) string.Format("{0}: {1}", (object) keyValuePair.Key.name, (object) keyValuePair.Value));
  }
}
