// Stand-in for UnityEngine.Application, SystemInfo, Screen and Handheld (Unity engine): an Android phone in portrait. Written from the game's calls.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3,
	}

	public static class Application
	{
		// Ends the host loop (StandIn.Run*/the example stop stepping).
		public static void Quit() { StandIn.quitRequested = true; }
		public static void Quit(int exitCode) { Quit(); }

		public static bool isMobilePlatform { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get { return false; } }
		public static bool genuineCheckAvailable { get { return false; } }

		// The device language; the host may set it (StandIn.Reset puts English back).
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static string version { get { return "1.0.0"; } }
		public static string identifier { get { return "com.SyvoNo.Triglav"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// Beside the PlayerPrefs file.
		public static string persistentDataPath
		{
			get { var p = Path.Combine(PlayerPrefs.Folder, "persistent"); Directory.CreateDirectory(p); return p; }
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class SystemInfo
	{
		static string id;

		// Stable for this machine: a hash of /etc/machine-id (or of the host name).
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
					id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("triglav:" + seed))).ToLowerInvariant();
				}
				return id;
			}
		}
	}

	public static class Screen
	{
		internal static int w = 1080, h = 1920;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 420f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static Rect safeArea { get { return new Rect(0f, 0f, w, h); } }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() { }
	}
}
