/*
 * Singleton credits panel: opening fades its CanvasGroup in over fadeInTime with fadeInEase, and
 * closing hides it at once.
 */
using UnityEngine;
using DG.Tweening;

namespace SyvoNo.Triglav
{
	public class UICreditsController : MonoBehaviour {

		private static UICreditsController _instance;
		public static UICreditsController instance {
			get {
				return _instance;
			}
		}

		public float fadeInTime = 1.2f;
		public Ease fadeInEase;

		void Awake() {
			_instance = this;
		}

		public void doOpen()
		{
			fadein();
		}

		public void doClose()
		{
			invisible();
		}

		public void fadein()
		{
			var ch = GetComponent<CanvasGroup>();
			// Stops any running tween on the group so a fade still in progress cannot override
			// this one.
			ch.DOKill();
			CommonHelper.canvasGroupFader(ch, true, fadeInTime, fadeInEase);
		}

		public void invisible()
		{
			var ch = GetComponent<CanvasGroup>();
			ch.DOKill();
			CommonHelper.setEnableCanvasGroup(ch, false);
		}
	}

}//SyvoNo.Triglav
