using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// ショップ
    /// </summary>
    public class UIShopPanelController : MonoBehaviour
    {
        public bool isOpen;

        /// <summary>商品の行を並べる親</summary>
        public Transform listContent;
        /// <summary>商品1行のテンプレート (子に アイコンの Image と 名前 , 値段の Text) listContent の外に置く</summary>
        public GameObject itemRowTemp;

        public List<ShopPriceDataSet> shopItems = new List<ShopPriceDataSet>();
        public ShopperController shopper;

        private static UIShopPanelController _instance;
        public static UIShopPanelController instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            _instance = this;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        public void doOpen(ShopRequestDataSet shopParams, ShopperController shopper)
        {
            this.shopper = shopper;
            shopItems = ItemLiblary.instance.getShopItems(shopParams);

            CommonHelper.AllDestroyChilds(listContent);
            foreach (var shopItem in shopItems)
            {
                addRow(shopItem);
            }

            isOpen = true;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), true);
        }

        public void doClose()
        {
            isOpen = false;
            if (PlayerController.instance != null && shopper != null) PlayerController.instance.unselectTarget(shopper.gameObject);
            shopper = null;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        private void addRow(ShopPriceDataSet shopItem)
        {
            var itemStats = ItemLiblary.instance.items[shopItem.itemID].getItemStats(PlayerController.instance.playerClass);
            var row = Instantiate(itemRowTemp, listContent, false) as GameObject;
            row.SetActive(true);

            var texts = row.GetComponentsInChildren<Text>();
            ItemLiblary.setItemDispName(texts[0], itemStats);
            texts[1].text = (shopItem.sellPrice * shopItem.priceMultiplier).ToString("#,0");
            StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, row.GetComponentInChildren<Image>()));
        }
    }
}
