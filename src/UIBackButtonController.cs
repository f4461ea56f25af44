/*
 * Forwards a back press to the exit dialog's instance, doing nothing when none exists.
 */
using UnityEngine;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class UIBackButtonController : MonoBehaviour
	{
		public void doBack()
		{
			if(UIExitDialogController.instance != null)
			{
				UIExitDialogController.instance.doBackProc();
			}
		}
	}
}
