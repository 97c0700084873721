/*
 * Describes a board image by its width, height and resource path, and loads that sprite on demand
 * through Unity's Resources system.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class BoardSprite
    {
        public readonly float Width;
        public readonly float Height;
        public readonly string SpritePath;


        public BoardSprite(float width, float height, string spritePath)
        {
            Width = width;
            Height = height;
            SpritePath = spritePath;
        }


        #region Public Methods
        /// <summary>
        /// Looks the path up relative to a Resources folder on every call, with no caching. A null
        /// or empty path, or a path with no Sprite asset, logs a warning and returns null, so
        /// callers must handle null.
        /// </summary>
        public Sprite LoadSprite()
        {
            if( string.IsNullOrEmpty( SpritePath ) == true )
            {
                Debug.LogWarning( "Null sprite path given" );
                return null;
            }

            Sprite sprite = Resources.Load<Sprite>( SpritePath );
            if( sprite == null )
            {
                Debug.LogWarningFormat( "Unable to locate sprite {0}", SpritePath );
                return null;
            }

            return sprite;
        }
        #endregion
    }
}
