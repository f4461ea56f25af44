/*
 * Error screen that loads the saved language into Universe on Awake, activates the
 * notGooglePlayInstall panel and quits the application from doQuit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class LVLErrorController : MonoBehaviour
	{
		public GameObject notGooglePlayInstall;
		public GameObject notLicensed;
		public GameObject connectionError;
		public GameObject serverError;

		private void Awake()
		{
			Universe.Language = Gatekeeper.loadLanguage();
			notGooglePlayInstall.SetActive(true);
		}

		public void doQuit()
		{
			Application.Quit();
		}
	}
}
