using UnityEngine;

public static class UITools
{
	/// <summary>True when the screen is taller than it is wide.</summary>
	public static bool IsPortrait
	{
		get { return Screen.height > Screen.width; }
	}
}
