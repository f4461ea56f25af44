// Stand-in for UnityEngine.Application, SystemInfo, Screen and Handheld (Unity engine): an Android phone in portrait. Written from the game's calls.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		// Ends the host loop (StandIn.Run*/the example stop stepping).
		public static void Quit() { StandIn.quitRequested = true; }

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get { return false; } }
		public static bool genuineCheckAvailable { get { return false; } }

		// The device language; the host may set it (StandIn.Reset puts English back).
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static string version { get { return "1.0.0"; } }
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
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() { }
	}
}
