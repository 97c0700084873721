// Stand-in for uGUI (UnityEngine.UI, UnityEngine.EventSystems) and UnityEngine.Video: components holding their state; a Button's onClick and a Toggle's onValueChanged run their listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
		// Called by hosts (and by RectTransform changes of callers) when the size of the rect changes.
		protected virtual void OnRectTransformDimensionsChange() { }
		protected virtual void OnCanvasGroupChanged() { }
		internal void NotifyDimensionsChanged() { OnRectTransformDimensionsChange(); }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public Vector2 position { get; set; }
		public InputButton button { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public bool IsPointerOverGameObject() { return false; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour
	{
		protected Graphic() { }
		public virtual Color color { get; set; } = Color.white;
		public virtual bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetLayoutDirty() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
	}

	public abstract class MaskableGraphic : Graphic
	{
		protected MaskableGraphic() { }
		public bool maskable { get; set; } = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
		public Type type { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Selectable : UIBehaviour
	{
		public Selectable() { }
		bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic { get; set; }
		public virtual bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		/// <summary>What a click does: runs onClick when the button is active and interactable.</summary>
		public void Press() { if (IsInteractable()) m_OnClick.Invoke(); }
		public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		internal void Register(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
		internal void Unregister(Toggle t) { m_Toggles.Remove(t); }
		internal void NotifyOn(Toggle t) { foreach (Toggle o in m_Toggles.ToArray()) if (o != t && o.isOn) o.isOn = false; }
		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
		public void SetAllTogglesOff(bool sendCallback = true) { foreach (Toggle o in m_Toggles.ToArray()) if (sendCallback) o.isOn = false; else o.SetIsOnWithoutNotify(false); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		public ToggleGroup group
		{
			get { return m_Group; }
			set { if (m_Group != null) m_Group.Unregister(this); m_Group = value; if (m_Group != null) m_Group.Register(this); }
		}
		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }
		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (value && m_Group != null) m_Group.NotifyOn(this);
			if (notify) onValueChanged.Invoke(m_IsOn);
		}
		/// <summary>What a click does: flips the toggle when interactable.</summary>
		public void Press() { if (IsInteractable()) isOn = !isOn; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float m_Value;
		public float minValue { get; set; } = 0f;
		public float maxValue { get; set; } = 1f;
		public bool wholeNumbers { get; set; }
		public SliderEvent onValueChanged = new SliderEvent();
		public float value
		{
			get { return m_Value; }
			set { float v = Mathf.Clamp(value, minValue, maxValue); if (wholeNumbers) v = Mathf.Round(v); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
		}
		public void SetValueWithoutNotify(float v) { m_Value = Mathf.Clamp(v, minValue, maxValue); }
	}

	public class Scrollbar : Selectable
	{
		public float value { get; set; }
		public float size { get; set; } = 1f;
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 m_Normalized = new Vector2(0, 1);
		public Vector2 normalizedPosition { get { return m_Normalized; } set { m_Normalized = value; onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get { return m_Normalized.x; } set { normalizedPosition = new Vector2(value, m_Normalized.y); } }
		public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
		public Vector2 velocity { get; set; }
		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
		public AspectMode aspectMode { get; set; }
		public float aspectRatio { get; set; } = 1f;
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public float matchWidthOrHeight { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
		public float preferredWidth { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}

namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip = 0, Url = 1 }

	public class VideoClip : Object { public double length { get; set; } }

	/// <summary>Plays nothing: holds its settings; "plays" for the clip length in simulated time.</summary>
	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;
		public event EventHandler started;
		public VideoClip clip { get; set; }
		public string url { get; set; }
		public VideoSource source { get; set; }
		public bool isLooping { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }
		public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
		public void Play() { isPrepared = true; isPlaying = true; started?.Invoke(this); }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; time = 0; }
		/// <summary>Host side: the clip reached its end.</summary>
		public void SimulateEnd() { if (!isLooping) isPlaying = false; loopPointReached?.Invoke(this); }
	}
}
