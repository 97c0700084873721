// Stand-in for PlayMaker's editor attributes (the library cannot be had here): they take their arguments and keep nothing.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>How the editor shows a field; kept for the attributes that name it.</summary>
	public enum UIHint
	{
		Variable,
		FsmEvent,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category) { }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string text) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public CheckForComponentAttribute(Type type0) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NoteAttribute : Attribute
	{
		public NoteAttribute(string text) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHintAttribute(UIHint hint) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HasFloatSliderAttribute : Attribute
	{
		public HasFloatSliderAttribute(float minValue, float maxValue) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ActionSectionAttribute : Attribute
	{
		public ActionSectionAttribute(string section) { }
	}
}
