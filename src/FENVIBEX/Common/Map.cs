/*
 * A map root that, on Start, gathers every MapTile and Node among its children, inactive ones
 * included, for subclasses to use.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class Map : MonoBehaviour
    {
        protected MapTile[] _tiles;
        protected Node[] _nodes;


        void Start()
        {
            Initialize();
        }


        #region Public Methods
        public void SetActive( bool isActive )
        {
            gameObject.SetActive( isActive );
        }
        #endregion // Public Methodss

        #region Protected Methods
        /// <summary>
        /// Runs from Start rather than Awake, so both arrays are null until this object's first
        /// frame.
        /// </summary>
        protected virtual void Initialize()
        {
            _tiles = GetComponentsInChildren<MapTile>( true );
            _nodes = GetComponentsInChildren<Node>( true );
        }
        #endregion  // Protected Methods
    }

}
