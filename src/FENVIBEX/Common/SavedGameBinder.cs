using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Lets BinaryFormatter build only the types a saved game is made of: the game's own types,
	/// primitives and strings, and arrays, lists and dictionaries of those. Any other type named in
	/// a save file stops the read with a SerializationException.
	/// </summary>
	public class SavedGameBinder : SerializationBinder
	{
		static readonly HashSet<Type> s_genericTypes = new HashSet<Type>
		{
			typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
			typeof(EqualityComparer<>).Assembly.GetType("System.Collections.Generic.GenericEqualityComparer`1"),
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsSavedType(type))
			{
				throw new SerializationException("A saved game may not hold the type " + typeName);
			}
			return type;
		}

		static bool IsSavedType(Type type)
		{
			if (type.IsArray)
			{
				return IsSavedType(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				return s_genericTypes.Contains(type.GetGenericTypeDefinition()) && Array.TrueForAll(type.GetGenericArguments(), IsSavedType);
			}
			return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(SavedGameBinder).Assembly;
		}
	}
}
