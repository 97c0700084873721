/*
 * A generic registry of items of type T with static access, backed by the one live component
 * instance. Initialize publishes the instance and creates the list. The static methods then
 * delegate to that instance, and do nothing or return defaults while no instance exists.
 * Subclasses react to changes through the OnItemAdded, OnItemRemoved and OnEmpty hooks. Each
 * closed type, such as Manager<Foo>, has its own static instance and list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.Common
{
    public class Manager<T> : SingletonBehaviour<Manager<T>>
    {
        #region Public Properties


        /// <summary>
        /// Returns 0 both when there is no instance and when the list is empty.
        /// </summary>
        public static int Count
        {
            get
            {
                return s_instance != null && s_instance._allItems != null ? s_instance._allItems.Count : 0;
            }
        }


        #endregion

        #region Statee Members


        protected static Manager<T> s_instance = null;


        #endregion

        #region Private Members


        protected List<T> _allItems;


        #endregion

        #region SingletonBehaviour

        protected override void Initialize()
        {
            s_instance = this;
            _allItems = new List<T>(32);
        }

        /// <summary>
        /// Clears the static reference only if it still points to this component, so shutting down
        /// a second copy leaves the live registry reachable.
        /// </summary>
        protected override void Shutdown()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
            
            base.Shutdown();
        }

        #endregion // SingletonBehaviour


        #region Public Methods


        /// <summary>
        /// There is no duplicate check, so adding the same item twice stores it twice and calls
        /// OnItemAdded twice.
        /// </summary>
        public static void AddItem (T item )
        {
            if( s_instance != null )
            {
                s_instance._allItems.Add( item );
                s_instance.OnItemAdded(item);
            }
        }

        public static void RemoveItem(T item)
        {
            RemoveItem(item, false);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry, and OnItemRemoved is called even when
        /// the item was not present. OnEmpty fires whenever the list is empty afterwards, including
        /// after a removal from a list that was already empty.
        /// </summary>
        public static void RemoveItem(T item, bool destroy)
        {
            if (s_instance != null)
            {
                s_instance._allItems.Remove( item );
                s_instance.OnItemRemoved(item, destroy);
                
                if( s_instance._allItems.Count == 0 )
                {
                    s_instance.OnEmpty();
                }
            }
        }

        public static void RemoveAll()
        {
            RemoveAll(false);
        }

        /// <summary>
        /// Every item gets OnItemRemoved in list order before the list is cleared. OnEmpty is then
        /// raised even if the list was already empty.
        /// </summary>
        public static void RemoveAll(bool destroy)
        {
            if( s_instance != null && s_instance._allItems != null )
            {
                for (int i = 0; i < s_instance._allItems.Count; ++i)
                {
                    s_instance.OnItemRemoved(s_instance._allItems[i], destroy);
                }
                s_instance._allItems.Clear();
                s_instance.OnEmpty();
            }
        }

        /// <summary>
        /// An out-of-range index logs an error and returns default(T) instead of throwing.
        /// </summary>
        public static T GetItemAtIndex( int index )
        {
            if( s_instance == null || s_instance._allItems == null )
            {
                return default( T );
            }

            if( index < 0 || index >= s_instance._allItems.Count )
            {
                DebugBehaviour.LogError( "Invalid index: " + index );
                return default( T );
            }

            return s_instance._allItems[ index ];
        }

        /// <summary>
        /// Searches linearly using each stored item's Equals and returns the first match, or -1 if
        /// there is none.
        /// </summary>
        public static int IndexOf( T item )
        {
            if( s_instance == null || s_instance._allItems == null )
            {
                return -1;
            }

            for( int i = 0; i < s_instance._allItems.Count; ++i )
            {
                if( s_instance._allItems[ i ].Equals( item ) == true )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first non-null item the filter accepts. A null filter accepts every item, so
        /// the first non-null item is returned.
        /// </summary>
        public static T FindItem( Predicate<T> filterFunc )
        {
            if( s_instance == null )
            {
                return default( T );
            }
            
            List<T> items = s_instance._allItems;
            for( int i = 0; i < items.Count; ++i )
            {
                if( items[ i ] != null )
                {
                    if( filterFunc == null || filterFunc( items[ i ] ) == true )
                    {
                        return items[ i ];
                    }
                }
            }
             
            return default( T );
        }

        /// <summary>
        /// Returns null when there is no instance but an empty list when nothing matches, so
        /// callers must tell the two apart. The results are a new list, so later changes to the
        /// registry don't affect them.
        /// </summary>
        public static IEnumerable<T> FindItems( Predicate<T> filterFunc )
        {
            if( s_instance == null )
            {
                return null;
            }

            List<T> results = new List<T>( );
            List<T> items = s_instance._allItems;
            for( int i = 0; i < items.Count; ++i )
            {
                if( items[ i ] != null )
                {
                    if( filterFunc == null || filterFunc( items[ i ] ) == true )
                    {
                        results.Add( items[ i ] );
                    }
                }
            }

            return results;
        }


        #endregion


        #region Protected Methodss


        protected virtual void OnItemAdded(T item)
        {
        }

        protected virtual void OnItemRemoved(T item, bool destroy)
        {
        }

        protected virtual void OnEmpty()
        {
        }


        #endregion
    }
}
