// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): lifecycle messages, coroutines, Invoke. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, deferred;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go._transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>(bool includeInactive = false) { return go.GetComponentInParent<T>(includeInactive); }

		/// <summary>
		/// Only the overloads with options exist here; Unity also has SendMessage with just a name,
		/// or a name and a value, and both require a receiver.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }

		// Hooks for built-in components (called by the core when the component is added to / destroyed on its object).
		internal virtual void OnComponentAdded() { }
		internal virtual void OnComponentDestroyed() { }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool live;   // OnEnable has run and OnDisable not since

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (value) Life.Activate(this); else Life.Deactivate(this);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started, startQueued;
		Life.Messages _msgs;
		internal Life.Messages msgs { get { return _msgs ?? (_msgs = Life.MessagesOf(GetType())); } }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		/// <summary>
		/// Routines can only be stopped all at once: this stub has no StopCoroutine, which Unity
		/// provides for stopping a single routine.
		/// </summary>
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		// Calls a method by name after `time` seconds of game (scaled) time.
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			StandIn.invokes.Add(new Invoker { owner = this, name = methodName, due = Time.now + time, rate = repeatRate });
		}
		/// <summary>
		/// Only the form without a name exists; Unity's CancelInvoke also takes a method name to
		/// cancel just the calls to that method.
		/// </summary>
		public void CancelInvoke() { foreach (var i in StandIn.invokes) if (i.owner == this) i.cancelled = true; }
		/// <summary>
		/// Unity also has IsInvoking without a name, which this stub lacks.
		/// </summary>
		public bool IsInvoking(string methodName) { foreach (var i in StandIn.invokes) if (i.owner == this && !i.cancelled && i.name == methodName) return true; return false; }
	}

	internal sealed class Invoker
	{
		internal MonoBehaviour owner;
		internal string name;
		internal double due, rate;
		internal bool cancelled;
	}

	// Lifecycle: Awake/OnEnable/OnDisable/OnDestroy, deferred activation while a scene or a clone is built, messages by name.
	internal static class Life
	{
		internal sealed class Messages
		{
			internal MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
		}

		static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Messages MessagesOf(Type t)
		{
			Messages m;
			if (messages.TryGetValue(t, out m)) return m;
			m = new Messages
			{
				Awake = Find0(t, "Awake"), OnEnable = Find0(t, "OnEnable"), Start = Find0(t, "Start"),
				FixedUpdate = Find0(t, "FixedUpdate"), Update = Find0(t, "Update"), LateUpdate = Find0(t, "LateUpdate"),
				OnDisable = Find0(t, "OnDisable"), OnDestroy = Find0(t, "OnDestroy"),
			};
			messages[t] = m;
			return m;
		}

		// The most derived method of that name without parameters, whatever its access.
		static MethodInfo Find0(Type t, string name)
		{
			for (var k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (var m in k.GetMethods(Declared))
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == 0) return m;
			return null;
		}

		// A method by name taking the argument (or nothing), whatever its access.
		internal static MethodInfo FindMethod(Type t, string name, object arg)
		{
			var key = (t, name, arg == null ? null : arg.GetType());
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo zero = null;
			for (var k = t; k != null && found == null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (var m in k.GetMethods(Declared))
				{
					if (m.Name != name || m.ContainsGenericParameters) continue;
					var ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { found = m; break; }
					if (ps.Length == 0 && zero == null) zero = m;
				}
			return methods[key] = found ?? zero;
		}

		// Calls a message; an exception is logged (as Unity does) and the frame goes on.
		internal static object Call(MonoBehaviour mb, MethodInfo m, object arg = null)
		{
			if (m == null) return null;
			try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); return null; }
		}

		internal static void Call0(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return;
			try { m.Invoke(mb, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
		}

		// The message on every MonoBehaviour of the object (only enabled ones if asked). True if someone had it.
		internal static bool Deliver(GameObject go, string method, object arg, bool onlyEnabled)
		{
			bool got = false;
			foreach (var c in go.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || (onlyEnabled && !mb._enabled)) continue;
				var m = FindMethod(mb.GetType(), method, arg);
				if (m == null) continue;
				got = true;
				Call(mb, m, arg);
			}
			return got;
		}

		// Awake (once, when the object is active) then OnEnable (when enabled); Start is queued for the next frame step.
		internal static void Activate(Component c)
		{
			if (c.destroyed || c.deferred || !c.go.activeInHierarchy) return;
			var mb = c as MonoBehaviour;
			if (!c.awoken)
			{
				c.awoken = true;
				if (mb != null) { Call0(mb, mb.msgs.Awake); if (c.destroyed || !c.go.activeInHierarchy) return; }
			}
			var b = c as Behaviour;
			if (b == null || !b._enabled || b.live) return;
			b.live = true;
			if (mb == null) return;
			Call0(mb, mb.msgs.OnEnable);
			if (!mb.started && !mb.startQueued) { mb.startQueued = true; StandIn.startQueue.Add(mb); }
		}

		internal static void Deactivate(Component c)
		{
			var b = c as Behaviour;
			if (b == null || !b.live) return;
			b.live = false;
			if (b is MonoBehaviour mb) Call0(mb, mb.msgs.OnDisable);
		}

		internal static void ActivateTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) Activate(c);
			foreach (var ch in go._transform.children.ToArray()) if (ch.go._activeSelf) ActivateTree(ch.go);
		}

		// OnDisable through the hierarchy; the coroutines of its behaviours stop (as Unity does on deactivation).
		internal static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				Deactivate(c);
				if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			}
			foreach (var ch in go._transform.children.ToArray()) if (ch.go._activeSelf) DeactivateTree(ch.go);
		}

		internal static void Defer(Component c) { c.deferred = true; StandIn.deferred.Add(c); }

		// After a scene builder or a clone: Awake/OnEnable for every active new component, in creation order.
		internal static void FlushDeferred()
		{
			if (StandIn.deferDepth > 0) return;
			while (StandIn.deferred.Count > 0)
			{
				var batch = StandIn.deferred.ToArray();
				StandIn.deferred.Clear();
				foreach (var c in batch) c.deferred = false;
				foreach (var c in batch) Activate(c);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) DeactivateTree(go);
				var all = new List<GameObject>();
				go.CollectTree(all);
				foreach (var g in all) foreach (var c in g.components.ToArray()) DestroyComponent(c);
				var t = go._transform;
				if (t._parent != null) t._parent.children.Remove(t);
				else if (go.sceneData != null) go.sceneData.roots.Remove(go);
				foreach (var g in all) g.destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				Deactivate(c);
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				mb.CancelInvoke();
				if (c.awoken) Call0(mb, mb.msgs.OnDestroy);
			}
			c.OnComponentDestroyed();
			c.destroyed = true;
		}
	}
}
