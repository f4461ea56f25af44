using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace SyvoNo.Triglav
{
	public class UIExitDialogController : MonoBehaviour {

		private static UIExitDialogController _instance;
		public static UIExitDialogController instance {
			get {
				return _instance;
			}
		}

		const int DeadToQuitSceneIndex = 2;

		public bool isOpen;

		public CanvasGroup cover;
		public GameObject messageQuit;
		public GameObject messageLoad;
		public GameObject messageTitle;
		public Button okButton;
		public Button cancelButton;

		int toScene;

		void Awake() {
			_instance = this;
		}

		private void LateUpdate()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && !UIWaitCoverController.checkIsOpen()) {
				if (UIRoot.instance != null) {
					UIRoot.resetForceClosePanels();
				}
				doOpenDialog();
			}
		}

		public void doBackProc()
		{
			doOpenDialog();
		}

		public void doOpenDialog()
		{
			isOpen = true;

			var scene = SceneManager.GetActiveScene();
			if (scene.buildIndex <= 1) {
				toScene = 0;
				onClickOk();
				return;
			}
			if (scene.buildIndex == 2) {
				toScene = 1;
				onClickOk();
				return;
			}
			if (scene.buildIndex == 3) {
				toScene = 2;
				onClickOk();
				return;
			}

			messageQuit.SetActive(false);
			messageLoad.SetActive(true);
			messageTitle.SetActive(false);
			toScene = 2;
			var canvasGroup = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(canvasGroup, true);
			Time.timeScale = 0f;
		}

		void OnEnable()
		{
			okButton.onClick.AddListener(onClickOk);
			cancelButton.onClick.AddListener(onClickCancel);
		}

		void OnDisable()
		{
			okButton.onClick.RemoveListener(onClickOk);
			cancelButton.onClick.RemoveListener(onClickCancel);
		}

		void onClickOk()
		{
			isOpen = false;
			Time.timeScale = 1f;
			if (toScene == 0) {
				#if !UNITY_EDITOR
				Application.Quit();
				#endif
			} else {
				CommonHelper.canvasGroupFader(cover, true, 0.8f, Ease.OutExpo).OnComplete(() => {
					StartCoroutine(doLoadScene(toScene));
				});
			}
		}

		static IEnumerator doLoadScene(int index)
		{
			DG.Tweening.DOTween.KillAll();
			var ao = SceneManager.LoadSceneAsync(index);
			while (!ao.isDone) {
				yield return null;
			}
		}

		void onClickCancel()
		{
			isOpen = false;
			Time.timeScale = 1f;
			var canvasGroup = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(canvasGroup, false);
		}

		public static void deadToQuit()
		{
			_instance.StartCoroutine(doLoadScene(DeadToQuitSceneIndex));
		}
	}

}//SyvoNo.Triglav
