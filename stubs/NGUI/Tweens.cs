// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenRotation; the library cannot be had here): they move over the engine's simulated time, reach their target and run onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// Only four methods exist in this stub, unlike NGUI, whose UITweener.Method also has BounceIn
	/// and BounceOut.
	/// </summary>
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] bool mStarted = false;
	[NonSerialized] float mDelayLeft = 0f;
	[NonSerialized] float mFactor = 0f;
	[NonSerialized] float mDirection = 1f;

	/// <summary>How far along the tween is, 0 (from) to 1 (to).</summary>
	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	public float amountPerDelta
	{
		get { return duration > 0f ? mDirection / duration : mDirection * 1000f; }
	}

	protected void Start() { Update(); }

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
			delta = 0f;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}
		Advance(delta);
	}

	void Advance(float delta)
	{
		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDirection = -mDirection; }
		}

		if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			// Listeners run here without any UITweener.current being set, unlike NGUI, which
			// points UITweener.current at the finishing tweener while onFinished runs.
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the tween at the given factor, shaped by the method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
			case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
			case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
		}
		// The eased value goes straight to OnUpdate in this stub, unlike NGUI, which first passes
		// it through the tweener's animationCurve.
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void SetOnFinished(EventDelegate.Callback del)
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		EventDelegate.Set(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del)
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		EventDelegate.Set(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		EventDelegate.Add(onFinished, del);
	}

	public void AddOnFinished(EventDelegate del)
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		if (onFinished != null) onFinished.Remove(del);
	}

	/// <summary>Plays toward 'to' (true) or back toward 'from' (false), from where the tween now is.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Goes back to the start of the current direction (factor 0 forward, 1 reversed) and applies it; the delay will run again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public virtual void SetStartToCurrentValue() { }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[NonSerialized] float mValue = 1f;

	/// <summary>The alpha of the UIRect (widget or panel) on this object.</summary>
	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : mValue;
		}
		set
		{
			mValue = value;
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public override void SetStartToCurrentValue() { from = value; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	/// <summary>The object's position (world or local as worldSpace says).</summary>
	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public override void SetStartToCurrentValue() { from = value; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public override void SetStartToCurrentValue() { from = value; }
}

public class TweenRotation : UITweener
{
	/// <summary>Euler angles.</summary>
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor)));
	}

	public override void SetStartToCurrentValue() { from = value.eulerAngles; }
}
