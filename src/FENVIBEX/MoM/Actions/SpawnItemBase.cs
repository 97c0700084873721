/*
 * Holds the settings shared by item-spawning actions: the target spawn point, an explicit Item,
 * and the Filter and trait masks used when Item is null. Reset restores Filter to
 * Spells_And_Common_Items and clears both masks.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    public class SpawnItemBase : FsmStateAction
    {
        [RequiredField, Tooltip("The Spawn Point where to Spawn the item.")]
        public MoM_SpawnPoint SpawnPoint;

        public ItemModel Item;
        public ItemFilter Filter;

        [ActionSection("Traits")]
        public ItemTraits RequiredTraits;
        public ItemTraits ExcludeTraits;

        public override void Reset()
        {
            SpawnPoint = null;
            Item = null;
            Filter = ItemFilter.Spells_And_Common_Items;
            RequiredTraits = 0;
            ExcludeTraits = 0;
            base.Reset();
        }
    }
}
