// Stand-in for Unity's Transform: hierarchy, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a parent chain with local position, rotation and scale, and derives world values by
	/// walking up it; lookups on a placeholder object create missing children instead of failing.
	/// </summary>
	public enum Space
	{
		World,
		Self
	}

	public sealed class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentField;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (parentField != null)
			{
				parentField.children.Remove(this);
			}
			parentField = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Refresh(go);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root { get { return parentField == null ? this : parentField.root; } }
		public int childCount { get { return Children(-1).Count; } }

		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 lossyScale { get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); } }

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentField == null ? local : parentField.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = parentField == null ? p : parentField.InverseTransformPoint(p);
			Vector3 r = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(Div(r.x, localScale.x), Div(r.y, localScale.y), Div(r.z, localScale.z));
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z, Space.Self); }

		public void Rotate(float x, float y, float z) { Rotate(x, y, z, Space.Self); }

		public void Rotate(float x, float y, float z, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(x, y, z);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(d, worldUp);
			}
		}

		// Children still alive, growing a placeholder's list up to index i.
		List<Transform> Children(int i)
		{
			children.RemoveAll(c => c.destroyed || c.go.destroyed);
			while (go.placeholder && i >= children.Count)
			{
				Engine.MakePlaceholder("child" + children.Count, this, go.placeholderDepth);
			}
			return children;
		}

		/// <summary>
		/// Unity throws for an index out of range, but here a placeholder first grows its children
		/// up to that index.
		/// </summary>
		public Transform GetChild(int index) { return Children(index)[index]; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.Children(-1))
				{
					if (c.go.name == part)
					{
						next = c;
						break;
					}
				}
				// Unity's Find gives null for a missing child, but here a placeholder makes that
				// child on demand.
				if (next == null && t.go.placeholder)
				{
					next = Engine.MakePlaceholder(part, t, t.go.placeholderDepth).transform;
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return Children(-1).ToArray().GetEnumerator(); }
	}
}
