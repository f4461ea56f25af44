/*
 * Shows a purchase panel for an extra character slot and reports the purchase result. Opening the
 * panel reads the localized price from IAP_Manager, or shows offline text and disables the OK
 * button while retrying initialization. Pressing OK raises the wait cover and starts the purchase.
 * The success and failure callbacks lower the cover, add a slot on success, and show one of three
 * result messages.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;

namespace SyvoNo.Triglav
{
	public class UICharacterSlotAddController : MonoBehaviour {

		/// <summary>
		/// Set in Awake; the last instance to wake is the one reached through instance.
		/// </summary>
		private static UICharacterSlotAddController _instance;
		public static UICharacterSlotAddController instance {
			get {
				return _instance;
			}
		}

		public string offlineText_jp = "未接続";
		public string offlineText_en = "Offline";

		//UI部品群
		public UnityEngine.UI.Text priceText;
		public UnityEngine.UI.Button okButton;
		public CanvasGroup responseDialog;
		public UnityEngine.UI.Text responceText_complete;
		public UnityEngine.UI.Text responceText_cancel;
		public UnityEngine.UI.Text responceText_failed;

		private string characterSlotLocalizedPrice;

		private void Awake()
		{
			_instance = this;
		}

		/// <summary>
		/// Only waits until IAP_Manager exists and reports initialized; nothing runs after the
		/// waits.
		/// </summary>
		private IEnumerator Start()
		{
			while (IAP_Manager.instance == null) {
				yield return null;
			}
			while (!IAP_Manager.instance.initialized) {
				yield return null;
			}
		}

		public void doOpen()
		{
			init();

			CommonHelper.setEnableCanvasGroup(responseDialog, false);
			var canvasGroup = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(canvasGroup, true);
		}

		public void doClose()
		{
			CommonHelper.setEnableCanvasGroup(responseDialog, false);
			var canvasGroup = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(canvasGroup, false);
		}

		private void init()
		{
			setupAddCharacterSlotPrice();
		}

		private void setupAddCharacterSlotPrice()
		{
			// The price counts as usable only if initialization finished and did not fail.
			bool isInitialized = IAP_Manager.instance.initialized && !IAP_Manager.instance.initFaild;
			characterSlotLocalizedPrice = IAP_Manager.instance.getLocalizedPriceString("character_slot");
			priceText.text = isInitialized == true ? characterSlotLocalizedPrice : selectOfflineText();
			okButton.interactable = isInitialized;
			if (!isInitialized) {
				IAP_Manager.instance.retryInitializePurchasing();
			}
		}

		private string selectOfflineText()
		{
			string result = offlineText_en;

			switch (Universe.instance.language) {
			case SystemLanguage.Japanese:
				result = offlineText_jp;
				break;
			default:
				//Hit nothing.
				break;
			}

			return result;
		}

		private void doAddCharacterSlot(int currentSlotCount)
		{
			Universe.updateCharacterSlotCount(currentSlotCount+1);
		}

		public void onStartPurchaseButton()
		{
			setUIWaitCover(true);
			IAP_Manager.instance.doAddCharacterSlotPurchase();
		}

		public bool onCharacterSlotAddPurchased()
		{
			bool result = false;
			int currentCount = Universe.getCharacterSlotCount();
			// Slots are capped at three: with 2 slots the count becomes 3 and the result is true;
			// with 3 nothing is added and the failure message is shown.
			if (currentCount < 3) {
				doAddCharacterSlot(currentCount);
				LoadSceneController.instance.updateButtons();
				result = true;
			}
			setUIWaitCover(false); 
			responseDisp(result); 
			return result;
		}

		public void onCharacterSlotAddPurchaseFaild(PurchaseFailureReason purchaseFailureReason)
		{
			setUIWaitCover(false); 
			responseDisp(false, purchaseFailureReason); 
		}

		/// <summary>
		/// All three messages are hidden first so exactly one is visible; any failure other than a
		/// user cancel, including the default Unknown, shows the generic failure text.
		/// </summary>
		private void responseDisp(bool isComplete,
			PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
		{
			responceText_complete.gameObject.SetActive(false);
			responceText_cancel.gameObject.SetActive(false);
			responceText_failed.gameObject.SetActive(false);
			if (isComplete) {
				responceText_complete.gameObject.SetActive(true);
			} else {
				if (failureReason == PurchaseFailureReason.UserCancelled) {
					responceText_cancel.gameObject.SetActive(true);
				} else {
					responceText_failed.gameObject.SetActive(true);
				}
			}
			CommonHelper.setEnableCanvasGroup(responseDialog, true);
		}

		/// <summary>
		/// UI全体を押せなくしてクルクル出す処理
		/// </summary>
		/// <returns><c>true</c>, if UI wait cover was set, <c>false</c> otherwise.</returns>
		/// <parameter name="isEnable">If set to <c>true</c> is enable.</parameter>
		private static bool setUIWaitCover(bool isEnable)
		{
			// Returns false and changes nothing when no wait cover exists in the scene.
			if (UIWaitCoverController.instance != null) {
				UIWaitCoverController.instance.isOpen = isEnable; 
				return true;
			}
			return false;
		}
	}

}//SyvoNo.Triglav
