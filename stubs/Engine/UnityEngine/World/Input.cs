// Stand-in for UnityEngine.Input and Touch (Unity engine): touches and keys that the host queued for this frame (see StandIn.Input.cs).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> queuedTouches = new List<Touch>();
		internal static readonly List<KeyCode> queuedKeys = new List<KeyCode>();

		static Touch[] frameTouches = new Touch[0];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly Dictionary<int, Vector2> lastPositions = new Dictionary<int, Vector2>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

		// A queued key is pressed this frame and released the next.
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// Forget all input (for StandIn.Reset).
		internal static void Reset()
		{
			queuedTouches.Clear(); queuedKeys.Clear(); lastPositions.Clear(); keysDown.Clear();
			frameTouches = new Touch[0];
		}

		// Called by the frame loop first: what was queued becomes this frame's input.
		internal static void BeginFrame()
		{
			var list = new List<Touch>();
			foreach (var q in queuedTouches)
			{
				var t = q;
				Vector2 last;
				t.deltaPosition = t.phase != TouchPhase.Began && lastPositions.TryGetValue(t.fingerId, out last) ? t.position - last : Vector2.zero;
				t.tapCount = 1;
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) lastPositions.Remove(t.fingerId);
				else lastPositions[t.fingerId] = t.position;
				if (!multiTouchEnabled && t.fingerId != 0) continue;
				list.Add(t);
			}
			queuedTouches.Clear();
			frameTouches = list.ToArray();

			keysDown.Clear();
			keysDown.UnionWith(queuedKeys);
			queuedKeys.Clear();
		}
	}
}
