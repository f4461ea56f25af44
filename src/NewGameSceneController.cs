/*
 * Runs the new-character screen: Awake hides the three error panels, and Start fades out the cover
 * and gathers the info panels. Picking a class fades in the name panel and shows only that class's
 * info panel and selector; submitting a name validates it, saves a new summary and save data, then
 * fades the cover in and loads the system scene. Error panels are toggled instantly, and their
 * interactable flag doubles as the record of which one is visible.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using SyvoNo.Triglav;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav
{
	public class NewGameSceneController : MonoBehaviour
	{
		public bool initialized;

		public CanvasGroup cover;

		public GameObject swordSelector;
		public GameObject axeSelector;
		public GameObject daggerSelector;
		public Text firstNavigationText;


		public CanvasGroup nameInputPanel;
		public Button okButton;
		public CanvasGroup errorMessage_empty;
		public CanvasGroup errorMessage_invalid;
		public CanvasGroup errorMessage_used;

		private Universe.PlayerClass selectedPlayerClass;
		private UINewInfoPanel[] infoPanels;

		private static NewGameSceneController _instance;
		public static NewGameSceneController instance
		{
			get { return(_instance); }
		}

		private void Awake()
		{
			_instance = this;
			setPanelDisp(errorMessage_empty,false);
			setPanelDisp(errorMessage_invalid,false);
			setPanelDisp(errorMessage_used,false);
		}

		private void Start()
		{
			init();
		}

		private void init()
		{
			panelFade(cover, false);
			initInfoPanels();
			initialized = true;
		}

		private void initInfoPanels()
		{
			infoPanels = GetComponentsInChildren<UINewInfoPanel>();
		}

		/*
		 * キャラクター選択
		 */
		public void openNameInputPanel(int selectIndex)
		{
			firstNavigationText.DOFade(0.0f, 0.5f);
			selectedPlayerClass = selectIndexToPlayerClass(selectIndex);
			panelFade(nameInputPanel, true);
			openInfoPanel(selectedPlayerClass);
		}

		/// <summary>
		/// Maps a selector index to a class: 1 is Axe, 2 is Dagger, and any other value, including
		/// 0 or a negative, falls back to Sword.
		/// </summary>
		private static Universe.PlayerClass selectIndexToPlayerClass(int selectIndex)
		{
			var playerClass = Universe.PlayerClass.Sword;
			switch(selectIndex)
			{
			case 1:
				playerClass = Universe.PlayerClass.Axe;
				break;
			case 2:
				playerClass = Universe.PlayerClass.Dagger;
				break;
			}
			return(playerClass);
		}

		/*
		 * 名前入力
		 */
		public void closeNameInputPanel()
		{
			panelFade(nameInputPanel, false);
			diapError(0);
		}

		private void openInfoPanel(Universe.PlayerClass selected)
		{
			// Each info panel's isOpen is set from whether it matches the selection, and the
			// selector object for that panel's class is activated or deactivated to match.
			foreach(UINewInfoPanel panel in infoPanels)
			{
				bool doOpen = panel.playerClass == selected;
				panel.isOpen = doOpen;

				GameObject target = null;
				switch(panel.playerClass)
				{
					case Universe.PlayerClass.Sword:
						target = swordSelector;
						break;
					case Universe.PlayerClass.Axe:
						target = axeSelector;
						break;
					case Universe.PlayerClass.Dagger:
						target = daggerSelector;
						break;
				}
				if(target != null)
				{
					target.SetActive(doOpen);
				}
			}
		}

		public void onEnterName()
		{
			var field = nameInputPanel.GetComponentInChildren<InputField>();
			string inputStr = field.text;
			// An empty name shows the empty error without consulting saved data; otherwise a
			// nonzero check result is shown as an error, and zero creates the character.
			if(!string.IsNullOrEmpty(inputStr))
			{
				var error = checkCharacterName(inputStr);
				if(error == 0)
				{
					doCreateNewCharacter(inputStr);
				}
				else
				{
					diapError(error);
				}
			}
			else
			{
				diapError(1);
			}
		}

		public void onValueChangeNameInputField(string text)
		{
			diapError(0);
			// Typing clears any shown error, and OK stays disabled while the field is empty.
			okButton.interactable = !string.IsNullOrEmpty(text);
		}

		private void diapError(int errorIndex)
		{
			// Shows the requested panel and hides the others; any other index, such as 0, hides
			// all. Panels are hidden only when currently interactable, which setPanelDisp keeps in
			// step with visibility.
			switch(errorIndex)
			{
				case 1://空文字
					setPanelDisp(errorMessage_empty, true);
					if(errorMessage_invalid.interactable)
					{
						setPanelDisp(errorMessage_invalid, false);
					}
					if(errorMessage_used.interactable)
					{
						setPanelDisp(errorMessage_used, false);
					}
					break;
				case 2://無効な文字
					setPanelDisp(errorMessage_invalid, true);
					if(errorMessage_empty.interactable)
					{
						setPanelDisp(errorMessage_empty, false);
					}
					if(errorMessage_used.interactable)
					{
						setPanelDisp(errorMessage_used, false);
					}
					break;
				case 3://使われている
					setPanelDisp(errorMessage_used, true);
					if(errorMessage_empty.interactable)
					{
						setPanelDisp(errorMessage_empty, false);
					}
					if(errorMessage_invalid.interactable)
					{
						setPanelDisp(errorMessage_invalid, false);
					}
					break;
				default:
					if(errorMessage_empty.interactable)
					{
						setPanelDisp(errorMessage_empty, false);
					}
					if(errorMessage_invalid.interactable)
					{
						setPanelDisp(errorMessage_invalid, false);
					}
					if(errorMessage_used.interactable)
					{
						setPanelDisp(errorMessage_used, false);
					}
					break;
			}
		}

		/// <summary>
		/// Returns 3 when any key of the stored characters summary equals the name exactly, else 0.
		/// </summary>
		private int checkCharacterName(string name)
		{
			int result = 0;
			var summary = Gatekeeper.loadCharactersSummury();
			foreach(string key in summary.characters.Keys)
			{
				if(key == name)
				{
					result = 3;
					break;
				}
			}
			return(result);
		}

		private void doCreateNewCharacter(string name)
		{
			// The summary is saved before the full save data, and both before the transition
			// starts; the new save data becomes Universe's current character.
			var sum = new CharacterSummary(name, selectedPlayerClass, CharacterSaveData.defaultLastFloorName, CharacterSaveData.defaultEnterIndex, 0, 0, 0, 0, 0.0f);
			Universe.currentCharacterSaveData = new CharacterSaveData(Application.version, sum.id, name, selectedPlayerClass);
			Gatekeeper.saveCharacterSummary(sum);
			Gatekeeper.saveCharacterData(Universe.currentCharacterSaveData);
			goPlay();
		}

		/* 遷移 */
		private void goPlay()
		{
			var tweener = panelFade(cover, true);
			tweener.OnComplete(() =>
			{
				StartCoroutine(Universe.loadSystemScene());
			});
		}


		/* ユーティリティ */
		private static Tweener panelFade(CanvasGroup canvasGroup, bool isIn)
		{
			// Fading out takes 0.6 seconds, and fading in takes 0.8.
			return(CommonHelper.canvasGroupFader(canvasGroup, isIn, !isIn ? 0.6f : 0.8f, Ease.OutExpo));
		}

		private static void setPanelDisp(CanvasGroup canvasGroup, bool isDisp)
		{
			// Applies instantly with no tween, so error panels appear and vanish at once.
			canvasGroup.blocksRaycasts = isDisp;
			canvasGroup.interactable = isDisp;
			canvasGroup.alpha = !isDisp ? 0 : 1;
		}
	}
}
