/*
 * Saves and restores one MapTile's visibility, world position and rotation through a SavedTile
 * record. Start builds the record from the tile's current state and registers with GameSerializer,
 * so Save and Load both rely on Start having run. Save refreshes and returns that one record. Load
 * applies a record's transform and shows or hides the tile without notifying or tweening.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Tile serializer.
	/// </summary>
	public class TileSerializer : SerializerBase
	{
		/// <summary>
		/// The tile this serializer works with
		/// </summary>
		protected MapTile _tile;
		public MapTile Tile
		{
			get { return _tile; }
		}
		
		/// <summary>
		/// Used to keep track of tile data
		/// </summary>
		protected SavedTile _serializedTile;
		
		#region Monobehavior implementation
		void Start()
		{
			// Store full path to tile
			_fullNamePath = FENVIBEXTools.GetFullName(gameObject);
			
			// Register with GameSerializer
			_tile = GetComponent<MapTile>();
			_serializedTile = new SavedTile();
			_serializedTile.Name = _fullNamePath;
			_serializedTile.Visible = _tile.IsVisible;
			GameSerializer.RegisterTile(this);
		}
		#endregion
		
		#region SerializerBase implementation
		public override void Unregister()
		{
			GameSerializer.UnregisterTile(this);
		}
		#endregion
		
		#region Saving
		/// <summary>
		/// Each call overwrites and returns the same SavedTile instance. A caller that keeps an
		/// earlier result will see it change on the next Save.
		/// </summary>
		public virtual SavedTile Save()
		{
			if (_tile == null)
			{
				PrintSaveError("Unable to save null tile");
				return null;
			}
			
			if (_serializedTile == null)
			{
				PrintSaveError("No tile save data");
				return null;
			}
			
			// Save tile
			_serializedTile.Name = _fullNamePath;
			_serializedTile.Visible = _tile.IsVisible;
			
			// Save world position and rotation
			Vector3 worldPosition = transform.position;
			_serializedTile.WorldPosX = worldPosition.x;
			_serializedTile.WorldPosY = worldPosition.y;
			_serializedTile.WorldPosZ = worldPosition.z;
			Quaternion worldRotation = transform.rotation;
			_serializedTile.WorldRotX = worldRotation.x;
			_serializedTile.WorldRotY = worldRotation.y;
			_serializedTile.WorldRotZ = worldRotation.z;
			_serializedTile.WorldRotW = worldRotation.w;
			
			return _serializedTile;
		}
		#endregion
		
		#region Loading
		public virtual void Load(SavedTile serializedTile)
		{
			if (serializedTile == null)
			{
				PrintLoadError("Trying to load null SavedTile");
				return;
			}
			
			if (_tile == null)
			{
				PrintLoadError("Cannot load data into a null tile");
				return;
			}
			
			// Only the name and visibility are copied into this serializer's own record. Its
			// position fields are rewritten by the next Save.
			if (_serializedTile == null)
			{
				_serializedTile = new SavedTile();
			}
			
			// Load tile
			_serializedTile.Name = serializedTile.Name;
			_serializedTile.Visible = serializedTile.Visible;

			// Reveal tile if saved state is visible
			Transform trans = transform;
			trans.position = new Vector3(serializedTile.WorldPosX, serializedTile.WorldPosY, serializedTile.WorldPosZ);
			trans.rotation = new Quaternion(serializedTile.WorldRotX, serializedTile.WorldRotY, serializedTile.WorldRotZ, serializedTile.WorldRotW);
			// Reveal is passed notify false, so OnReveal overrides do not fire when a tile is
			// restored.
			if (serializedTile.Visible)
			{
				_tile.Reveal(false, false);
			}
			else
			{
				_tile.Hide(false);
			}
		}
		#endregion
		
	}
}
