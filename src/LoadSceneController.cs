/*
 * Drives the character load screen: after a one-second wait it fades out the cover and fills the
 * slot buttons from the saved character summaries. Choosing a character loads its save data into
 * Universe, fades the cover in and then loads the system scene; choosing a new game fades in and
 * loads the NewGame scene. The static hold-pointer helpers forward to the last awakened instance,
 * so one must exist before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class LoadSceneController : MonoBehaviour
	{
		static string newGameSceneName =  "NewGame";

		public bool initialized;
		private float waitTime = 1.0f;

		public CanvasGroup cover;
		public CanvasGroup exitDialog;
		public CanvasGroup characterSelectPanel;
		public Button addCharacterSlotButton;
		public CanvasGroup slotPurchaseDialog;

		public GameObject swordCharacterPrefabs;
		public GameObject axeCharacterPrefabs;
		public GameObject daggerCharacterPrefabs;
		public GameObject RIPPrefab;

		public Image holdPointer;


		private static LoadSceneController _instance;
		public static LoadSceneController instance
		{
			get { return(_instance); }
		}

		private void Awake()
		{
			_instance = this;
		}

		private void Start()
		{
			StartCoroutine(init());
		}

		private IEnumerator init()
		{
			// The cover fades out and the buttons are built only after this delay; initialized
			// turns true at the end.
			yield return new WaitForSeconds(waitTime);
			CommonHelper.canvasGroupFader(cover, false, 1.0f, Ease.OutExpo);
			loadCharactersSummary();
			initialized = true;
		}

		public void updateButtons()
		{
			loadCharactersSummary();
		}

		public static void updateHoldPointer(bool visible, Vector2 position, float progress)
		{
			CommonHelper.updateHoldPointer(_instance.holdPointer, visible, position, progress);
		}

		public static void updateHoldPointer(RectTransform rectTransform, Vector2 pos, bool visible, float progress)
		{
			CommonHelper.updateHoldPointer(_instance.holdPointer, rectTransform, pos, visible, progress);
		}

		private void loadCharactersSummary()
		{
			int slotCount = Universe.getCharacterSlotCount();
			var data = Gatekeeper.loadCharactersSummury();
			int getCount = 0;
			var loadNewBtns = GetComponentsInChildren<UILoadNewCharacterButton>(true);
			var summaryBtns = GetComponentsInChildren<UICharacterSummuryButton>(true);
			// Characters fill the summary buttons in the dictionary's enumeration order until
			// slotCount is reached; each gets its CharacterFrame children cleared and a fresh
			// prefab for its class or RIP state.
			if(data.characters.Count > 0)
			{
				foreach(string key in data.characters.Keys)
				{
					if(getCount < slotCount && getCount < data.characters.Count)
					{
						loadNewBtns[getCount].gameObject.SetActive(false);
						CharacterSummary value = data.characters[key];
						summaryBtns[getCount].characterSummary = value;
						summaryBtns[getCount].gameObject.SetActive(true);
						summaryBtns[getCount].updateButtonDisp();
						var parent = summaryBtns[getCount].transform.Find("CharacterFrame");
						CommonHelper.AllDestroyChilds(parent);
						setCharacterPrefab(value.playerClass, parent, value.isRIP);
						getCount++;
					}
					else
					{
						break;
					}
				}
			}

			// Remaining indices below slotCount show a load-new button, and the rest hide both.
			// Example: slotCount 3, one character and five button pairs give a summary at 0,
			// load-new at 1 and 2, and nothing at 3 and 4.
			for(int i = getCount; i < loadNewBtns.Length; i++)
			{
				if(i < slotCount)
				{
					loadNewBtns[i].gameObject.SetActive(true);
					summaryBtns[i].gameObject.SetActive(false);
				}
				else
				{
					loadNewBtns[i].gameObject.SetActive(false);
					summaryBtns[i].gameObject.SetActive(false);
				}
			}

			// The add-slot button disappears once slotCount reaches
			// UserCommonStatus.CharacterSlotMax.
			addCharacterSlotButton.gameObject.SetActive(slotCount < UserCommonStatus.CharacterSlotMax);
		}

		private GameObject setCharacterPrefab(Universe.PlayerClass playerClass, Transform parent, bool isRIP)
		{
			return(CommonHelper.setCharacterPrefab(playerClass, parent, isRIP, swordCharacterPrefabs, axeCharacterPrefabs, daggerCharacterPrefabs, RIPPrefab));
		}

		public void onAddCharacterSlotButton()
		{
			UICharacterSlotAddController.instance.doOpen();
		}

		public void doLoadCharacter(string id)
		{
			Universe.currentCharacterSaveData = Gatekeeper.loadCharacterData(id);
			goPlay();
		}

		private void goPlay()
		{
			var tweener = CommonHelper.canvasGroupFader(cover, true, 0.8f, Ease.OutExpo);
			tweener.OnComplete(() =>
			{
				StartCoroutine(Universe.loadSystemScene());
			});
		}


		/* 新規キャラ作成画面 */
		public void doNewGame()
		{
			// Scene loading starts only after the 0.6-second cover fade-in completes, so the
			// switch happens behind an opaque cover.
			var tweener = CommonHelper.canvasGroupFader(cover, true, 0.6f, Ease.OutExpo);
			tweener.OnComplete(() =>
			{
				StartCoroutine(loadNewgameScene());
			});
		}

		private IEnumerator loadNewgameScene()
		{
			// Polls each frame until the async load finishes; in the default single mode the new
			// scene replaces the current one.
			var ao = SceneManager.LoadSceneAsync(newGameSceneName);
			while(!ao.isDone)
			{
				yield return null;
			}
		}
	}
}
