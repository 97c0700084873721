/*
 * Serializable save records that extend the common node record: one holds a monster's damage,
 * toughness, cooldown, generated flag, name and id, and the other holds an item's parallel
 * interaction arrays, generated flag, name, collected flag and id.
 */
using System;
using UnityEngine;

namespace FENVIBEX.MoM
{
    [Serializable]
    public class MoM_SavedNodeMonster : Common.SavedNode
    {
        public int DamageCount;
        public int MaxDamage;
        public int Cooldown;
        public bool WasGenerated;
        public string MonsterName;
        public int Id;
    }

    [Serializable]
    public class MoM_SavedNodeItem : Common.SavedNode
    {
        public string[] InteractionKeys;
        public string[] EventNames;
        public bool WasGenerated;
        public string ItemName;
        public bool HasBeenCollected;
        public int Id;
    }
}
