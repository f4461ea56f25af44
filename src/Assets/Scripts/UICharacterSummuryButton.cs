/*
 * Fills a saved-character button from its CharacterSummary and routes clicks: a living character
 * is loaded, and a dead one opens the delete/resurrect dialog. The click listener is attached in
 * OnEnable and removed in OnDisable, so it is registered once per enable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SyvoNo.Triglav
{
	public class UICharacterSummuryButton : MonoBehaviour {
		public Text nameText;
		public Text floorText;
		public Text playeTimeText;

		public CharacterSummary characterSummary;

		void OnEnable()
		{
			addEventListener();
		}

		void OnDisable()
		{
			removeEventListener();
		}

		public void updateButtonDisp()
		{
			if (characterSummary.isRIP) {
				//ボタン倒し禁止
				var eventButton = GetComponent<UIButtonHoldDownEvent>();
				if(eventButton != null)
					eventButton.enabled = false;
			}
			if (nameText != null) {
				nameText.text = characterSummary.name;
			}
			if (floorText != null) {
				floorText.text = CommonHelper.makeFloorName(characterSummary.lastFloorName);
			}
			if (playeTimeText != null) {
				System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(characterSummary.playTime);
				// Days are folded into the hour field so play time past a day keeps counting:
				// 90061 seconds is 1 day 1:01:01 and prints as 25:01:01.
				playeTimeText.text = string.Format("{0:00}:{1:D2}:{2:D2}", timeSpan.Days * 24 + timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			}
		}

		private void addEventListener()
		{
			var button = GetComponent<Button>();
			button.onClick.AddListener(onClick);
		}

		private void removeEventListener()
		{
			var button = GetComponent<Button>();
			button.onClick.RemoveListener(onClick);
		}

		private void onClick()
		{
			if (!characterSummary.isRIP) { 
				LoadSceneController.instance.doLoadCharacter(characterSummary.id);
			} else {
				UICharacterDeleteResurrectController.instance.doOpen(characterSummary);
			}
		}

		/// <summary>
		/// Opens the dialog whether or not isRIP is set, unlike onClick.
		/// </summary>
		public void doHolddownSlot()
		{
			UICharacterDeleteResurrectController.instance.doOpen(characterSummary);
		}
	}

}//SyvoNo.Triglav
