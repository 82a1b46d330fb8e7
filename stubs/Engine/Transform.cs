// Stand-in for the engine's Transform (UnityEngine): the hierarchy (parent, ordered children, FindChild by
// name or "a/b" path) and local position / rotation / scale, composed through the parents into world values
// (position = parent.position + parent.rotation * Scale(parent.lossyScale, localPosition)). Setting parent
// (or SetParent) keeps the world position, rotation and scale, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParentInternal(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParentInternal(parent, true);
		}

		// worldPositionStays false keeps the local values instead (stand-ins' own use).
		void SetParentInternal(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent != null && newParent.m_destroyed)
				newParent = null;
			if (ReferenceEquals(newParent, m_parent))
				return;
			for (Transform t = newParent; (object)t != null; t = t.m_parent) {
				if (ReferenceEquals(t, this)) {
					Debug.LogError("Cannot make '" + name + "' a child of itself or of one of its children.");
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if ((object)m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = newParent;
			if ((object)newParent != null)
				newParent.m_children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = (object)newParent == null ? new Vector3(1f, 1f, 1f) : newParent.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if ((object)m_gameObject != null)
				m_gameObject.RefreshTree();
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		// A direct child by name, or a descendant by path "a/b" (inactive ones included).
		public Transform FindChild(string name)
		{
			if (name == null)
				return null;
			return FindPath(this, name.Split('/'), 0);
		}

		static Transform FindPath(Transform from, string[] parts, int index)
		{
			if (index == parts.Length)
				return from;
			string part = parts[index];
			if (part.Length == 0)
				return FindPath(from, parts, index + 1);
			List<Transform> children = from.m_children;
			for (int i = 0; i < children.Count; i++) {
				Transform c = children[i];
				if (c.name != part)
					continue;
				Transform found = FindPath(c, parts, index + 1);
				if ((object)found != null)
					return found;
			}
			return null;
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get
			{
				if ((object)m_parent == null)
					return m_localPosition;
				return m_parent.TransformPoint(m_localPosition);
			}
			set
			{
				if ((object)m_parent == null)
					m_localPosition = value;
				else
					m_localPosition = m_parent.InverseTransformPoint(value);
			}
		}

		public Quaternion rotation
		{
			get
			{
				if ((object)m_parent == null)
					return m_localRotation;
				return m_parent.rotation * m_localRotation;
			}
			set
			{
				if ((object)m_parent == null)
					m_localRotation = value;
				else
					m_localRotation = Quaternion.Inverse(m_parent.rotation) * value;
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		/// <summary>
		/// This property is internal in this stub but public in the engine. Here it is the product,
		/// axis by axis, of the local scales up the parent chain. The engine derives it from the
		/// world matrix, so the two differ under rotated parents with non-uniform scale.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				if ((object)m_parent == null)
					return m_localScale;
				Vector3 p = m_parent.lossyScale;
				return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
			}
		}

		public Vector3 forward
		{
			get { return rotation * new Vector3(0f, 0f, 1f); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		public Vector3 up
		{
			get { return rotation * new Vector3(0f, 1f, 0f); }
		}

		// Turns the forward axis towards the point (world up stays up).
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1E-12f)
				return;
			rotation = Quaternion.LookRotation(dir);
		}

		// Local point of this transform -> world point.
		Vector3 TransformPoint(Vector3 local)
		{
			// TransformPoint and InverseTransformPoint are private in this stub, whereas the
			// engine's Transform exposes both as public methods.
			Vector3 s = lossyScale;
			return position + rotation * new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
		}

		// World point -> local point of this transform.
		Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (world - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
