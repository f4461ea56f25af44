/*
 * Runs in-app purchases of two consumable products through Unity IAP and routes each outcome to
 * the panel that asked for it. The first instance survives scene loads and starts store
 * initialization in Awake. When initialization ends, initialized is set whether it succeeded or
 * failed, so a failure reads as both flags true, and only then can it be retried. A successful
 * purchase goes to the resurrection or slot panel: a true return completes the transaction, and
 * false leaves it pending. Failures, including buying before the store is ready, go to the same
 * panels' failure handlers.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace SyvoNo.Triglav
{
	// アプリ内課金（Unity IAP）。復活とキャラクタースロット追加の消費型アイテム
	public class IAP_Manager : MonoBehaviour, IStoreListener {

		public const string ResurrectionProductID = "resurrection";
		public const string CharacterSlotProductID = "character_slot";

		// 開発用：課金せずに復活（常にfalse）
		public static bool debugBypassMode = false;

		private static IAP_Manager _instance;
		public static IAP_Manager instance {
			get {
				return _instance;
			}
		}

		// 初期化処理が終わった（成功・失敗とも）
		public bool initialized;
		// 初期化に失敗した
		public bool initFaild;

		private IStoreController storeController;

		private void Awake()
		{
			// Later copies destroy themselves, so only one store listener exists across scene
			// loads.
			if (_instance != null && _instance != this) {
				Destroy(gameObject);
				return;
			}
			_instance = this;
			DontDestroyOnLoad(gameObject);
			initializePurchasing();
		}

		private void initializePurchasing()
		{
			// Both flags reset first, so code waiting on initialized sees false until this attempt
			// ends.
			initialized = false;
			initFaild = false;
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			builder.AddProduct(ResurrectionProductID, ProductType.Consumable);
			builder.AddProduct(CharacterSlotProductID, ProductType.Consumable);
			UnityPurchasing.Initialize(this, builder);
		}

		public void retryInitializePurchasing()
		{
			// Retries only after a finished attempt has failed; during an attempt or after success
			// it does nothing.
			if (initialized && initFaild) {
				initializePurchasing();
			}
		}

		public string getLocalizedPriceString(string productId)
		{
			if (storeController == null) {
				// Empty until the store is ready, so price labels show nothing instead of reaching
				// a null controller.
				return string.Empty;
			}
			return storeController.products.WithID(productId).metadata.localizedPriceString;
		}

		public void doResurrectPurchase()
		{
			buyProduct(ResurrectionProductID);
		}

		public void doAddCharacterSlotPurchase()
		{
			buyProduct(CharacterSlotProductID);
		}

		private void buyProduct(string productId)
		{
			if (storeController != null) {
				storeController.InitiatePurchase(productId);
			} else {
				// Without a controller the purchase fails at once as unavailable, so the panel
				// still gets its failure callback.
				purchaseFaild(productId, PurchaseFailureReason.PurchasingUnavailable);
			}
		}

		private void purchaseFaild(string productId, PurchaseFailureReason reason)
		{
			// An unknown product id matches no case and the failure is dropped.
			switch (productId) {
			case ResurrectionProductID:
				UICharacterDeleteResurrectController.instance.purchaseFaildResurrectByMoney(reason);
				break;
			case CharacterSlotProductID:
				UICharacterSlotAddController.instance.onCharacterSlotAddPurchaseFaild(reason);
				break;
			}
		}

		//---- IStoreListener
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			storeController = controller;
			initialized = true;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("IAP initialize failed: " + error);
			initFaild = true;
			initialized = true;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			bool result = false;
			switch (args.purchasedProduct.definition.id) {
			case ResurrectionProductID:
				result = UICharacterDeleteResurrectController.instance.purchasedResurrectByMoney();
				break;
			case CharacterSlotProductID:
				result = UICharacterSlotAddController.instance.onCharacterSlotAddPurchased();
				break;
			}
			// Pending keeps the transaction open for a later ProcessPurchase; an unknown product
			// id also stays pending.
			return result ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			purchaseFaild(product.definition.id, failureReason);
		}
	}

}//SyvoNo.Triglav
