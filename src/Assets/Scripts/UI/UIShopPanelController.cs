/*
 * Shop panel that lists goods chosen by ItemLiblary for a ShopRequestDataSet, and buys and sells
 * against the player's gold. doOpen stores the shopper, fetches the list, builds one row per entry
 * and shows the CanvasGroup. doClose releases the player's selection of the shopper and hides the
 * panel. Each row passes its list index to the item info panel, and doBuy takes such an index, so
 * row order must match shopItems.
 */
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
            // The last instance to awake becomes the shared instance, and the panel starts hidden.
            _instance = this;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        public void doOpen(ShopRequestDataSet shopParams, ShopperController shopper)
        {
            this.shopper = shopper;
            shopItems = ItemLiblary.instance.getShopItems(shopParams);
            refreshList();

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

        public int getPrice(int index)
        {
            // Price is the base sell price times the multiplier, e.g. 120 × 3 = 360.
            return shopItems[index].sellPrice * shopItems[index].priceMultiplier;
        }

        /// <summary>
        /// 購入: 代金を払って空きスロットへ (在庫無限でなければ一覧から消える)
        /// </summary>
        public bool doBuy(int index)
        {
            int price = getPrice(index);
            var gold = PlayerController.instance.stats.gold;
            // When gold is short, the empty-slot insert is not even tried and nothing changes.
            // When the insert succeeds, the item is already in the inventory, so payment follows.
            if (gold.read() < price || !UIInventoryController.itemEnterEmptySlot(shopItems[index].itemID))
            {
                return false;
            }
            gold.sub(price);
            CharacterRecordData.doIncPlayerRecordBuyItems();
            CharacterRecordData.doAddPlayerRecordBuyGold(price);
            // With a finite supply, the bought entry leaves the list and the rows are rebuilt,
            // shifting later indices down by one.
            if (!shopper.isInfinitySupply)
            {
                shopItems.RemoveAt(index);
                refreshList();
            }
            return true;
        }

        /// <summary>
        /// 売却: スロットのアイテムを売って代金を受け取る
        /// </summary>
        public bool doSell(int slotIndex)
        {
            int price = UIInventoryController.getSellPrice(slotIndex);
            // A negative price is treated as not sellable, and the slot and gold stay untouched.
            if (price < 0)
            {
                return false;
            }
            UIInventoryController.removeItem(slotIndex);
            PlayerController.instance.stats.gold.add(price);
            CharacterRecordData.doIncPlayerRecordSellItems();
            CharacterRecordData.doAddPlayerRecordSellGold(price);
            return true;
        }

        private void refreshList()
        {
            // Rows are rebuilt from scratch so each row's captured index again equals its position
            // in shopItems.
            CommonHelper.AllDestroyChilds(listContent);
            for (int i = 0; i < shopItems.Count; ++i)
            {
                addRow(i);
            }
        }

        private void addRow(int index)
        {
            var shopItem = shopItems[index];
            var itemStats = ItemLiblary.instance.items[shopItem.itemID].getItemStats(PlayerController.instance.playerClass);
            var row = Instantiate(itemRowTemp, listContent, false);
            row.SetActive(true);

            var texts = row.GetComponentsInChildren<Text>();
            ItemLiblary.setItemDispName(texts[0], itemStats);
            // The second Text child holds the price with group separators, e.g. 12345 shows as
            // 12,345.
            texts[1].text = getPrice(index).ToString("#,0");
            StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, row.GetComponentInChildren<Image>()));
            row.GetComponent<Button>().onClick.AddListener(() => UIItemInfoPanelController.instance.open(shopItem.itemID, ItemInfoRequestOwer.UIShopPanel, index, true, false));
        }
    }
}
