/*
 * Starts a new game when its button is clicked. The listener is added on enable and removed on
 * disable, so it is never attached twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	// Loadシーンの空きスロットボタン（新規キャラ作成へ）
	public class UILoadNewCharacterButton : MonoBehaviour {

		void OnEnable()
		{
			GetComponent<Button>().onClick.AddListener(onClick);
		}

		void OnDisable()
		{
			GetComponent<Button>().onClick.RemoveListener(onClick);
		}

		private void onClick()
		{
			LoadSceneController.instance.doNewGame();
		}
	}

}//SyvoNo.Triglav
