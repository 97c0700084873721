using UnityEngine;

namespace FENVIBEX.Common
{
	public static class CameraAlignment
	{
		/// <summary>Turns the transform to face the main camera's view plane.</summary>
		public static void AlignToViewPlane(Transform target)
		{
			Camera camera = Camera.main;
			if (target != null && camera != null)
			{
				target.rotation = camera.transform.rotation;
			}
		}
	}
}
