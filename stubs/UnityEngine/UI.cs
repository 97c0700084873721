// Stand-in for uGUI (UnityEngine.UI, UnityEngine.EventSystems) and UnityEngine.Video: components holding their state; a Button's onClick and a Toggle's onValueChanged run their listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }
		// Called by hosts (and by RectTransform changes of callers) when the size of the rect changes.
		protected virtual void OnRectTransformDimensionsChange() { }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour
	{
		protected Graphic() { }
		public virtual Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic
	{
		protected MaskableGraphic() { }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public Selectable() { }
		bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public virtual bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		/// <summary>What a click does: runs onClick when the button is active and interactable.</summary>
		public void Press() { if (IsInteractable()) m_OnClick.Invoke(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();
		internal void NotifyOn(Toggle t) { foreach (Toggle o in m_Toggles.ToArray()) if (o != t && o.isOn) o.isOn = false; }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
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
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio { get; set; } = 1f;
	}
}

namespace UnityEngine.Video
{
	/// <summary>Plays nothing: no member of it is called.</summary>
	public sealed class VideoPlayer : Behaviour
	{
	}
}
