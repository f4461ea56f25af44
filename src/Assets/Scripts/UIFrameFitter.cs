/*
 * Sizes the main camera and the UI frame, bottom bar and touch area to the current screen. doFit
 * runs once SystemRoot reports Complete and again in every LateUpdate. It does work only when
 * Camera.main exists and the screen size differs from the last fitted size. Regular scenes derive
 * the camera size and frame from the screen aspect and the Universe inventory height, while the
 * two store system scenes use fixed camera sizes and stretch the frame over its parent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

namespace SyvoNo.Triglav {
	[DisallowMultipleComponent]
	public class UIFrameFitter : MonoBehaviour {

		private static UIFrameFitter _instance;
		public static UIFrameFitter instance {
			get {
				return _instance;
			}
		}

		public RectTransform bottom;
		public RectTransform frame;
		public RectTransform stageTouchArea;
		[HideInInspector]
		public Rect windowRect = new Rect();
		Vector2 currentScreenSize = new Vector2();
		float baseHoleSize;
		Universe universe;
		CanvasScaler canvasScaler;
		/// <summary>
		/// Static, so it holds the scene name recorded by the most recent Awake.
		/// </summary>
		static string currentSceneName;
		static float defaultStageTouchAreaBottom = 170f;
		static float upStageTouchAreaBottom = 256f;

		private void Awake()
		{
			_instance = this;
			init();
		}

		private IEnumerator Start()
		{
			while (SystemRoot.state != SystemRoot.State.Complete) {
				yield return null;
			}
			doFit();
		}

		private void init()
		{
			currentSceneName = SceneManager.GetActiveScene().name;
		}

		void LateUpdate()
		{
			doFit();
		}

		void doFit()
		{
			if (Camera.main != null) {
				var screenSize = new Vector2(Screen.width, Screen.height);
				// currentScreenSize starts at zero, so the first call with a camera always fits;
				// it is updated after every branch, so no refit happens until the size changes.
				if (currentScreenSize != screenSize) {
					if (currentSceneName != "_System_googleplay"
						&& currentSceneName != "_System_appstore") {
						if(universe == null)
							universe = Universe.instance;

						// Equals 9H / 16W, which is 1 on a 9:16 portrait screen: 1080x1920 gives 9
						// / (1080 / 120) = 1, while 1080x2340 gives about 1.22, enlarging the
						// camera size on taller screens.
						float orthographic = 9f / (Screen.width / (Screen.height / 16f));
						Vector2 screenScale = this.ScreenScale;

						float inventoryHight = universe.inventryHeight;
						bottom.sizeDelta = new Vector2(bottom.sizeDelta.x, inventoryHight);

						Camera.main.orthographicSize = universe.cameraDefaultSize * orthographic;
						// The frame is raised by half the bottom bar's height and its height
						// reduced by the full bar height, leaving it above the bar.
						frame.anchoredPosition = new Vector2(0f, bottom.sizeDelta.y/2);
						frame.sizeDelta = new Vector2(Screen.width * screenScale.x, Screen.height * screenScale.y * orthographic - bottom.sizeDelta.y );

						windowRect = frame.rect;
					}
					else if (currentSceneName == "_System_googleplay") {
						frame.anchoredPosition = default(Vector2);
						frame.anchorMin = new Vector2(0f, 0f);
						frame.anchorMax = new Vector2(1f, 1f);
						frame.sizeDelta = default(Vector2);
						bottom.pivot = new Vector2(0.5f, 1f);
						bottom.anchoredPosition = default(Vector3);
						Camera.main.orthographicSize = 240f;
						var cameraVibration = Camera.main.GetComponent<CameraVibrationController>();
						cameraVibration.defaultLocalPosition = new Vector3(cameraVibration.defaultLocalPosition.x, 0f, cameraVibration.defaultLocalPosition.z);
					}
					else if (currentSceneName == "_System_appstore") {
						frame.anchoredPosition = default(Vector2);
						frame.anchorMin = new Vector2(0f, 0f);
						frame.anchorMax = new Vector2(1f, 1f);
						frame.sizeDelta = default(Vector2);
						bottom.pivot = new Vector2(0.5f, 1f);
						bottom.anchoredPosition = default(Vector3);
						Camera.main.orthographicSize = 400f;
						var cameraVibration = Camera.main.GetComponent<CameraVibrationController>();
						cameraVibration.defaultLocalPosition = new Vector3(cameraVibration.defaultLocalPosition.x, 0f, cameraVibration.defaultLocalPosition.z);
					}
					currentScreenSize = screenSize;
				}
			}
		}

		static RectTransform[] getChildRectTransforms(RectTransform current)
		{
			return current.GetComponentsInChildren<RectTransform>();
		}

		/// <summary>
		/// Looks up the parent CanvasScaler once and caches it.
		/// </summary>
		Vector2 ScreenScale {
			get {
				if (canvasScaler == null) {
					canvasScaler = GetComponentInParent<CanvasScaler>();
				}
				return Universe.UIScreenScale(canvasScaler);
			}
		}

		public void changeStageTouchArea(bool isUp)
		{
			float x, y, width, height;
			CommonHelper.getRectTransformRect(stageTouchArea, out x, out y, out width, out height);
			// Only the height changes: 256 when isUp, otherwise 170; position and width are kept.
			height = isUp ? upStageTouchAreaBottom : defaultStageTouchAreaBottom;
			CommonHelper.setRectTransformRect(stageTouchArea, x, y, width, height);
		}
	}

}//SyvoNo.Triglav
