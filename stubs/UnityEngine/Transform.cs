// Stand-in for the engine's Transform and RectTransform: a real hierarchy with local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected internal Transform() { }

		internal static RectTransform UpgradeToRect(GameObject go)
		{
			Transform old = go.m_Transform;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			rt.m_Parent = old.m_Parent;
			rt.m_Children = old.m_Children;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			foreach (Transform c in rt.m_Children) c.m_Parent = rt;
			if (rt.m_Parent != null) { int i = rt.m_Parent.m_Children.IndexOf(old); rt.m_Parent.m_Children[i] = rt; }
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
				m_GameObject.m_Scene = p.root.m_GameObject.m_Scene;
			}
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			bool nowActive = m_GameObject.activeInHierarchy;
			if (wasActive != nowActive) Engine.OnHierarchyActiveChanged(m_GameObject, nowActive);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 InverseTransformVector(Vector3 v) { Vector3 l = Quaternion.Inverse(rotation) * v; Vector3 s = lossyScale; return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z)); }

		public void Rotate(Vector3 euler) { localRotation = m_LocalRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public Transform Find(string n)
		{
			if (n == null) return null;
			string[] parts = n.Split('/');
			Transform cur = this;
			foreach (string part in parts)
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur.m_Children) if (c.m_GameObject.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> l = m_Parent.m_Children; l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsLastSibling() { if (m_Parent != null) SetSiblingIndex(m_Parent.m_Children.Count); }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0 }

		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>Size of the rect; a change sends OnRectTransformDimensionsChange to the object's behaviours.</summary>
		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set
			{
				if (m_SizeDelta == value) return;
				m_SizeDelta = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy)
					foreach (Component c in m_GameObject.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Engine.CallMessage(mb, "OnRectTransformDimensionsChange");
			}
		}

		public RectTransform() { }

		/// <summary>
		/// anchoredPosition is read and written straight as localPosition. In Unity it is measured
		/// from the anchor reference point, so the two agree only when that point lies on the
		/// parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		/// <summary>
		/// The size comes from sizeDelta alone. This matches Unity only when anchorMin equals
		/// anchorMax, because Unity adds the span of the parent's rect between the anchors. The
		/// offsetMin and offsetMax below likewise ignore the anchors.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 off = value - offsetMin; sizeDelta -= off; anchoredPosition += Vector2.Scale(off, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 off = value - offsetMax; sizeDelta += off; anchoredPosition += Vector2.Scale(off, pivot); }
		}
		/// <summary>
		/// The size is written straight into sizeDelta. That equals Unity's result only when the
		/// anchors on that axis coincide.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size);
		}
	}
}
