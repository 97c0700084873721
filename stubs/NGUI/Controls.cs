// Stand-in for NGUI's controls (UIButton, UIToggle, UIProgressBar, UIPopupList, UIInput, UIEventTrigger; the library cannot be had here): they hold their value and run their EventDelegate lists when the host clicks or changes them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mIsEnabled = true;

	/// <summary>A disabled button ignores clicks; its collider, when it has one, follows.</summary>
	public virtual bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();

	/// <summary>Toggles of the same non-zero group act as radio buttons.</summary>
	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;
	[NonSerialized] bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) { startsActive = value; mIsActive = value; }
			Set(value);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			mIsActive = false;
			if (startsActive) Set(true, false);
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	public void Set(bool state) { Set(state, true); }

	public void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;

		// A grouped toggle cannot be switched off by itself unless the group may have none on.
		if (group != 0 && !state && !optionCanBeNone && !HasOtherActive()) return;

		mIsActive = state;

		if (state && group != 0)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != this && other != null && other.group == group && other.mIsActive)
				{
					other.mStarted = true;
					other.mIsActive = false;
					other.Notify();
				}
			}
		}
		if (notify) Notify();
	}

	bool HasOtherActive()
	{
		foreach (UIToggle t in list) if (t != this && t != null && t.group == group && t.mIsActive) return true;
		return false;
	}

	void Notify() { EventDelegate.Execute(onChange); }
}

public class UIProgressBar : MonoBehaviour
{
	/// <summary>0 = continuous; otherwise the value snaps to this many steps.</summary>
	public int numberOfSteps = 0;

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mSelectedItem;
	[NonSerialized] protected bool mIsOpen;

	/// <summary>The chosen item; setting a new one runs onChange.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set { Set(value, true); }
	}

	/// <summary>The itemData entry of the chosen item.</summary>
	public object data
	{
		get
		{
			int index = items.IndexOf(mSelectedItem);
			return (index > -1 && itemData != null && index < itemData.Count) ? itemData[index] : null;
		}
	}

	public bool isOpen { get { return mIsOpen; } }

	public void Set(string value, bool notify)
	{
		if (mSelectedItem == value) return;
		mSelectedItem = value;
		if (notify && mSelectedItem != null) EventDelegate.Execute(onChange);
	}

	public virtual void Show() { if (enabled && items.Count > 0) mIsOpen = true; }

	public virtual void Close() { mIsOpen = false; }

	/// <summary>Whether the item at this index may be chosen from the open list.</summary>
	protected virtual bool IsSelectable(int index) { return true; }

	/// <summary>The host picks an item, as a click in the open list would: refused for an unknown or unselectable item; the list closes.</summary>
	public bool Choose(string item)
	{
		int index = items.IndexOf(item);
		if (index < 0 || !IsSelectable(index)) return false;
		value = item;
		Close();
		return true;
	}

	void OnClick()
	{
		if (!enabled) return;
		if (mIsOpen) Close(); else Show();
	}
}

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, Password }

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) { if (selection != this) { if (selection != null) NGUIMessage.Send(selection.gameObject, "OnSelect", false); selection = this; NGUIMessage.Send(gameObject, "OnSelect", true); } }
			else if (selection == this) { selection = null; NGUIMessage.Send(gameObject, "OnSelect", false); }
		}
	}

	public void Set(string val, bool notify)
	{
		val = val ?? "";
		if (mValue == val) return;
		mValue = val;
		UpdateLabel();
		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	/// <summary>Shows the value on the label: masked for a password.</summary>
	public void UpdateLabel()
	{
		if (label == null) return;
		label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
	}

	/// <summary>Submits the value as the Enter key would: runs onSubmit, or sends OnSubmit when the list is empty.</summary>
	public void Submit()
	{
		if (current != null) return;
		current = this;
		try
		{
			if (EventDelegate.IsValid(onSubmit)) EventDelegate.Execute(onSubmit);
			else NGUIMessage.Send(gameObject, "OnSubmit");
		}
		finally { current = null; }
	}

	void OnClick() { if (enabled) isSelected = true; }

	void OnDisable() { if (selection == this) selection = null; }
}

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}

	void OnClick() { Run(onClick); }
}
