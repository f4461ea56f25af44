// Stand-in for UnityEngine.Object (Unity engine): instance ids, names, destroy, Instantiate and Unity's null rule. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal string _name = "";
		internal bool destroyed;

		public string name
		{
			get { var c = this as Component; return c != null ? (c.go != null ? c.go._name : "") : _name; }
			set { var c = this as Component; if (c != null) { if (c.go != null) c.go._name = value; } else _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Unity's rule: a destroyed object compares equal to null and is false as a bool.
		static bool Same(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn) return true;
			if (bn) return a.destroyed;
			if (an) return b.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object x, Object y) { return Same(x, y); }
		public static bool operator !=(Object x, Object y) { return !Same(x, y); }
		public static implicit operator bool(Object exists) { return !Same(exists, null); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return Same(this, other as Object);
		}
		public override int GetHashCode() { return id; }

		// ---- destroy ----

		public static void Destroy(Object obj, float t = 0f)
		{
			if (ReferenceEquals(obj, null)) return;
			if (t > 0f) StandIn.delayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
			else StandIn.pendingDestroys.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.go;
			if (go == null || go.sceneData == null) return;   // a template (asset) is not in any scene: nothing to keep
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.MoveToScene(StandIn.ddolScene);
		}

		// ---- find ----

		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		// Objects on active GameObjects of the loaded scenes (and DontDestroyOnLoad); no templates.
		public static Object[] FindObjectsOfType(Type type)
		{
			var res = new List<Object>();
			foreach (var go in StandIn.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) res.Add(go);
				foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) res.Add(c);
			}
			return res.ToArray();
		}

		// ---- instantiate ----

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var srcGo = original as GameObject ?? (original as Component)?.go;
			if (srcGo == null)
			{
				// A plain asset (material, text asset, ...): a field-by-field copy with a new id.
				var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				map[original] = copy;
				Copier.CopyFields(original, copy, map, true);
				copy.id = ++nextId; copy._name = original._name + "(Clone)"; copy.destroyed = false;
				return copy;
			}

			GameObject root;
			StandIn.deferDepth++;
			try
			{
				root = CloneTree(srcGo, map);
				root._name = srcGo._name + "(Clone)";
				// A clone of a template is made active whatever the template's own active flag is;
				// Unity copies the original's activeSelf, so an inactive prefab gives an inactive
				// clone there.
				if (srcGo.isTemplate) root._activeSelf = true;
				foreach (var kv in new List<KeyValuePair<object, object>>(map))
					if (kv.Key is Component && !(kv.Key is Transform)) Copier.CopyFields(kv.Key, kv.Value, map, false);

				var src = srcGo.transform; var t = root.transform;
				if (parent != null)
				{
					root.sceneData = parent.go.sceneData;
					t.Attach(parent);
					if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
					else if (worldStays) { t.position = src.position; t.rotation = src.rotation; t.SetWorldScale(src.lossyScale); }
				}
				else
				{
					root.sceneData = StandIn.TargetScene();
					root.sceneData.roots.Add(root);
					t.localPosition = pos ?? src.position;
					t.localRotation = rot ?? src.rotation;
				}
				root.SetSceneRecursive(root.sceneData);
				foreach (var v in map.Values) if (v is Component c) c.OnComponentAdded();
			}
			finally { StandIn.deferDepth--; }
			Life.FlushDeferred();
			return original is Component ? (Object)map[original] : root;
		}

		// A copy of the hierarchy (objects, transforms, components of the same types), not yet in any scene.
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src._name, false, src.transform is RectTransform);
			map[src] = go;
			go.tag = src.tag; go.layer = src.layer; go._activeSelf = src._activeSelf; go.hideFlags = src.hideFlags;
			src.transform.CopyTo(go.transform);
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
				go.Attach(nc);
				Life.Defer(nc);
				map[c] = nc;
			}
			foreach (var child in src.transform.children)
			{
				if (child.go.destroyed) continue;
				var cc = CloneTree(child.go, map);
				cc.transform.Attach(go.transform);
			}
			return go;
		}
	}

	// Copies field values the way Unity's serializer carries them into a clone: references to objects inside the
	// copied hierarchy point at the copy, lists/arrays/serializable classes and structs are copied, other runtime-only objects
	// (System types that are not collections, [NonSerialized] fields) keep the clone's own initial value.
	internal static class Copier
	{
		static readonly object Skip = new object();
		static readonly Assembly engine = typeof(Object).Assembly;

		static bool IsCore(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object) || t == typeof(ValueType);
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool includeCore)
		{
			for (var t = src.GetType(); t != null && (includeCore ? t != typeof(Object) && t != typeof(object) : !IsCore(t)); t = t.BaseType)
			{
				bool ownCode = t.Assembly != engine;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every field not marked [NonSerialized] is copied here, private ones
					// included; Unity copies only public fields and those marked [SerializeField],
					// so its clone keeps its own initial value in the other private fields.
					if (f.IsNotSerialized) continue;
					if (ownCode && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;   // events and callbacks are not serialized
					var v = CopyValue(f.GetValue(src), map);
					if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object uo) { object m; return map.TryGetValue(uo, out m) ? m : uo; }
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate d) return Remap(d, map);
			if (v is YieldInstruction) return Skip;   // a running coroutine or operation is not carried over
			if (t.IsValueType)
			{
				if (Unserialized(t)) return Skip;
				if (IsPlain(t) || (t.Namespace ?? "").StartsWith("System")) return v;
				var box = RuntimeHelpers.GetUninitializedObject(t);
				CopyAll(v, box, map);
				return box;
			}
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Array a)
			{
				// A multi-dimensional array is handed to the clone as the very same array here;
				// Unity does not serialize such arrays, so there the clone keeps the value its own
				// initializers give.
				if (a.Rank != 1) return v;
				if (Unserialized(t.GetElementType())) return Skip;
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map); na.SetValue(ReferenceEquals(e, Skip) ? a.GetValue(i) : e, i); }
				return na;
			}
			bool hasCtor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			if (v is IList list && hasCtor)
			{
				var nl = (IList)Activator.CreateInstance(t, true);
				map[v] = nl;
				foreach (var e in list) { var c = CopyValue(e, map); nl.Add(ReferenceEquals(c, Skip) ? e : c); }
				return nl;
			}
			// Dictionaries are copied entry by entry here, while Unity's serializer does not carry
			// dictionaries and leaves the clone's field at its initial value.
			if (v is IDictionary dict && hasCtor)
			{
				var nd = (IDictionary)Activator.CreateInstance(t, true);
				map[v] = nd;
				foreach (DictionaryEntry e in dict)
				{
					var k = CopyValue(e.Key, map); var c = CopyValue(e.Value, map);
					nd[ReferenceEquals(k, Skip) ? e.Key : k] = ReferenceEquals(c, Skip) ? e.Value : c;
				}
				return nd;
			}
			bool ns = (t.Namespace ?? "").StartsWith(t.Assembly == engine ? "UnityEngine" : "System");
			if (t.Assembly == engine ? (t.IsSerializable || ns) : (t.IsSerializable && !ns))
			{
				var no = hasCtor ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				map[v] = no;
				CopyAll(v, no, map);
				return no;
			}
			return Skip;
		}

		// Unity carries a game struct (or an array of them) only when it is [Serializable].
		static bool Unserialized(Type t)
		{
			return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != engine && !t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
		}

		// A struct of numbers only (Vector3, Color, ...) is copied as it is.
		static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();
		static bool IsPlain(Type t)
		{
			bool r;
			if (plain.TryGetValue(t, out r)) return r;
			plain[t] = false;
			r = true;
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!(f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && IsPlain(f.FieldType)))) { r = false; break; }
			return plain[t] = r;
		}

		static void CopyAll(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// As in CopyFields, private fields without [SerializeField] are copied too,
					// unlike Unity.
					if (f.IsNotSerialized) continue;
					var ov = f.GetValue(src);
					var nv = CopyValue(ov, map);
					f.SetValue(dst, ReferenceEquals(nv, Skip) ? ov : nv);
				}
		}

		// A delegate whose target is an object inside the copy now calls the copy.
		static Delegate Remap(Delegate d, Dictionary<object, object> map)
		{
			Delegate res = null;
			foreach (var one in d.GetInvocationList())
			{
				object m;
				var target = one.Target;
				if (target is Object && map.TryGetValue(target, out m)) res = Delegate.Combine(res, Delegate.CreateDelegate(one.GetType(), m, one.Method));
				else res = Delegate.Combine(res, one);
			}
			return res;
		}
	}
}
