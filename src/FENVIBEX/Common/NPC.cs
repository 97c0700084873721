/*
 * A Node that carries current and maximum health, exposed read-only so that only subclasses can
 * change them.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class NPC : Node
    {
        protected int _currentHealth;
        protected int _maxHealth;
        
        public int Health { get{ return _currentHealth; } }
        public int MaxHealth { get { return _maxHealth; }  }
    }
}
