// Stand-in for PlayMaker's variables, events and variable sets (the library cannot be had here): values held and found by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>A named value of an FSM. A variable with a name is shared by every action that refers to it.</summary>
	[Serializable]
	public abstract class NamedVariable
	{
		protected string name = "";
		protected bool useVariable;

		protected NamedVariable() { }
		protected NamedVariable(string name)
		{
			this.name = name ?? "";
			useVariable = !string.IsNullOrEmpty(name);
		}

		public string Name { get { return name; } set { name = value ?? ""; } }
		public bool UseVariable { get { return useVariable; } set { useVariable = value; } }
		/// <summary>A variable field marked "None": it uses a variable but names none.</summary>
		public bool IsNone { get { return useVariable && string.IsNullOrEmpty(name); } }
		public bool UsesVariable { get { return useVariable && !string.IsNullOrEmpty(name); } }

		/// <summary>The value, untyped; used by copies, overrides and the JSON loader.</summary>
		public abstract object RawValue { get; set; }
		public abstract Type ValueType { get; }
		public abstract NamedVariable Clone();

		public override string ToString() { return RawValue == null ? "" : RawValue.ToString(); }
	}

	[Serializable]
	public class FsmInt : NamedVariable
	{
		private int value;
		public FsmInt() { }
		public FsmInt(string name) : base(name) { }
		public FsmInt(FsmInt source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public int Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = Convert.ToInt32(value); } }
		public override Type ValueType { get { return typeof(int); } }
		public override NamedVariable Clone() { return new FsmInt(this); }
		public static implicit operator FsmInt(int value) { return new FsmInt { value = value }; }
	}

	[Serializable]
	public class FsmBool : NamedVariable
	{
		private bool value;
		public FsmBool() { }
		public FsmBool(string name) : base(name) { }
		public FsmBool(FsmBool source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public bool Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = Convert.ToBoolean(value); } }
		public override Type ValueType { get { return typeof(bool); } }
		public override NamedVariable Clone() { return new FsmBool(this); }
		public static implicit operator FsmBool(bool value) { return new FsmBool { value = value }; }
	}

	[Serializable]
	public class FsmFloat : NamedVariable
	{
		private float value;
		public FsmFloat() { }
		public FsmFloat(FsmFloat source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public float Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = Convert.ToSingle(value); } }
		public override Type ValueType { get { return typeof(float); } }
		public override NamedVariable Clone() { return new FsmFloat(this); }
		public static implicit operator FsmFloat(float value) { return new FsmFloat { value = value }; }
	}

	[Serializable]
	public class FsmString : NamedVariable
	{
		private string value = "";
		public FsmString() { }
		public FsmString(FsmString source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public string Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = value == null ? null : value.ToString(); } }
		public override Type ValueType { get { return typeof(string); } }
		public override NamedVariable Clone() { return new FsmString(this); }
	}

	[Serializable]
	public class FsmGameObject : NamedVariable
	{
		private GameObject value;
		public FsmGameObject() { }
		public FsmGameObject(FsmGameObject source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public GameObject Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = value as GameObject; } }
		public override Type ValueType { get { return typeof(GameObject); } }
		public override NamedVariable Clone() { return new FsmGameObject(this); }
		public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { value = value }; }
	}

	[Serializable]
	public class FsmObject : NamedVariable
	{
		private UnityEngine.Object value;
		private Type objectType = typeof(UnityEngine.Object);
		public FsmObject() { }
		public FsmObject(FsmObject source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; objectType = source.objectType; } }
		public UnityEngine.Object Value { get { return value; } set { this.value = value; } }
		/// <summary>The type of object the variable is meant to hold.</summary>
		public Type ObjectType { get { return objectType; } set { objectType = value ?? typeof(UnityEngine.Object); } }
		public override object RawValue { get { return value; } set { this.value = value as UnityEngine.Object; } }
		public override Type ValueType { get { return objectType; } }
		public override NamedVariable Clone() { return new FsmObject(this); }
	}

	[Serializable]
	public class FsmVector3 : NamedVariable
	{
		private Vector3 value;
		public FsmVector3() { }
		public FsmVector3(FsmVector3 source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public Vector3 Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = value is Vector3 ? (Vector3)value : default(Vector3); } }
		public override Type ValueType { get { return typeof(Vector3); } }
		public override NamedVariable Clone() { return new FsmVector3(this); }
	}

	[Serializable]
	public class FsmColor : NamedVariable
	{
		private Color value;
		public FsmColor() { }
		public FsmColor(FsmColor source) { if (source != null) { name = source.name; useVariable = source.useVariable; value = source.value; } }
		public Color Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = value is Color ? (Color)value : default(Color); } }
		public override Type ValueType { get { return typeof(Color); } }
		public override NamedVariable Clone() { return new FsmColor(this); }
		public static implicit operator FsmColor(Color value) { return new FsmColor { value = value }; }
	}

	/// <summary>
	/// An event that drives transitions. Events are matched by name; GetFsmEvent keeps one shared
	/// instance per name.
	/// </summary>
	[Serializable]
	public class FsmEvent
	{
		private static readonly Dictionary<string, FsmEvent> s_events = new Dictionary<string, FsmEvent>();

		public string Name { get; set; }

		public FsmEvent(string name) { Name = name ?? ""; }

		/// <summary>The event fired when every action of a state has finished.</summary>
		public static FsmEvent Finished { get { return GetFsmEvent("FINISHED"); } }

		/// <summary>Finds the event with this name, making it the first time it is asked for.</summary>
		public static FsmEvent GetFsmEvent(string name)
		{
			if (name == null)
			{
				return null;
			}
			FsmEvent found;
			if (!s_events.TryGetValue(name, out found))
			{
				found = new FsmEvent(name);
				s_events[name] = found;
			}
			return found;
		}

		public override string ToString() { return Name; }
	}

	/// <summary>Which game object an action works on: its owner or a given one.</summary>
	[Serializable]
	public class FsmOwnerDefault
	{
		/// <summary>
		/// Only UseOwner is defined here. PlayMaker's own enum also has SpecifyGameObject, so this
		/// stub has no option value that points an action at the GameObject field below.
		/// </summary>
		public enum OwnerDefaultOption { UseOwner }
		public OwnerDefaultOption OwnerOption;
		public FsmGameObject GameObject;
	}

	/// <summary>Where an event is sent: this FSM, a game object's FSMs, a named FSM, or every FSM.</summary>
	[Serializable]
	public class FsmEventTarget
	{
		public enum EventTarget
		{
			Self,
			GameObject,
			GameObjectFSM,
			FSMComponent,
			BroadcastAll,
			HostFSM,
			SubFSMs,
		}

		public EventTarget target;
		public FsmBool excludeSelf = false;
		public FsmOwnerDefault gameObject;
		public FsmString fsmName;
		public FsmBool sendToChildren = false;
		public PlayMakerFSM fsmComponent;
	}

	/// <summary>A set of variables of each kind, found by name.</summary>
	[Serializable]
	public class FsmVariables
	{
		private FsmInt[] intVariables = new FsmInt[0];
		private FsmBool[] boolVariables = new FsmBool[0];
		private FsmFloat[] floatVariables = new FsmFloat[0];
		private FsmString[] stringVariables = new FsmString[0];
		private FsmGameObject[] gameObjectVariables = new FsmGameObject[0];
		private FsmObject[] objectVariables = new FsmObject[0];
		private FsmVector3[] vector3Variables = new FsmVector3[0];
		private FsmColor[] colorVariables = new FsmColor[0];

		/// <summary>The variables of PlayMakerGlobals, shared by every FSM.</summary>
		public static FsmVariables GlobalVariables { get { return PlayMakerGlobals.Instance.Variables; } }

		/// <summary>
		/// Only the int, bool and string arrays are exposed here. PlayMaker's FsmVariables also has
		/// properties for its other kinds, such as FloatVariables and GameObjectVariables.
		/// </summary>
		public FsmInt[] IntVariables { get { return intVariables; } }
		public FsmBool[] BoolVariables { get { return boolVariables; } }
		public FsmString[] StringVariables { get { return stringVariables; } }

		/// <summary>Every variable of every kind.</summary>
		public IEnumerable<NamedVariable> GetAllNamedVariables()
		{
			foreach (var v in intVariables) yield return v;
			foreach (var v in boolVariables) yield return v;
			foreach (var v in floatVariables) yield return v;
			foreach (var v in stringVariables) yield return v;
			foreach (var v in gameObjectVariables) yield return v;
			foreach (var v in objectVariables) yield return v;
			foreach (var v in vector3Variables) yield return v;
			foreach (var v in colorVariables) yield return v;
		}

		/// <summary>Finds a variable of any kind by name.</summary>
		public NamedVariable GetVariable(string name)
		{
			foreach (var v in GetAllNamedVariables())
			{
				if (v != null && v.Name == name) return v;
			}
			return null;
		}

		/// <summary>Adds a variable to the array of its kind and gives it back.</summary>
		public T AddVariable<T>(T variable) where T : NamedVariable
		{
			if (variable == null) return null;
			variable.UseVariable = true;
			NamedVariable v = variable;
			// Only these eight kinds are kept. PlayMaker has further variable kinds, such as
			// FsmVector2, FsmRect and FsmQuaternion, which have no class or array in this stub.
			if (v is FsmInt) intVariables = Append(intVariables, (FsmInt)v);
			else if (v is FsmBool) boolVariables = Append(boolVariables, (FsmBool)v);
			else if (v is FsmFloat) floatVariables = Append(floatVariables, (FsmFloat)v);
			else if (v is FsmString) stringVariables = Append(stringVariables, (FsmString)v);
			else if (v is FsmGameObject) gameObjectVariables = Append(gameObjectVariables, (FsmGameObject)v);
			else if (v is FsmObject) objectVariables = Append(objectVariables, (FsmObject)v);
			else if (v is FsmVector3) vector3Variables = Append(vector3Variables, (FsmVector3)v);
			else if (v is FsmColor) colorVariables = Append(colorVariables, (FsmColor)v);
			else throw new ArgumentException("Unknown variable type " + v.GetType().Name);
			return variable;
		}

		private static T[] Append<T>(T[] array, T item)
		{
			T[] result = new T[array.Length + 1];
			Array.Copy(array, result, array.Length);
			result[array.Length] = item;
			return result;
		}

		private static T Find<T>(T[] array, string name) where T : NamedVariable
		{
			if (array == null || name == null) return null;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] != null && array[i].Name == name) return array[i];
			}
			return null;
		}

		/// <summary>Get* finds the variable, or adds one of that name so later look-ups share it.</summary>
		private T Get<T>(T[] array, string name) where T : NamedVariable, new()
		{
			T found = Find(array, name);
			if (found != null) return found;
			T made = new T();
			made.Name = name;
			return AddVariable(made);
		}

		/// <summary>
		/// Lookups by name exist here only for int, bool, string and object, and Get only for int
		/// and bool. PlayMaker's FsmVariables also has them for floats, game objects and its other
		/// kinds.
		/// </summary>
		public FsmInt FindFsmInt(string name) { return Find(intVariables, name); }
		public FsmBool FindFsmBool(string name) { return Find(boolVariables, name); }
		public FsmString FindFsmString(string name) { return Find(stringVariables, name); }
		public FsmObject FindFsmObject(string name) { return Find(objectVariables, name); }

		public FsmInt GetFsmInt(string name) { return Get(intVariables, name); }
		public FsmBool GetFsmBool(string name) { return Get(boolVariables, name); }
	}
}
