/*
 * Hidden debug panel: entering the matching code clears Gatekeeper's stored upload wait time and
 * closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class DebugUIController : MonoBehaviour
	{
		public InputField codeInput;
		private const string code_UploadUnblock = "uploadunblock";


		public void doClose()
		{
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, false);
			codeInput.text = string.Empty;
		}

		public void onEndEnterCode(string code)
		{
			// Any other code is ignored, and the panel stays open with its text.
			switch(code)
			{
			case code_UploadUnblock:
				Gatekeeper.deleteBackupNextEnableUploadDateTime();
				doClose();
				break;
			}
		}
	}
}
