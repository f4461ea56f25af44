// Stand-in only (no Unity counterpart): the host's entry for input and for mapping web hosts. Part of UnityEngine.StandIn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class StandIn
	{
		// Touch that the game sees in the next frame (screen pixels, origin bottom-left).
		public static void QueueTouch(Vector2 screenPos, TouchPhase phase, int fingerId = 0)
		{
			Input.queuedTouches.Add(new Touch { fingerId = fingerId, position = screenPos, phase = phase });
		}

		// Key pressed in the next frame (and released the frame after).
		public static void QueueKey(KeyCode key) { Input.queuedKeys.Add(key); }

		// Web host -> "127.0.0.1:port" on this machine; also read from TRIGLAV_HOST_MAP ("host=127.0.0.1:8750;other=...").
		// A mapped https URL is sent as http.
		public static Dictionary<string, string> hostMap = new Dictionary<string, string>();

		internal static string MapUrl(string url)
		{
			var uri = new System.Uri(url);
			string to;
			if (!hostMap.TryGetValue(uri.Host, out to))
			{
				to = null;
				var env = System.Environment.GetEnvironmentVariable("TRIGLAV_HOST_MAP") ?? "";
				foreach (var entry in env.Split(';'))
				{
					int eq = entry.IndexOf('=');
					if (eq > 0 && entry.Substring(0, eq).Trim() == uri.Host) to = entry.Substring(eq + 1).Trim();
				}
			}
			if (string.IsNullOrEmpty(to)) return url;
			return "http://" + to + uri.PathAndQuery;
		}
	}
}
