// Stand-in for PlayMaker's editor attributes (the library cannot be had here): they only carry their values.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>How the editor shows a field; kept for the attributes that name it.</summary>
	public enum UIHint
	{
		None,
		Variable,
		FsmEvent,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public string Category { get; private set; }
		public ActionCategoryAttribute(string category) { Category = category; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class TooltipAttribute : Attribute
	{
		public string Text { get; private set; }
		public TooltipAttribute(string text) { Text = text; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public Type Type0 { get; private set; }
		public CheckForComponentAttribute(Type type0) { Type0 = type0; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NoteAttribute : Attribute
	{
		public string Text { get; private set; }
		public NoteAttribute(string text) { Text = text; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHint Hint { get; private set; }
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HasFloatSliderAttribute : Attribute
	{
		public float MinValue { get; private set; }
		public float MaxValue { get; private set; }
		public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ActionSectionAttribute : Attribute
	{
		public string Section { get; private set; }
		public ActionSectionAttribute(string section) { Section = section; }
	}
}
