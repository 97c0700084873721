/*
 * Manages the item tokens on the board, built on the generic Manager base. Most calls come through
 * static methods that cast the shared s_instance to this type and return null when that cast
 * fails. Spawning works in five steps: pick a spawn point through MoM_SpawnPointManager, build a
 * GameObject with a sprite renderer and a MoM_NodeItem, report the model to the collection
 * manager, register the item with AddItem, then make it CurrentItem. The add and remove overrides
 * keep the item menu in step for items not flagged WasGenerated, and destroy the objects of
 * flagged ones on removal. Random selection filters available item models that are not yet in play
 * by type and traits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_ItemManager : Manager<MoM_NodeItem>
    {
        /// <summary>
        /// Write-only; replaces the serialized menu reference that OnItemAdded and OnItemRemoved
        /// use.
        /// </summary>
        public MoM_ItemMenuViewManager ItemMenu
        {
            set { _itemMenu = value; }
        }
        public static bool IsItemInPlay(ItemModel model)
        {
            // An item counts as in play when any managed MoM_NodeItem holds a model equal to this
            // one under ==.
            return FindItem(item => item != null && item.Model == model) != null;
        }

        public static ItemModel GetRandomItem(ItemFilter filter, ItemTraits includeTraits, ItemTraits excludeTraits)
        {
            IEnumerable<ItemModel> itemPool = null;

            // Null when the manager instance is absent, in which case the overload below also
            // returns null.
            itemPool = GetAllValidItems();
            
            return GetRandomItem(itemPool, filter, includeTraits, excludeTraits);
        }
        
        public static ItemModel GetRandomItem(IEnumerable<ItemModel> itemPool, ItemFilter filter, ItemTraits includeTraits, ItemTraits excludeTraits)
        {
            if (itemPool == null)
            {
                return null;
            }

            // The filters are chained lazily with LINQ Where. Nothing runs until GetRandomElement
            // enumerates the result, so the IsItemInPlay checks from GetAllValidItems also run
            // only at that point.
            var filteredList = itemPool;
            switch (filter)
            {
                // All_Items keeps every type except Unique, while Common_Items and Spells keep
                // only their one type. Any other filter value leaves the pool unfiltered by type.
                case ItemFilter.All_Items:
                {
                    filteredList = filteredList.Where(p => p.Type != ItemType.Unique);
                }
                    break;
                case ItemFilter.Common_Items:
                {
                    filteredList = filteredList.Where(p => p.Type == ItemType.Common);
                }
                    break;
                case ItemFilter.Spells:
                {
                    filteredList = filteredList.Where(p => p.Type == ItemType.Spell);
                }
                    break;
            }

            // Include needs every listed trait, and exclude drops an item with any listed trait.
            // For example, include A|B keeps only items having both A and B, while exclude A|B
            // removes items having either.
            if (includeTraits != ItemTraits.None)
            {
                filteredList = filteredList.Where(p => p.HasAllTraits(includeTraits));
            }

            if (excludeTraits != ItemTraits.None)
            {
                filteredList = filteredList.Where(p => !p.HasAnyTraits(excludeTraits));
            }

            if (filteredList == null)
            {
                return null;
            }

            // An empty filtered pool is passed on to GetRandomElement as it is.
            return filteredList.GetRandomElement();
        }

        public static IEnumerable<ItemModel> GetAllValidItems()
        {
            // The as-cast yields null when s_instance is missing or is another Manager subtype.
            if ((s_instance as MoM_ItemManager) == null)
            {
                return null;
            }

            IEnumerable<ItemModel> availableItems = MoMDBManager.CollectionManager.GetAvailableItems();
            if (availableItems == null)
            {
                return null;
            }

            // Drops models already on the board, so a spawned model is not offered again while its
            // item is in play.
            availableItems = availableItems.Where(availableItem => !IsItemInPlay(availableItem));
            if (availableItems == null)
            {
                return null;
            }
            
            return availableItems;
        }
        
        public static MoM_NodeItem CurrentItem
        {
            // Reading gives null when there is no instance, and writing is ignored in that case.
            get { return s_instance ? (s_instance as MoM_ItemManager)._currentItem : null; }
            set
            {
                var itemMgr = s_instance as MoM_ItemManager;
                if (itemMgr != null && itemMgr._currentItem != value)
                {
                    itemMgr._currentItem = value;
                }
            }
        }
        private MoM_NodeItem _currentItem;

        [SerializeField]
        private MoM_ItemMenuViewManager _itemMenu;

        protected override void OnItemAdded(MoM_NodeItem item)
        {
            base.OnItemAdded(item);

            // Only items not flagged WasGenerated get a view in the item menu.
            if (_itemMenu != null && item != null && !item.WasGenerated)
            {
                _itemMenu.CreateItemView(item);
            }
        }

        protected override void OnItemRemoved(MoM_NodeItem item, bool destroy)
        {
            base.OnItemRemoved(item, destroy);

            if (_itemMenu != null && item != null && !item.WasGenerated)
            {
                _itemMenu.RemoveItemView(item);
            }
            // A generated item's GameObject is destroyed whatever the destroy argument is. This
            // happens after the base removal and the menu update.
            if (item != null && item.WasGenerated)
            {
                Destroy(item.gameObject);
            }
        }

        public static MoM_NodeItem SpawnItemOnTile(MoM_MapTile tile, ItemModel model)
        {
            var itemMgr = s_instance as MoM_ItemManager;
            if (itemMgr == null)
            {
                return null;
            }

            // The two tile overloads pick a random spawn point on one tile, or among a list of
            // tiles, before the shared spawn path.
            MoM_SpawnPoint point = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(tile);

            return itemMgr.ImplSpawnItem(point, model);
        }

        public static MoM_NodeItem SpawnItemOnTile(List<MoM_MapTile> tiles, ItemModel model)
        {
            var itemMgr = s_instance as MoM_ItemManager;
            if (itemMgr == null)
            {
                return null;
            }

            MoM_SpawnPoint point = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(tiles);

            return itemMgr.ImplSpawnItem(point, model);
        }

        public static MoM_NodeItem SpawnItemOnSpawnPoint(MoM_SpawnPoint spawnPoint, ItemModel model)
        {
            var itemMgr = s_instance as MoM_ItemManager;
            if (itemMgr == null || model == null)
            {
                return null;
            }

            // The caller's spawn point is used as given. If it is null, ImplSpawnItem leaves the
            // item at its default position.
            return itemMgr.ImplSpawnItem(spawnPoint, model);
        }

        public static MoM_NodeItem SpawnItem(ItemModel model)
        {
            var itemMgr = s_instance as MoM_ItemManager;
            if (itemMgr == null || model == null)
            {
                return null;
            }

            // SpawnItem picks a random spawn point without restricting it to any tile.
            MoM_SpawnPoint point = MoM_SpawnPointManager.GetRandomSpawnPoint();

            return itemMgr.ImplSpawnItem(point, model);
        }

        private MoM_NodeItem ImplSpawnItem(MoM_SpawnPoint point, ItemModel model)
        {
            GameObject itemObject = new GameObject("RandomItem");
            // The object is parented first, so the transforms handed to GetUniqueName include the
            // existing children, and the new object itself still carries the name RandomItem.
            itemObject.transform.SetParent(this.transform);
            itemObject.name = FENVIBEXTools.GetUniqueName(model.Name.Key, this.transform.GetComponentsInChildren<Transform>());
            itemObject.AddMissingComponent<SpriteRenderer>();

            MoM_NodeItem spawnedItem = itemObject.AddMissingComponent<MoM_NodeItem>();
            spawnedItem.Initialize(model, true);
            // The model is reported to the collection manager through Use before AddItem registers
            // the item.
            MoMDBManager.CollectionManager.Use(model);

            AddItem(spawnedItem);

            if (point != null)
            {
                // The position is set after registration. With no spawn point the item keeps its
                // default position.
                spawnedItem.transform.position = point.transform.position;
            }

            // Every spawn becomes CurrentItem, which the localization packet's MostRecentItem
            // insert reads.
            CurrentItem = spawnedItem;

            return spawnedItem;
        }
    }
} // namespace FENVIBEX.MoM
