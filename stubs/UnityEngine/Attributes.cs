// Stand-in for the engine's attributes (serialization and inspector hints): markers only, read by the Resources/JsonUtility loaders where they matter.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, Inherited = true, AllowMultiple = false)] public abstract class PropertyAttribute : Attribute { protected PropertyAttribute() { } }
	/// <summary>
	/// The header text is ignored here; Unity stores it in a public header field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { }
	/// <summary>
	/// Min and max are ignored here; Unity's RangeAttribute stores them in public min and max
	/// fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, Inherited = false)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.Assertions
{
	// Named only by the game's `using UnityEngine.Assertions;` lines; a namespace needs a type to exist.
	public static class Assert { }
}
