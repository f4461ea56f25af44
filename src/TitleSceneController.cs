/*
 * Title screen: Awake applies the saved language and mixer volumes, and Start waits for a Patcher
 * instance, runs the patch and fades out the cover. The load button fades the cover in before
 * loading the Load scene, and ten quick calls to onClickSyvoNo, while isCheadCode is set, reveal
 * the debug code panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class TitleSceneController : MonoBehaviour
	{
		static string titleSceneName = "Title";
		static string loadSceneName = "Load";

		private static TitleSceneController _instance;
		public static TitleSceneController instance
		{
			get { return(_instance); }
		}

		public CanvasGroup cover;
		public AudioMixer audioMixer;
		public CanvasGroup debugCodeCanvas;

		private int syvonoHitCount;
		private float syvonoNextHitTimeLimit;
		public bool isCheadCode = true;


		private void Awake()
		{
			_instance = this;
			init();
		}

		public IEnumerator Start()
		{
			// Polls each frame because Patcher.instance may not exist yet when this Start runs.
			while(Patcher.instance == null)
			{
				yield return null;
			}
			Patcher.doPatch();
			CommonHelper.canvasGroupFader(cover, false, 1.0f, Ease.OutCubic);
		}

		private void init()
		{
			Handheld.StopActivityIndicator();
			Universe.Language = Gatekeeper.loadLanguage();
			setMixerVolumes(Gatekeeper.loadMasterVolume(), Gatekeeper.loadBGMVolume(), Gatekeeper.loadSEVolume());
		}

		private void setMixerVolumes(float masterVolume, float bgmVolume, float seVolume)
		{
			audioMixer.SetFloat(Universe.masterVolumeName, masterVolume);
			audioMixer.SetFloat(Universe.bgmVolumeName, bgmVolume);
			audioMixer.SetFloat(Universe.seVolumeName, seVolume);
		}

		public void doLoadScene()
		{
			var tweener = CommonHelper.canvasGroupFader(cover, true, 0.8f, Ease.OutExpo);
			tweener.OnComplete(() =>
			{
				StartCoroutine(loadLoadScene());
			});
		}

		private IEnumerator loadLoadScene()
		{
			var ao = SceneManager.LoadSceneAsync(loadSceneName);
			while(!ao.isDone)
			{
				yield return null;
			}
		}

		public IEnumerator rebootTitleScene()
		{
			// Turns the cover on before reloading so the title scene reloads behind it.
			CommonHelper.setEnableCanvasGroup(cover, true);
			var ao = SceneManager.LoadSceneAsync(titleSceneName);
			while(!ao.isDone)
			{
				yield return null;
			}
		}

		/* ランキング */
		public void doRanking()
		{
		}

		public void onClickSyvoNo()
		{
			if(isCheadCode)
			{
				// Taps count as a streak only within 0.5 seconds of the previous tap; a slower tap
				// restarts the count at 1. The tenth streak tap opens the debug panel and resets
				// the count.
				if(Time.time < syvonoNextHitTimeLimit)
				{
					syvonoHitCount++;
					if(syvonoHitCount >= 10)
					{
						syvonoHitCount = 0;
						CommonHelper.setEnableCanvasGroup(debugCodeCanvas, true);
					}
				}
				else
				{
					syvonoHitCount = 1;
				}
				syvonoNextHitTimeLimit = Time.time + 0.5f;
			}
		}
	}
}
