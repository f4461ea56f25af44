// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): hierarchy and position/rotation/scale (world = parent * local). Written from the game's calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public bool hasChanged { get; set; } = true;

		// ---- hierarchy ----

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this);
			else if (go.sceneData != null) go.sceneData.roots.Remove(go);
			if (p != null)
			{
				Attach(p);
				go.SetSceneRecursive(p.go.sceneData);
			}
			else
			{
				_parent = null;
				if (go.sceneData != null) go.sceneData.roots.Add(go);
			}
			if (worldPositionStays) { position = wp; rotation = wr; SetWorldScale(ws); }
			MarkChanged();
			bool now = go.activeInHierarchy;
			if (was != now) { if (now) Life.ActivateTree(go); else Life.DeactivateTree(go); }
		}

		internal void Attach(Transform p) { _parent = p; p.children.Add(this); }

		public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException. Unity throws a
		/// UnityException for an out-of-bounds child.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		// A direct child by name, or a path "a/b/c" below this transform (inactive children count).
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.go._name == part);
				if (t == null) return null;
			}
			return t;
		}

		// Children by index, as Unity's enumerator does (a child removed while enumerating shifts the rest).
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}

		// ---- position, rotation, scale ----

		internal virtual Vector3 GetLocalPosition() { return lp; }
		internal virtual void SetLocalPosition(Vector3 v) { lp = v; }

		public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); MarkChanged(); } }
		public Vector3 position
		{
			get { return _parent == null ? GetLocalPosition() : _parent.TransformPoint(GetLocalPosition()); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion localRotation { get { return lr; } set { lr = value; MarkChanged(); } }
		public Quaternion rotation
		{
			get { return _parent == null ? lr : _parent.rotation * lr; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; MarkChanged(); } }
		public Vector3 lossyScale { get { return _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls); } }

		internal void SetWorldScale(Vector3 ws)
		{
			if (_parent == null) { localScale = ws; return; }
			var p = _parent.lossyScale;
			localScale = new Vector3(p.x != 0f ? ws.x / p.x : ws.x, p.y != 0f ? ws.y / p.y : ws.y, p.z != 0f ? ws.z / p.z : ws.z);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var q = GetLocalPosition() + lr * Vector3.Scale(ls, p);
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var q = _parent == null ? p : _parent.InverseTransformPoint(p);
			q = Quaternion.Inverse(lr) * (q - GetLocalPosition());
			return new Vector3(ls.x != 0f ? q.x / ls.x : q.x, ls.y != 0f ? q.y / ls.y : q.y, ls.z != 0f ? q.z / ls.z : q.z);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = lr * q;
			else { var r = rotation; rotation = r * (Quaternion.Inverse(r) * q * r); }
		}

		internal void MarkChanged()
		{
			hasChanged = true;
			foreach (var c in children) c.MarkChanged();
		}

		// Local values into a clone's transform.
		internal virtual void CopyTo(Transform dst) { dst.lp = lp; dst.lr = lr; dst.ls = ls; }
	}

	// A Transform for UI: the rect follows the parent rect, the anchors, sizeDelta and pivot.
	public sealed class RectTransform : Transform
	{
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
		Vector2 _anchoredPosition, _sizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }

		public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; MarkChanged(); } }
		public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; MarkChanged(); } }
		public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; MarkChanged(); } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; MarkChanged(); } }
		public Vector2 pivot { get { return _pivot; } set { _pivot = value; MarkChanged(); } }

		public Vector2 offsetMin
		{
			get { return _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
			set
			{
				var d = value - offsetMin;
				_sizeDelta -= d;
				_anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
				MarkChanged();
			}
		}
		public Vector2 offsetMax
		{
			get { return _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
			set
			{
				var d = value - offsetMax;
				_sizeDelta += d;
				_anchoredPosition += Vector2.Scale(d, _pivot);
				MarkChanged();
			}
		}

		// In local space, relative to the pivot.
		public Rect rect
		{
			get { var s = Size(); return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y); }
		}

		/// <summary>
		/// A parent that is not a RectTransform counts as size zero, so a root rect is only its
		/// sizeDelta (default 100 by 100). In Unity the Canvas drives a root canvas rect to the
		/// screen size.
		/// </summary>
		Vector2 ParentSize() { var p = _parent as RectTransform; return p == null ? Vector2.zero : p.Size(); }
		Vector2 Size()
		{
			var p = ParentSize();
			return new Vector2(p.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, p.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
		}

		// The point in the parent's rect that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			var p = _parent as RectTransform;
			if (p == null) return Vector2.zero;
			var r = p.rect;
			float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x, ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}

		internal override Vector3 GetLocalPosition()
		{
			var a = AnchorReference();
			return new Vector3(a.x + _anchoredPosition.x, a.y + _anchoredPosition.y, lp.z);
		}
		internal override void SetLocalPosition(Vector3 v)
		{
			var a = AnchorReference();
			_anchoredPosition = new Vector2(v.x - a.x, v.y - a.y);
			lp.z = v.z;
		}

		internal override void CopyTo(Transform dst)
		{
			base.CopyTo(dst);
			var r = (RectTransform)dst;
			r._anchorMin = _anchorMin; r._anchorMax = _anchorMax; r._pivot = _pivot;
			r._anchoredPosition = _anchoredPosition; r._sizeDelta = _sizeDelta;
		}
	}
}
