// Stand-in for the Unity engine (UnityEngine.Transform): local pose, parent/child hierarchy and world pose computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal List<Transform> children = new List<Transform>();
		Vector3 _lp;
		Quaternion _lr = Quaternion.identity;
		Vector3 _ls = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
		public Quaternion localRotation { get { return _lr; } set { _lr = Quaternion.Usable(value); } }
		public Vector3 localScale { get { return _ls; } set { _ls = value; } }
		public Vector3 localEulerAngles { get { return _lr.eulerAngles; } set { _lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentInternal == null ? _lp : parentInternal.TransformPoint(_lp); }
			set { _lp = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentInternal == null ? _lr : parentInternal.rotation * _lr; }
			set { _lr = parentInternal == null ? Quaternion.Usable(value) : Quaternion.Usable(Quaternion.Inverse(parentInternal.rotation) * value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentInternal == null ? _ls : Vector3.Scale(parentInternal.lossyScale, _ls); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = _lp + _lr * Vector3.Scale(_ls, p);
			return parentInternal == null ? w : parentInternal.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentInternal != null) p = parentInternal.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(_lr) * (p - _lp), _ls);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (ReferenceEquals(p, parentInternal)) return;
			for (Transform a = p; a != null; a = a.parentInternal) if (ReferenceEquals(a, this)) return;
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				_ls = p == null ? ws : Div(ws, p.lossyScale);
			}
			Engine.HierarchyActiveChanged(gameObject, wasActive);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentInternal) if (t == p) return true; return false; }
		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// Rotation is in local space only; Unity's Rotate also takes a Space argument for
		/// world-space rotation.
		/// </summary>
		public void Rotate(Vector3 eulers) { localRotation = _lr * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = _lr * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		/// <summary>
		/// Moves in self space only; Unity's Translate also takes a Space or a relative Transform.
		/// </summary>
		public void Translate(Vector3 translation) { position = position + rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		internal void CopyLocalPose(Transform from) { _lp = from._lp; _lr = from._lr; _ls = from._ls; }
	}
}
