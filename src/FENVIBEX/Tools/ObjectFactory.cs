using UnityEngine;

/// <summary>
/// Factory class for GameObject creation.
/// </summary>
namespace FENVIBEX.Tools
{
	public static class ObjectFactory
	{
		// Create instance of a component as a child of parent
		public static T CreateObject<T>(Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale) where T : Component
		{
			// The object is named after the component type's full name.
			GameObject instance = new GameObject(typeof(T).ToString());

			// Add as a child of parent
			instance.transform.SetParent(parent);
			// These are set after parenting, so they are relative to parent; a null parent makes
			// them world values.
			instance.transform.localPosition = localPosition;
			instance.transform.localRotation = localRotation;
			instance.transform.localScale = localScale;

			return instance.AddComponent<T>();
		}
	}
}
