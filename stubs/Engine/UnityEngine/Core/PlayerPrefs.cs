// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in playerprefs.json in the folder named by TRIGLAV_PREFS_DIR
// (default ./PlayerPrefs), read on first use and written through on every change. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;

		internal static string Folder
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("TRIGLAV_PREFS_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs") : dir;
			}
		}
		static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

		// Forget the cache (StandIn.Reset): the next use reads the file again.
		internal static void DropCache() { store = null; }

		static Store S
		{
			get
			{
				if (store == null)
				{
					var f = FilePath;
					store = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f)) ?? new Store() : new Store();
				}
				return store;
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(Folder);
			var f = FilePath;
			File.WriteAllText(f + ".tmp", JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(f + ".tmp", f, true);
		}

		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

		/// <summary>
		/// Every setter, and DeleteKey and Save as well, writes the whole file at once. Unity
		/// instead keeps changes in memory and writes them to disk on Save or when the application
		/// quits.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Write(); }
		public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Write(); }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Write(); }

		public static int GetInt(string key, int defaultValue = 0) { int v; return S.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { float v; return S.floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { string v; return S.strings.TryGetValue(key, out v) ? v : defaultValue; }

		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); Write(); }
		public static void Save() { Write(); }
	}
}
