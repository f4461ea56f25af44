// Stand-in for UnityEngine.GameObject (Unity engine): activation, components, tags, messages and lookups. Written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal SceneData sceneData;   // null for a template (not in any scene)
		internal bool isTemplate;

		/// <summary>
		/// Unity also has a parameterless constructor, which names the object New Game Object; this
		/// stub has no such constructor.
		/// </summary>
		public GameObject(string name) : this(name, true, false) { }
		public GameObject(string name, params Type[] components) : this(name, true, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (var t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		internal GameObject(string name, bool inScene, bool rect)
		{
			_name = name;
			_transform = rect ? new RectTransform() : new Transform();
			_transform.go = this;
			components.Add(_transform);
			StandIn.allObjects.Add(this);
			if (inScene) { sceneData = StandIn.TargetScene(); sceneData.roots.Add(this); }
		}

		public Transform transform { get { return _transform; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any integer is stored here, unlike Unity, which accepts only layers 0 to 31 and rejects
		/// other values with an error.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform._parent != null ? _transform._parent.go.activeInHierarchy : sceneData != null); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) Life.ActivateTree(this); else Life.DeactivateTree(this);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform)) return MakeRect();
			if (componentType == typeof(Transform)) return _transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			c.OnComponentAdded();
			if (StandIn.deferDepth > 0) Life.Defer(c); else Life.Activate(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) StandIn.monos.Add(mb);
		}

		// The object's Transform becomes a RectTransform (same place in the hierarchy, same local values).
		internal RectTransform MakeRect()
		{
			var old = _transform;
			if (old is RectTransform r0) return r0;
			var rt = new RectTransform();
			rt.go = this;
			rt.lr = old.lr; rt.ls = old.ls;
			rt._parent = old._parent;
			if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
			rt.children.AddRange(old.children);
			foreach (var ch in rt.children) ch._parent = rt;
			components[0] = rt;
			_transform = rt;
			rt.SetLocalPosition(old.lp);
			old.destroyed = true;
			return rt;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t && !c.destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), true, false, false, false)); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var l = Collect(typeof(T), includeInactive, true, false, true);
			return l.Count > 0 ? (T)(object)l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(Collect(typeof(T), includeInactive, true, false, false)); }

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			var l = Collect(typeof(T), includeInactive, false, true, true);
			return l.Count > 0 ? (T)(object)l[0] : default(T);
		}

		static T[] Cast<T>(List<Component> l)
		{
			var a = new T[l.Count];
			for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i];
			return a;
		}

		// Components of a type on this object and (depth first) its children or its parents; only active objects unless asked.
		List<Component> Collect(Type type, bool includeInactive, bool down, bool up, bool first)
		{
			var res = new List<Component>();
			CollectInto(type, includeInactive, down, first, res);
			if (up)
				for (var p = _transform._parent; p != null && !(first && res.Count > 0); p = p._parent)
					p.go.CollectInto(type, includeInactive, false, first, res);
			return res;
		}

		void CollectInto(Type type, bool includeInactive, bool down, bool first, List<Component> res)
		{
			if (includeInactive || ActiveChain())
			{
				foreach (var c in components)
					if (!c.destroyed && type.IsInstanceOfType(c)) { res.Add(c); if (first) return; }
			}
			else if (down) return;
			if (down)
				foreach (var ch in _transform.children.ToArray())
				{
					if (first && res.Count > 0) return;
					ch.go.CollectInto(type, includeInactive, true, first, res);
				}
		}

		// Active here and in every parent (for a template, which is in no scene, the same test without the scene).
		bool ActiveChain() { return _activeSelf && (_transform._parent == null || _transform._parent.go.ActiveChain()); }

		// ---- messages ----

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = activeInHierarchy && Life.Deliver(this, methodName, value, false);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal void CollectTree(List<GameObject> res)
		{
			res.Add(this);
			foreach (var ch in _transform.children.ToArray()) ch.go.CollectTree(res);
		}

		// ---- scenes ----

		internal void MoveToScene(SceneData s)
		{
			if (sceneData != null) sceneData.roots.Remove(this);
			s.roots.Add(this);
			SetSceneRecursive(s);
		}

		internal void SetSceneRecursive(SceneData s)
		{
			sceneData = s;
			foreach (var ch in _transform.children) ch.go.SetSceneRecursive(s);
		}
	}
}
