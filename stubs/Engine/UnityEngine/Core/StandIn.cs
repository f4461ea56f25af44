// Stand-in only (no Unity counterpart): the host's entry into the Unity stand-in. The host registers scenes and
// resources, then drives the frame loop (Step/Run*), as the Unity player would. Part of UnityEngine.StandIn.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class StandIn
	{
		public static bool quitRequested;
		public static List<string> logs = new List<string>();
		public static bool echoLogs;
		public static float frameTime = 1f / 60f;

		internal static readonly List<GameObject> allObjects = new List<GameObject>();   // creation order, templates too
		internal static readonly List<MonoBehaviour> monos = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invoker> invokes = new List<Invoker>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
		internal static readonly List<Component> deferred = new List<Component>();
		internal static int deferDepth;
		internal static readonly List<Func<bool>> pendingOps = new List<Func<bool>>();   // true when finished
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// A fresh world: no objects, scenes, resources; time, screen, language, PlayerPrefs cache and logs back to the start.
		public static void Reset()
		{
			foreach (var go in allObjects)
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			allObjects.Clear(); monos.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear();
			pendingDestroys.Clear(); delayedDestroys.Clear(); deferred.Clear(); deferDepth = 0; pendingOps.Clear();
			resources.Clear(); registeredScenes.Clear(); allScenes.Clear(); loadedScenes.Clear();
			activeScene = buildingScene = null;
			_ddol = null;
			DG.Tweening.DOTween.KillAll();
			Input.Reset();
			Physics2D.Reset();
			Time.Reset();
			frameTime = 1f / 60f;
			quitRequested = false;
			lock (logs) logs.Clear();
			PlayerPrefs.DropCache();
			Screen.w = 1080; Screen.h = 1920;
			Application.systemLanguage = SystemLanguage.English;
		}

		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			registeredScenes[buildIndex] = new SceneEntry { buildIndex = buildIndex, name = name, build = build };
		}

		// An asset for Resources.Load; a GameObject becomes a template (out of every scene; its clones are active).
		public static void RegisterResource(string path, Object asset)
		{
			var go = asset as GameObject ?? (asset as Component)?.go;
			if (go != null) MarkTemplate(go);
			resources[path] = asset;
		}

		// A prefab for an Inspector field: taken out of its scene; Instantiate makes active copies.
		public static void MarkTemplate(GameObject go)
		{
			var t = go.transform;
			if (t._parent != null) { t._parent.children.Remove(t); t._parent = null; }
			bool was = go.activeInHierarchy;
			if (go.sceneData != null) go.sceneData.roots.Remove(go);
			go.SetSceneRecursive(null);
			go.isTemplate = true;
			if (was) Life.DeactivateTree(go);
		}

		// A TextAsset holding a data file (name = file name without extension).
		public static TextAsset TextAssetFromFile(string path)
		{
			return new TextAsset(File.ReadAllBytes(path)) { name = Path.GetFileNameWithoutExtension(path) };
		}

		// Synchronous single load (for tests and the host's start).
		public static void LoadScene(string name)
		{
			var e = FindScene(name);
			if (e == null) throw new ArgumentException("Scene '" + name + "' is not registered.");
			LoadSceneNow(e, LoadSceneMode.Single);
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !quitRequested; i++) Step();
		}

		public static void RunSeconds(float seconds) { Run((int)Math.Ceiling(seconds / frameTime - 1e-4)); }

		// Steps until the condition holds (checked before each frame) or maxFrames have run; stops if the game quit.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				if (quitRequested) return false;
				Step();
			}
			return condition();
		}

		// One frame, in Unity's order.
		public static void Step()
		{
			Input.BeginFrame();

			// Start for behaviours enabled since the last frame
			while (startQueue.Count > 0)
			{
				var batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (var mb in batch)
				{
					mb.startQueued = false;
					if (mb.destroyed || !mb.live || mb.started) continue;
					mb.started = true;
					var m = mb.msgs.Start;
					if (m == null) continue;
					var r = Life.Call(mb, m) as System.Collections.IEnumerator;
					if (r != null && !mb.destroyed && mb.go.activeInHierarchy) Coroutines.Start(mb, r);
				}
			}

			// fixed steps (scaled time), each: FixedUpdate, physics and its messages, WaitForFixedUpdate
			while (Time.nextFixed <= Time.t + 1e-6)
			{
				Time.fixedT = Time.nextFixed;
				Time.inFixed = true;
				try
				{
					Each(m => m.FixedUpdate);
					Physics2D.Simulate(Time.fixedDeltaTime);
					Coroutines.Run(Coroutines.Phase.Fixed);
				}
				finally { Time.inFixed = false; }
				Time.nextFixed += Time.fixedDeltaTime;
			}

			Each(m => m.Update);
			Coroutines.RunInvokes();
			Coroutines.Run(Coroutines.Phase.Update);
			Each(m => m.LateUpdate);
			DG.Tweening.DOTween.Step(frameTime);
			Coroutines.Run(Coroutines.Phase.EndOfFrame);

			// destroys of this frame and the delayed ones that are due
			for (int i = delayedDestroys.Count - 1; i >= 0; i--)
				if (delayedDestroys[i].Value <= Time.t + 1e-6) { pendingDestroys.Add(delayedDestroys[i].Key); delayedDestroys.RemoveAt(i); }
			while (pendingDestroys.Count > 0)
			{
				var batch = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (var o in batch) Life.DestroyNow(o);
			}

			// scene loads/unloads and finished async operations
			var ops = pendingOps.ToArray();
			pendingOps.Clear();
			var keep = new List<Func<bool>>();
			foreach (var op in ops) if (!op()) keep.Add(op);
			pendingOps.InsertRange(0, keep);

			monos.RemoveAll(m => m.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.cancelled);
			allObjects.RemoveAll(g => g.destroyed);

			Time.t += frameTime * Time.timeScale;
			Time.frameCount++;
		}

		// A lifecycle message on every running behaviour (started, enabled, on an active object), in creation order.
		static void Each(Func<Life.Messages, System.Reflection.MethodInfo> pick)
		{
			foreach (var mb in monos.ToArray())
			{
				if (mb.destroyed || !mb.live || !mb.started) continue;
				Life.Call0(mb, pick(mb.msgs));
			}
		}

		// Objects of the loaded scenes and of DontDestroyOnLoad (not templates), in creation order.
		internal static IEnumerable<GameObject> AllGameObjects()
		{
			for (int i = 0; i < allObjects.Count; i++)
			{
				var go = allObjects[i];
				if (!go.destroyed && go.sceneData != null && (go.sceneData.isLoaded || go.sceneData == ddolScene)) yield return go;
			}
		}

		// A message by name to every enabled MonoBehaviour of go (any access, 0 or 1 parameter).
		internal static void SendMessageTo(GameObject go, string method, object arg) { Life.Deliver(go, method, arg, true); }
	}
}
