using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	///     Helper class used to define where on the viewport a popup is placed
	///		Allows for the placement to be easily overriden while still utilizing NodeStyle
	/// </summary>
	public struct PopupPlacement
	{
		public enum PopupCenterOn
		{
			Porthole,
			Center,
			OutsideIcon,
			InsideIcon
		}

		/// <summary>
		///     Flag used to determine how the popup should be positioned
		///		If True, the WorldPosition property will be used for the popup
		/// 	If False,the NodeEnum will be used to find the desired popup position
		/// </summary>
		public readonly bool UseWorldPosition;

		/// <summary>
		/// Chooses which reference point the popup is centred on.
		/// </summary>
		public readonly PopupCenterOn Pivot;

		// Stored in two ways, could probably be made more efficent but I did not want to disturb the current method
		// of creating item popups up that has already been established (based on node positon). This should
		// likely be revisited if performance becomes a lingering concern
		// Unlike node position, the location for this popup is stored in World Position

		public readonly Vector3 WorldPosition;

		/// <summary>
		/// WorldPosition is stored even when useWorldPosition is false; readers should check the
		/// flag before using it.
		/// </summary>
		public PopupPlacement(bool useWorldPosition, PopupCenterOn pivot, Vector3 worldPosition)
		{
			UseWorldPosition = useWorldPosition;
			Pivot = pivot;
			WorldPosition = worldPosition;
		}
	}
}
