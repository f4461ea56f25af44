// The player's hand for the example and the tests: find objects in the loaded scenes, tap buttons and toggles as a
// touch would, tap the stage, and run frames until something holds.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SyvoNo.Triglav.Example
{
	public static class Driver
	{
		// The first T on an object of that name in the loaded scenes or DontDestroyOnLoad (inactive ones too).
		public static T Find<T>(string objectName) where T : Component
		{
			foreach (var c in FindAll<T>()) if (c.gameObject.name == objectName) return c;
			return null;
		}

		// Every T in the loaded scenes (inactive ones too) and on the active DontDestroyOnLoad objects.
		public static List<T> FindAll<T>() where T : Component
		{
			var result = new List<T>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
					result.AddRange(root.GetComponentsInChildren<T>(true));
			foreach (var c in UnityEngine.Object.FindObjectsOfType<T>()) if (!result.Contains(c)) result.Add(c);
			return result;
		}

		public static bool IsSceneLoaded(string sceneName)
		{
			return SceneManager.GetSceneByName(sceneName).isLoaded;
		}

		// A touch reaches an object that is active and under no CanvasGroup that blocks raycasts off.
		public static bool CanTouch(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			for (var t = go.transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.blocksRaycasts) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}

		// A tap on a UI object: pointer down, up and click to its handlers, as the EventSystem sends them.
		// False when the touch could not reach it.
		public static bool Tap(GameObject go)
		{
			if (!CanTouch(go)) return false;
			var data = Pointer(go);
			foreach (var h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(data);
			foreach (var h in Handlers<IPointerUpHandler>(go)) h.OnPointerUp(data);
			foreach (var h in Handlers<IPointerClickHandler>(go)) h.OnPointerClick(data);
			return true;
		}

		// A long press: pointer down, the frames of the hold, pointer up (no click: the hold is what is wanted).
		public static bool Hold(GameObject go, float seconds)
		{
			if (!CanTouch(go)) return false;
			var data = Pointer(go);
			foreach (var h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(data);
			StandIn.RunSeconds(seconds);
			foreach (var h in Handlers<IPointerUpHandler>(go)) h.OnPointerUp(data);
			return true;
		}

		static PointerEventData Pointer(GameObject go)
		{
			return new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
		}

		// The event system reaches only enabled behaviours.
		static List<T> Handlers<T>(GameObject go)
		{
			var list = new List<T>();
			foreach (var h in go.GetComponents<T>())
				if (!(h is Behaviour b) || b.isActiveAndEnabled) list.Add(h);
			return list;
		}

		public static bool Tap(Component c) { return Tap(c.gameObject); }

		// Taps the button of that name; false when there is none or the touch can't reach it.
		public static bool TapButton(string objectName)
		{
			var b = Find<Button>(objectName);
			return b != null && Tap(b.gameObject);
		}

		// Types into an input field (its onValueChanged fires) and ends the edit (onEndEdit).
		public static void Type(InputField field, string text)
		{
			field.text = text;
			field.onEndEdit.Invoke(field.text);
		}

		// Screen position of a UI object (its world position: the canvases are screen-sized overlays).
		public static Vector2 ScreenPoint(GameObject go)
		{
			return go.transform is RectTransform ? (Vector2)go.transform.position : StageToScreen(go.transform.position);
		}

		// Screen point of a stage position, through the main camera.
		public static Vector2 StageToScreen(Vector3 stagePosition)
		{
			var cam = Camera.main;
			return cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(stagePosition);
		}

		// A tap on the stage: the finger goes down this frame and up the next.
		public static void TapStage(Vector2 stagePosition)
		{
			var screen = StageToScreen(stagePosition);
			StandIn.QueueTouch(screen, TouchPhase.Began);
			StandIn.Step();
			StandIn.QueueTouch(screen, TouchPhase.Ended);
			StandIn.Step();
		}

		// Frames until the condition holds; throws with what was awaited when it doesn't within maxSeconds.
		public static void RunUntil(Func<bool> condition, string what, float maxSeconds = 30f)
		{
			if (!StandIn.RunUntil(condition, (int)(maxSeconds / StandIn.frameTime)))
				throw new TimeoutException("Waited " + maxSeconds + " s for: " + what);
		}

		public static void WaitForScene(string sceneName, float maxSeconds = 30f)
		{
			RunUntil(() => IsSceneLoaded(sceneName), "scene " + sceneName, maxSeconds);
		}

		// Until the System scene has put the character on its floor and handed control to the player.
		public static void WaitForField(float maxSeconds = 30f)
		{
			RunUntil(() => SystemRoot.state == SystemRoot.State.Complete && Universe.isUserControllEnabled
				&& PlayerController.instance != null && PlayerController.instance.initialized, "the field", maxSeconds);
		}
	}
}
