// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are built by builders that the host registers per build index. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// One loaded scene (or the DontDestroyOnLoad scene) and its root objects in order.
	internal sealed class SceneData
	{
		internal string name;
		internal int buildIndex, handle;
		internal bool isLoaded;
		internal readonly List<GameObject> roots = new List<GameObject>();
	}

	public static partial class StandIn
	{
		internal sealed class SceneEntry { internal int buildIndex; internal string name; internal Action build; }

		internal static readonly Dictionary<int, SceneEntry> registeredScenes = new Dictionary<int, SceneEntry>();
		internal static readonly Dictionary<int, SceneData> allScenes = new Dictionary<int, SceneData>();
		internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
		internal static SceneData activeScene, buildingScene, _ddol;
		internal static SceneData ddolScene { get { return _ddol ?? (_ddol = NewScene("DontDestroyOnLoad", -1)); } }
		static int nextHandle;

		internal static SceneData NewScene(string name, int buildIndex)
		{
			var s = new SceneData { name = name, buildIndex = buildIndex, handle = ++nextHandle, isLoaded = true };
			allScenes[s.handle] = s;
			return s;
		}

		// Where a new object goes: the scene being built, else the active scene (an empty one if none is loaded).
		internal static SceneData TargetScene() { return buildingScene ?? TargetSceneActive(); }
		internal static SceneData TargetSceneActive()
		{
			if (activeScene == null) { activeScene = NewScene("", -1); loadedScenes.Add(activeScene); }
			return activeScene;
		}

		internal static SceneEntry FindScene(string name)
		{
			foreach (var e in registeredScenes.Values) if (e.name == name) return e;
			return null;
		}

		// Builds a registered scene now: objects go into it, Awake/OnEnable run after the builder.
		internal static Scene LoadSceneNow(SceneEntry entry, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var s in loadedScenes.ToArray()) UnloadSceneNow(s);
			}
			var sd = NewScene(entry.name, entry.buildIndex);
			loadedScenes.Add(sd);
			if (mode == LoadSceneMode.Single || activeScene == null) activeScene = sd;
			var prev = buildingScene;
			buildingScene = sd;
			deferDepth++;
			try { entry.build?.Invoke(); }
			finally { deferDepth--; buildingScene = prev; }
			Life.FlushDeferred();
			return new Scene(sd);
		}

		internal static void UnloadSceneNow(SceneData s)
		{
			if (!s.isLoaded) return;
			foreach (var g in s.roots.ToArray()) Life.DestroyNow(g);
			s.isLoaded = false;
			loadedScenes.Remove(s);
			if (activeScene == s) activeScene = loadedScenes.Count > 0 ? loadedScenes[0] : null;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		int m_Handle;
		internal Scene(SceneData data) { m_Handle = data == null ? 0 : data.handle; }

		SceneData data { get { SceneData d; return StandIn.allScenes.TryGetValue(m_Handle, out d) ? d : null; } }

		public int handle { get { return m_Handle; } }
		public string name { get { return data?.name; } }
		public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
		public bool isLoaded { get { return data != null && data.isLoaded; } }
		public GameObject[] GetRootGameObjects() { return data != null ? data.roots.ToArray() : new GameObject[0]; }

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		public static int sceneCount { get { return StandIn.loadedScenes.Count; } }

		public static Scene GetActiveScene() { return new Scene(StandIn.TargetSceneActive()); }
		public static Scene GetSceneAt(int index) { return new Scene(StandIn.loadedScenes[index]); }
		public static Scene GetSceneByName(string name)
		{
			foreach (var s in StandIn.loadedScenes) if (s.name == name) return new Scene(s);
			return default(Scene);
		}

		// Done at the end of this frame (later if allowSceneActivation is false).
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(StandIn.FindScene(sceneName), sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(ByIndex(sceneBuildIndex), "#" + sceneBuildIndex, mode); }

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return QueueUnload(GetSceneByName(sceneName), sceneName); }

		static StandIn.SceneEntry ByIndex(int i) { StandIn.SceneEntry e; return StandIn.registeredScenes.TryGetValue(i, out e) ? e : null; }

		static AsyncOperation Queue(StandIn.SceneEntry entry, string what, LoadSceneMode mode)
		{
			if (entry == null)
			{
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			StandIn.pendingOps.Add(() =>
			{
				if (!op.allowSceneActivation) { op.progress = 0.9f; return false; }
				StandIn.LoadSceneNow(entry, mode);
				op.Complete();
				return true;
			});
			return op;
		}

		static AsyncOperation QueueUnload(Scene scene, string what)
		{
			SceneData s;
			// This check only asks that the scene exist and be loaded. Unloading the only loaded
			// scene is therefore queued, leaving no scene and no active scene. Unity instead
			// refuses to unload the last loaded scene and logs a warning.
			if (!StandIn.allScenes.TryGetValue(scene.handle, out s) || !s.isLoaded)
			{
				Debug.LogError("Scene to unload is invalid: " + what);
				return null;
			}
			var op = new AsyncOperation();
			StandIn.pendingOps.Add(() => { StandIn.UnloadSceneNow(s); op.Complete(); return true; });
			return op;
		}
	}
}
