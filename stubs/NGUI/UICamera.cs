// Stand-in for NGUI's UICamera (the library cannot be had here): the host clicks, presses, drags and hovers GameObjects; handlers get NGUI's messages and read the static touch state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public GameObject dragged;
		public bool dragStarted;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static List<UICamera> list = new List<UICamera>();

	public static MouseOrTouch currentTouch;
	/// <summary>-1 for the mouse's left button, as NGUI numbers it.</summary>
	public static int currentTouchID = -100;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static GameObject fallThrough;
	/// <summary>The touches now pressed.</summary>
	public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();
	/// <summary>Drag distance in pixels past which a BasedOnDelta press no longer counts as a click.</summary>
	public static float mouseClickThreshold = 10f;

	static GameObject mHover;
	static MouseOrTouch mMouse = new MouseOrTouch();

	/// <summary>The object under the pointer (the host sets it with Hover, Press, Click or DragOver).</summary>
	public static GameObject hoveredObject
	{
		get { return mHover; }
		set { mHover = value; }
	}

	/// <summary>True while the pointer is over a UI object.</summary>
	public static bool isOverUI
	{
		get { return mHover != null && mHover != fallThrough; }
	}

	/// <summary>The camera that is sending events: the first UICamera's Camera, or the main camera.</summary>
	public static Camera currentCamera
	{
		get
		{
			foreach (UICamera uc in list)
			{
				if (uc == null) continue;
				Camera cam = uc.GetComponent<Camera>();
				if (cam != null) return cam;
			}
			return Camera.main;
		}
	}

	public static Camera mainCamera { get { return currentCamera; } }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>True when a UI object is under the screen position; the host decides what is under it through Hover.</summary>
	public static bool Raycast(Vector3 inPos) { return isOverUI; }

	/// <summary>Sends the message to every enabled MonoBehaviour of the object.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		if (obj == null) NGUIMessage.Send(go, funcName);
		else NGUIMessage.Send(go, funcName, obj);
	}

	static MouseOrTouch Begin(GameObject go)
	{
		currentTouchID = -1;
		currentTouch = mMouse;
		return mMouse;
	}

	static void End() { currentTouch = null; currentTouchID = -100; }

	/// <summary>Moves the pointer over the object (null: over nothing); sends OnHover(false) to the old one and OnHover(true) to the new.</summary>
	public static void Hover(GameObject go)
	{
		if (mHover == go) return;
		GameObject prev = mHover;
		mHover = go;
		if (prev != null) Notify(prev, "OnHover", false);
		if (go != null) Notify(go, "OnHover", true);
	}

	/// <summary>Presses (true) or releases (false) the pointer on the object (null: on empty space, which goes to fallThrough as in NGUI). Release also ends a drag (OnDragEnd to the dragged object).</summary>
	public static void Press(GameObject go, bool pressed)
	{
		if (go == null) go = fallThrough;
		MouseOrTouch touch = Begin(go);
		try
		{
			if (pressed)
			{
				mHover = go;
				touch.pressed = go;
				touch.dragged = null;
				touch.dragStarted = false;
				touch.delta = Vector2.zero;
				touch.totalDelta = Vector2.zero;
				touch.clickNotification = ClickNotification.Always;
				Vector3 mp = Input.mousePosition;
				touch.pos = new Vector2(mp.x, mp.y);
				if (go != null) lastWorldPosition = go.transform.position;
				if (!activeTouches.Contains(touch)) activeTouches.Add(touch);
				Notify(go, "OnPress", true);
			}
			else
			{
				GameObject target = touch.pressed != null ? touch.pressed : go;
				if (touch.dragStarted && touch.dragged != null) Notify(touch.dragged, "OnDragEnd", null);
				Notify(target, "OnPress", false);
				touch.dragStarted = false;
				activeTouches.Remove(touch);
			}
		}
		finally { End(); }
	}

	/// <summary>A full click on the object: OnPress(true), OnPress(false), then OnClick unless a drag cancelled it.</summary>
	public static void Click(GameObject go)
	{
		if (go == null) return;
		Press(go, true);
		MouseOrTouch touch = mMouse;
		bool click = touch.clickNotification != ClickNotification.None;
		Press(go, false);
		if (!click) return;
		Begin(go);
		try { Notify(go, "OnClick", null); }
		finally { End(); }
	}

	/// <summary>Drags the pressed pointer by delta (screen pixels): OnDragStart the first time, then OnDrag(delta) to the pressed object.</summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		MouseOrTouch touch = Begin(go);
		try
		{
			GameObject target = go != null ? go : touch.pressed;
			touch.delta = delta;
			touch.pos += delta;
			touch.totalDelta += delta;
			if (touch.clickNotification == ClickNotification.BasedOnDelta && touch.totalDelta.magnitude > mouseClickThreshold)
				touch.clickNotification = ClickNotification.None;
			if (!touch.dragStarted)
			{
				touch.dragStarted = true;
				touch.dragged = target;
				Notify(target, "OnDragStart", null);
			}
			Notify(target, "OnDrag", delta);
		}
		finally { End(); }
	}

	/// <summary>During a drag the pointer moves over the object: the object left gets OnDragOut, the new one OnDragOver, each with the dragged object.</summary>
	public static void DragOver(GameObject go)
	{
		MouseOrTouch touch = Begin(go);
		try
		{
			GameObject prev = mHover;
			mHover = go != null ? go : fallThrough;
			if (prev != null && prev != go) Notify(prev, "OnDragOut", touch.dragged);
			if (go != null) Notify(go, "OnDragOver", touch.dragged);
		}
		finally { End(); }
	}
}
