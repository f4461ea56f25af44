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
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static readonly Dictionary<int, Vector2> lastPositions = new Dictionary<int, Vector2>();
		static bool mouseDown, mouseHeld, mouseUp;
		static Vector3 mouse;

		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		// A queued key is pressed this frame and released the next.
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		// Forget all input (for StandIn.Reset).
		internal static void Reset()
		{
			queuedTouches.Clear(); queuedKeys.Clear(); lastPositions.Clear(); keysDown.Clear(); keysUp.Clear();
			frameTouches = new Touch[0]; mouseDown = mouseHeld = mouseUp = false; mouse = Vector3.zero;
		}

		// Called by the frame loop first: what was queued becomes this frame's input.
		// A touch also drives mouse button 0 (Began: down, Moved/Stationary: held, Ended/Canceled: up).
		internal static void BeginFrame()
		{
			var list = new List<Touch>();
			mouseDown = mouseUp = false;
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
				mouse = new Vector3(t.position.x, t.position.y, 0f);
				if (t.phase == TouchPhase.Began) { mouseDown = true; mouseHeld = true; }
				else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary) mouseHeld = true;
				else { mouseUp = true; mouseHeld = false; }
			}
			queuedTouches.Clear();
			frameTouches = list.ToArray();

			keysUp.Clear();
			keysUp.UnionWith(keysDown);
			keysDown.Clear();
			keysDown.UnionWith(queuedKeys);
			keysUp.ExceptWith(keysDown);
			queuedKeys.Clear();
		}
	}
}
