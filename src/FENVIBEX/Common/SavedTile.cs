using System;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Saved tile.
	/// </summary>
	[Serializable]
	public class SavedTile
	{
		/// <summary>
		/// Name is rebuilt from the scene path at runtime, so it is excluded from serialization.
		/// </summary>
		[NonSerialized]
		public string Name;
		public bool Visible;

		public float WorldPosX;		// Tile world position
		public float WorldPosY;
		public float WorldPosZ;
		/// <summary>
		/// Stored as raw quaternion components rather than Euler angles, so a round trip reproduces
		/// the exact rotation.
		/// </summary>
		public float WorldRotX;		// Tile world Quaternion rotation
		public float WorldRotY;
		public float WorldRotZ;
		public float WorldRotW;
		
		public SavedTile()
		{
		}
	}
}
