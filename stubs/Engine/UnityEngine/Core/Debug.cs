// Stand-in for UnityEngine.Debug and Gizmos (Unity engine): messages are recorded in StandIn.logs (and printed when StandIn.echoLogs). Written from the game's calls.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Record(string line)
		{
			lock (StandIn.logs) StandIn.logs.Add(line);
			if (StandIn.echoLogs) Console.WriteLine(line);
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Record(Text(message)); }
		public static void LogWarning(object message) { Record("Warning: " + Text(message)); }
		public static void LogError(object message) { Record("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Record("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	// Editor drawing: nothing is drawn.
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
