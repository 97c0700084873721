/*
 * Saves and restores one map node's state, choosing a monster, item or plain saved record by the
 * type of the node component. Start initializes once and registers with the game serializer if not
 * yet registered. Initialize captures the node's path, visibility, highlight and world position.
 * Load lets the base class apply the common fields, then copies monster damage data or item
 * interaction options into both the record and the live node. Save refreshes the typed fields from
 * the live node before the base class finishes the record.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_NodeSerializer : Common.NodeSerializer
    {
        private void Start()
        {
            if (!_initialized)
            {
                Initialize();
            }
            
            if (!Common.GameSerializer.IsRegistered(this))
            {
                Common.GameSerializer.RegisterNode(this);
            }
        }

        /// <summary>
        /// The _initialized guard makes repeated calls do nothing; the flag is set before the node
        /// check, so an object without a node stays initialized with no record.
        /// </summary>
        public void Initialize()
        {
            if (_initialized) return;
            _initialized = true;
            
            // The full hierarchy path becomes the record's Name, which identifies this node in
            // saves.
            _fullNamePath = gameObject.GetFullName();
            _node = GetComponent<MoM_NodeBase>();
            
            if (_node == null)
            {
                return;
            }

            // Monster is tested before item; any other node gets a plain Common.SavedNode, so Load
            // and Save skip their typed branches for it.
            if (_node is MoM_NodeMonster)
            {
                var monsterNode = _node as MoM_NodeMonster;
                // A monster record starts with the node's current damage, toughness (stored as
                // MaxDamage) and cooldown.
                _serializedNode = new MoM_SavedNodeMonster
                {
                    DamageCount = monsterNode.DamageCount,
                    MaxDamage = monsterNode.Toughness,
                    Cooldown = monsterNode.Cooldown
                };
            }
            else if (_node is MoM_NodeItem)
            {
                _serializedNode = new MoM_SavedNodeItem();
            }
            else
            {
                _serializedNode = new Common.SavedNode();
            }

            _serializedNode.Name = _fullNamePath;
            _serializedNode.Visible = _node.IsVisible;
            // A node counts as highlighted when it has any highlight object.
            _serializedNode.Highlighted = _node.Highlight != null;
            _serializedNode.WorldX = _node.transform.position.x;
            _serializedNode.WorldY = _node.transform.position.y;
            _serializedNode.WorldZ = _node.transform.position.z;
        }

        /// <summary>
        /// If Initialize has not built a record, a monster record is assumed before the base class
        /// loads the common fields.
        /// </summary>
        public override void Load(Common.SavedNode serializedNode)
        {
            if (_serializedNode == null)
            {
                _serializedNode = new MoM_SavedNodeMonster();
            }

            base.Load(serializedNode);

            
            // The branch follows the incoming record's type; if it differs from this serializer's
            // own record, the second cast fails and the load stops with an error.
            if (serializedNode is MoM_SavedNodeMonster)
            {
                var otherNode = serializedNode as MoM_SavedNodeMonster;
                if (otherNode == null)
                {
                    PrintLoadError("Unable to cast SavedNode to MoM_SavedNodeMonster");
                    return;
                }

                var node = _serializedNode as MoM_SavedNodeMonster;
                if (node == null)
                {
                    PrintLoadError("Unable to cast SavedNode to MoM_SavedNodeMonster");
                    return;
                }
                
                node.DamageCount = otherNode.DamageCount;
                node.MaxDamage = otherNode.MaxDamage;
                node.Cooldown = otherNode.Cooldown;
                node.WasGenerated = otherNode.WasGenerated;
                node.Id = otherNode.Id;
                
                // The record is updated before the live node is checked, so a missing monster
                // component still leaves the loaded values in the record.
                var monsterNode = _node as MoM_NodeMonster;
                if (monsterNode == null)
                {
                    PrintLoadError("Unable to find MoM_NodeMonster on object: " + _fullNamePath);
                    return;
                }

                monsterNode.DamageCount = node.DamageCount;
                monsterNode.Toughness = node.MaxDamage;
                monsterNode.Cooldown = node.Cooldown;
                // A monster is dead only with positive toughness and damage at or above it:
                // toughness 3 with 3 damage is dead, and toughness 0 never is. Dead monsters are
                // removed from the monster manager.
                monsterNode.IsDead = monsterNode.DamageCount >= monsterNode.Toughness && monsterNode.Toughness > 0;
                
                if (monsterNode.IsDead)
                {
                    Common.Manager<MoM_NodeMonster>.RemoveItem(monsterNode);
                }
            }
            else if (serializedNode is MoM_SavedNodeItem)
            {
                var otherNode = serializedNode as MoM_SavedNodeItem;
                if (otherNode == null)
                {
                    PrintLoadError("Unable to cast SavedNode to MoM_SavedNodeItem");
                    return;
                }

                var node = _serializedNode as MoM_SavedNodeItem;
                if (node == null)
                {
                    PrintLoadError("Unable to cast SavedNode to Mom_SavedNodeItem");
                    return;
                }

                // Keys and event names are parallel arrays: both must be null, or both present
                // with equal lengths, before anything is applied.
                if ((otherNode.InteractionKeys != null && otherNode.EventNames == null) ||
                    (otherNode.InteractionKeys == null && otherNode.EventNames != null))
                {
                    PrintLoadError(string.Format("Null collection mismatch. InteractionKeys {0}, EventNames {1}",
                        otherNode.InteractionKeys, otherNode.EventNames));
                    return;
                }

                if (otherNode.InteractionKeys != null && otherNode.EventNames != null)
                {
                    if (otherNode.InteractionKeys.Length != otherNode.EventNames.Length)
                    {
                        PrintLoadError(string.Format(
                            "InteractionKeys/EventNames counts do not match. InteractionKeys {0}, EventNames {1}",
                            otherNode.InteractionKeys.Length, otherNode.EventNames.Length));
                        return;
                    }

                    var itemNode = _node as MoM_NodeItem;
                    if (itemNode == null)
                    {
                        PrintLoadError("Unable find MoM_NodeItem on object: " + _fullNamePath);
                        return;
                    }

                    // Existing arrays are reused and cleared first; new ones take the incoming
                    // length.
                    if (node.InteractionKeys == null)
                    {
                        node.InteractionKeys = new string[otherNode.InteractionKeys.Length];
                    }

                    if (node.EventNames == null)
                    {
                        node.EventNames = new string[otherNode.EventNames.Length];
                    }
                    
                    node.WasGenerated = otherNode.WasGenerated;
                    node.HasBeenCollected = otherNode.HasBeenCollected;
                    node.Id = otherNode.Id;
                    
                    for (var i = 0; i < node.InteractionKeys.Length; ++i)
                    {
                        node.InteractionKeys[i] = null;
                        node.EventNames[i] = null;
                    }

                    for (var i = 0; i < otherNode.InteractionKeys.Length; ++i)
                    {
                        node.InteractionKeys[i] = otherNode.InteractionKeys[i];
                        node.EventNames[i] = otherNode.EventNames[i];
                        // Each option is rebuilt on the live item from the localization key and
                        // event name at the same index.
                        itemNode.SetInteractionOption(i, new LocalizationPacket(otherNode.InteractionKeys[i]), otherNode.EventNames[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the typed fields of the kept record from the live node, then lets the base
        /// class complete the record and return it.
        /// </summary>
        public override Common.SavedNode Save()
        {
            if (_serializedNode is MoM_SavedNodeMonster)
            {
                var node = _serializedNode as MoM_SavedNodeMonster;
                var monsterNode = _node as MoM_NodeMonster;
                
                if (monsterNode == null)
                {
                    PrintSaveError("Unable to cast Node to MoM_NodeBase");
                }
                else
                {
                    if(monsterNode.Model != null)
                    {
                        node.Id = monsterNode.Model.Id;
                    }
                    node.DamageCount = monsterNode.DamageCount;
                    node.MaxDamage = monsterNode.Toughness;
                    node.Cooldown = monsterNode.Cooldown;
                    node.WasGenerated = monsterNode.WasGenerated;
                    node.MonsterName = monsterNode.MonsterName.Key;
                }
            }
            else if (_serializedNode is MoM_SavedNodeItem)
            {
                var node = _serializedNode as MoM_SavedNodeItem;
                var itemNode = _node as MoM_NodeItem;
                
                if (itemNode == null)
                {
                    PrintSaveError("Unable to cast Node to MoM_NodeItem");
                }
                else
                {
                    if(itemNode.Model != null)
                    {
                        node.Id = itemNode.Model.Id;
                    }

                    if (node.InteractionKeys == null)
                    {
                        node.InteractionKeys = new string[itemNode.Interactions.Length];
                    }

                    if (node.EventNames == null)
                    {
                        node.EventNames = new string[itemNode.Interactions.Length];
                    }

                    node.WasGenerated = itemNode.WasGenerated;
                    // The collected flag is true exactly when the item manager still holds this
                    // node.
                    node.HasBeenCollected = Common.Manager<MoM_NodeItem>.FindItem(item => item == itemNode) != null;
                    node.ItemName = itemNode.ItemName.Key;

                    for (var i = 0; i < node.InteractionKeys.Length; ++i)
                    {
                        node.InteractionKeys[i] = null;
                        node.EventNames[i] = null;
                    }

                    for (var i = 0; i < itemNode.Interactions.Length; ++i)
                    {
                        // Interactions without localization keep null in both arrays at their
                        // index, so positions stay aligned with the interaction list.
                        if (itemNode.Interactions[i].Localization == null)
                        {
                            continue;
                        }

                        node.InteractionKeys[i] = itemNode.Interactions[i].Localization.Key;
                        node.EventNames[i] = itemNode.Interactions[i].EventName;
                    }
                }
            }
            
            // On a type mismatch, both branches only log, and the base save still runs.
            return base.Save();
        }
    }
}
