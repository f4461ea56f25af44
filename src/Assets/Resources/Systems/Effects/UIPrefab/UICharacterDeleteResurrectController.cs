/*
 * Shows one character's details with a choice of buttons: a living character can only be deleted,
 * while a dead one can be resurrected through an in-app purchase. The dead one can also be deleted
 * in the load scene or quit in the field. The purchase goes through IAP_Manager, and the result
 * comes back through purchasedResurrectByMoney or purchaseFaildResurrectByMoney. doResurrection
 * takes the save data from storage or from the live player, clears the dead flag, and saves it. It
 * then refreshes the load scene's buttons or restarts play, and reports the outcome in a response
 * dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


namespace SyvoNo.Triglav
{
    public class UICharacterDeleteResurrectController : MonoBehaviour
    {
        /// <summary>
        /// Kept in step with the panel's CanvasGroup by visiblePanel.
        /// </summary>
        bool _isOpen = false;
		public bool isOpen
		{
			get
            {
                return _isOpen;
            }
		}

        public GameObject swordCharacterPrefabs;
        public GameObject axeCharacterPrefabs;
        public GameObject daggerCharacterPrefabs;

        public Transform characterFrame;

        public Text characterNameText;
        public Text lastFloorText;
        public Text expText;
        public Text goldText;
        public Text killText;
        public Button resurrectByMoneyButton;
        public Button deleteButton;
        public Button quitButton;
        public Text resurrectPriceText;

        public CanvasGroup responseDialog;
        public Text responceText_complete;
        public Text responceText_cancel;
        public Text responceText_failed;

        /// <summary>
        /// Shown in place of the price when the store is not ready; Japanese gets the _jp text and
        /// every other language gets _en.
        /// </summary>
        public string offlineText_jp = "未接続";
        public string offlineText_en = "Offline";

        string resurrectionLocalizedPrice;

        void Awake()
        {
            _instance = this;
        }

        IEnumerator Start()
        {
            while (IAP_Manager.instance == null) yield return null;
            while (!IAP_Manager.instance.initialized) yield return null;
        }

        static UICharacterDeleteResurrectController _instance;
        public static UICharacterDeleteResurrectController instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Set at the end of doOpen and cleared by doClose; resurrection and deletion act only
        /// while it is non-null.
        /// </summary>
        CharacterSummary targetCharacterSummary = null;

        /// <summary>
        /// キャラクター情報を開きます。
        /// </summary>
        /// <param name="characterName"></param>
        public void doOpen(string characterName)
        {
            CommonHelper.setEnableCanvasGroup(responseDialog, false);
            // If no summary is found for the name, nothing opens.
            CharacterSummary targetCharacterSummary = Gatekeeper.loadCharacterSummary(characterName);
            if (targetCharacterSummary != null) doOpen(targetCharacterSummary);
        }


        public void doOpen(CharacterSummary characterSummary)
        {
            // A live SystemRoot means the player is in the field rather than on the load screen.
            bool isInField = SystemRoot.instance != null;

            if (!characterSummary.isRIP)
            {
                resurrectByMoneyButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(true);
                quitButton.gameObject.SetActive(false);
            }
            else
            {
                // The purchase button is usable only when the store has initialized without
                // failure; setupResurrectionPrice applies the same rule again afterwards.
                bool isEnableButton = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;
                resurrectByMoneyButton.gameObject.SetActive(true);
                resurrectByMoneyButton.interactable = isEnableButton;
                // In the field a dead character offers Quit instead of Delete; on the load screen
                // it offers Delete instead of Quit.
                deleteButton.gameObject.SetActive(!isInField);
                quitButton.gameObject.SetActive(isInField);
            }

            openProc();

            // Removes the previously shown model before the one for this class is placed in the
            // frame.
            CommonHelper.AllDestroyChilds(characterFrame);
            setCharacterPrefab(characterSummary.playerClass, characterFrame);

            lastFloorText.text = CommonHelper.makeFloorName(characterSummary.lastFloorName);
            characterNameText.text = characterSummary.name;
            // "#,0" adds group separators and drops decimals, so 1234567 is shown as 1,234,567.
            expText.text = characterSummary.experience.ToString("#,0");
            goldText.text = characterSummary.gold.ToString("#,0");
            killText.text = characterSummary.kill.ToString("#,0");

            targetCharacterSummary = characterSummary;
        }

        public void doClose()
        {
            CommonHelper.setEnableCanvasGroup(responseDialog, false);
            targetCharacterSummary = null;
            visiblePanel(false);
        }

        GameObject setCharacterPrefab(Universe.PlayerClass playerClass, Transform parent)
        {
            return CommonHelper.setCharacterPrefab(playerClass, parent, false,
                swordCharacterPrefabs, axeCharacterPrefabs, daggerCharacterPrefabs,null);
        }

        void openProc()
        {
            visiblePanel(true);
            setupResurrectionPrice();
        }

        /// <summary>
        /// When the store is not ready, the label shows the offline text, the button is disabled,
        /// and IAP_Manager is asked to retry initialization so that a later open can show the
        /// price.
        /// </summary>
        void setupResurrectionPrice()
        {
            bool isEnableButton = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;
            resurrectionLocalizedPrice = IAP_Manager.instance.getLocalizedPriceString("resurrection");
            resurrectPriceText.text = isEnableButton ? resurrectionLocalizedPrice : selectOfflineText();
            resurrectByMoneyButton.interactable = isEnableButton;
            if(!isEnableButton)IAP_Manager.instance.retryInitializePurchasing();
        }

        string selectOfflineText()
        {
            switch (Universe.instance.language)
            {
                case SystemLanguage.Japanese:
                    return offlineText_jp;
                default:
                    return offlineText_en;
            }
        }

        void visiblePanel(bool isVisible)
        {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, isVisible);
            _isOpen = isVisible;
        }

        /// <summary>
        /// Returns false when no wait cover controller exists, in which case nothing is changed.
        /// </summary>
        static bool setUIWaitCover(bool isEnable)
        {
            if (UIWaitCoverController.instance != null)
            {
                UIWaitCoverController.instance.isOpen = isEnable;
                return true;
            }
            return false;
        }

        public void onResurrectByMoneyButton()
        {
            // In bypass mode the store is skipped and the character is resurrected at once.
            // Otherwise the wait cover stays up until doResurrection or
            // purchaseFaildResurrectByMoney clears it.
            if (!IAP_Manager.debugBypassMode)
            {
                setUIWaitCover(true);
                IAP_Manager.instance.doResurrectPurchase();
            }
            else
            {
                doResurrection();
            }
        }

        public bool purchasedResurrectByMoney()
        {
            return doResurrection();
        }

        public void purchaseFaildResurrectByMoney(PurchaseFailureReason purchaseFailureReason)
        {
            setUIWaitCover(false);
            responseDisp(false, purchaseFailureReason);
        }

        /// <summary>
        /// Hides all three response texts and then shows one: complete on success, cancel for
        /// UserCancelled, and failed for any other reason.
        /// </summary>
        void responseDisp(bool isComplete, PurchaseFailureReason failureReason)
        {
            //ヒント表示テキストスイッチ
            responceText_complete.gameObject.SetActive(false);
            responceText_cancel.gameObject.SetActive(false);
            responceText_failed.gameObject.SetActive(false);

            if (isComplete)
            {
                    //success
                    responceText_complete.gameObject.SetActive(true);
            }
            else
            {
                if (failureReason == PurchaseFailureReason.UserCancelled)
                {
                    responceText_cancel.gameObject.SetActive(true);
                }
                else
                {
                    responceText_failed.gameObject.SetActive(true);
                }
            }
            CommonHelper.setEnableCanvasGroup(responseDialog, true);
        }

        /// <summary>
        /// Returns true only when save data was found and saved. In the load scene the data is read
        /// from storage by id, and that branch is checked first. In the field it is taken from the
        /// current player. In any other case, or when no data comes back, the failed text is shown,
        /// because Unknown is passed as the reason.
        /// </summary>
        public bool doResurrection()
        {
            bool isComp = false;
            setUIWaitCover(false);
            if (targetCharacterSummary != null)
            {
                CharacterSaveData csd = null;
                if (LoadSceneController.instance != null)
                {
                    csd = Gatekeeper.loadCharacterData(targetCharacterSummary.id);
                }
                else if (SystemRoot.instance != null)
                {
                    csd = PlayerController.instance.getUpdatedSaveData();
                }
                if (csd != null)
                {
                    // Clearing isRIP and saving is the actual resurrection; the calls that follow
                    // only refresh the screen.
                    csd.isRIP = false;
                    Gatekeeper.saveCharacterData(csd);
                    isComp = true;
                    if (LoadSceneController.instance != null)
                    {
                        LoadSceneController.instance.updateButtons();
                    }
                    else if (SystemRoot.instance != null)
                    {
                        doRestartPlay(csd);
                    }
                }
            }
            responseDisp(isComp, PurchaseFailureReason.Unknown);
            return isComp;
        }

        public void onResurrectForDev()
        {
            doResurrection();
        }

        public void onResurrectByScarabButton()
        {
        }

        public void onDeleteCharacterButton()
        {
            if (targetCharacterSummary != null)
            {
                // The list is refreshed and the panel closed only when removal reports success; a
                // false result leaves the panel open.
                if (Gatekeeper.removeCharacter(targetCharacterSummary.name))
                {
                    LoadSceneController.instance.updateButtons();
                    doClose();
                }
            }
        }

        //----------------------------------------------------
        public void onQuit()
        {
            UIExitDialogController.deadToQuit();
        }

        /// <summary>
        /// Makes the resurrected data the current character, covers the UI, and reloads the system
        /// scene to resume play with it.
        /// </summary>
        void doRestartPlay(CharacterSaveData csd)
        {
            Universe.currentCharacterSaveData = csd;
            UIRoot.setCover(true);
            StartCoroutine(Universe.loadSystemScene());
        }
    }
}
