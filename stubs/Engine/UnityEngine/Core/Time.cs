// Stand-in for UnityEngine.Time (Unity engine): deterministic time driven by the host's fixed frame step. Written from the game's calls.
namespace UnityEngine
{
	public static class Time
	{
		internal static double t, fixedT, nextFixed;   // scaled, current/last fixed step, next fixed step
		internal static bool inFixed;
		static float _timeScale = 1f;

		// Scaled time "now" (the fixed step's time inside FixedUpdate and physics).
		internal static double now { get { return inFixed ? fixedT : t; } }

		internal static void Reset()
		{
			t = fixedT = nextFixed = 0;
			inFixed = false;
			_timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : StandIn.frameTime * _timeScale; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }
		public static int frameCount { get; internal set; }
	}
}
