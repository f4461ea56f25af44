/*
 * Item info window that shows an item's name, icon and stats for the current player class, and
 * offers one action depending on who opened it. The two open overloads store the context
 * (inventory slot or panel item, lock state, or treasure box) and share show. show fills the texts
 * and picks the buttons: Get only for a treasure box, and the trade button only for the shop or
 * storage. Button clicks run the matching shop, storage or inventory action and close the window
 * only when that action reports success.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// アイテム情報ウィンドウ (名前と性能)
    /// </summary>
    public class UIItemInfoPanelController : MonoBehaviour
    {
        /// <summary>
        /// Read by UIRoot to rank UI state and to force-close; show and doClose keep it in step
        /// with the canvas group.
        /// </summary>
        public bool isOpen;

        public Image icon;
        public Text nameText;
        public Text statsText;
        /// <summary>宝箱から開いた時の取得ボタン</summary>
        public Button getButton;
        /// <summary>ショップ / 預かり所から開いた時の 購入 , 売却 , 引き出す , 預ける ボタン (子の Text に動作と値段)</summary>
        public Button tradeButton;

        public string itemID;
        public ItemInfoRequestOwer owner;
        /// <summary>
        /// -1 means no slot, as when opened from a treasure box.
        /// </summary>
        public int slotIndex = -1;
        public bool isPanelItem;
        public bool isLock;

        /// <summary>
        /// Set only by the treasure-box overload; cleared by the other overload and on close.
        /// </summary>
        private TreasuryBoxController treasuryBox;

        // _900 で終わるアイテムIDは特別品
        const string extraItemIDMagicNumber = "_900";
        /// <summary>
        /// Tint for those items when no valid colorOverride is given.
        /// </summary>
        static readonly Color extraItemColor = new Color(1f, 0.8f, 0.2f);

        private static UIItemInfoPanelController _instance;
        public static UIItemInfoPanelController instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            _instance = this;
            // Starts hidden through the canvas group rather than by deactivating the object, so
            // the object stays active and the button listeners from OnEnable stay attached.
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        void OnEnable()
        {
            // Paired with OnDisable, so re-enabling never adds duplicate listeners.
            getButton.onClick.AddListener(onClickGet);
            tradeButton.onClick.AddListener(onClickTrade);
        }

        void OnDisable()
        {
            getButton.onClick.RemoveListener(onClickGet);
            tradeButton.onClick.RemoveListener(onClickTrade);
        }

        /// <summary>
        /// インベントリ , ショップ , 預かり所のアイテム
        /// </summary>
        /// <param name="isPanelItem">true: ショップ / 預かり所の一覧のアイテム , false: インベントリのスロット</param>
        public void open(string itemID, ItemInfoRequestOwer owner, int slotIndex, bool isPanelItem, bool isLock)
        {
            this.slotIndex = slotIndex;
            this.isPanelItem = isPanelItem;
            this.isLock = isLock;
            // Dropping the box means a later Get cannot act on a box from an earlier opening.
            this.treasuryBox = null;
            show(itemID, owner);
        }

        /// <summary>
        /// 宝箱のアイテム
        /// </summary>
        public void open(string itemID, ItemInfoRequestOwer owner, TreasuryBoxController treasuryBox, bool itemGetButtonInteractable)
        {
            this.slotIndex = -1;
            // Treasure items have no inventory slot and no lock.
            this.isLock = false;
            this.treasuryBox = treasuryBox;
            getButton.interactable = itemGetButtonInteractable;
            show(itemID, owner);
        }

        private void show(string itemID, ItemInfoRequestOwer owner)
        {
            this.itemID = itemID;
            this.owner = owner;

            // Stats are fetched for the player's current class, so the same item can read
            // differently per class.
            var itemStats = ItemLiblary.instance.items[itemID].getItemStats(PlayerController.instance.playerClass);
            ItemLiblary.setItemDispName(nameText, itemStats);
            statsText.text = makeStatsText(itemStats);
            StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, icon));

            // At most one of the two buttons shows; an inventory owner gets neither.
            getButton.gameObject.SetActive(owner == ItemInfoRequestOwer.TreasuryBox);
            tradeButton.gameObject.SetActive(owner == ItemInfoRequestOwer.UIShopPanel || owner == ItemInfoRequestOwer.UIStoragePanel);
            tradeButton.interactable = !isLock;
            // Storage reads Take out for a panel item and Put in for an inventory item. In the
            // shop, a panel item priced 1200 reads Buy 1,200, and an inventory item reads Sell
            // with its sell price.
            tradeButton.GetComponentInChildren<Text>(true).text = owner != ItemInfoRequestOwer.UIShopPanel ? (isPanelItem ? "Take out" : "Put in")
                : isPanelItem ? "Buy " + UIShopPanelController.instance.getPrice(slotIndex).ToString("#,0")
                : "Sell " + UIInventoryController.getSellPrice(slotIndex).ToString("#,0");

            isOpen = true;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), true);
        }

        public void doClose()
        {
            isOpen = false;
            treasuryBox = null;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        /// <summary>
        /// 取得ボタン: 宝箱のアイテムを空きスロットへ
        /// </summary>
        void onClickGet()
        {
            // Without an empty slot nothing changes; only on success is the box emptied and both
            // windows closed, so a full inventory leaves everything as it was.
            if (UIInventoryController.itemEnterEmptySlot(itemID))
            {
                treasuryBox.emptyEnd();
                UITreasuryBoxViewController.instance.close();
                doClose();
            }
        }

        /// <summary>
        /// ショップ: 購入 / 売却 , 預かり所: 引き出す / 預ける
        /// </summary>
        void onClickTrade()
        {
            bool done = owner == ItemInfoRequestOwer.UIShopPanel
                ? (isPanelItem ? UIShopPanelController.instance.doBuy(slotIndex) : UIShopPanelController.instance.doSell(slotIndex))
                : (isPanelItem ? UIStoragePanelController.instance.doTakeOut(slotIndex) : UIStoragePanelController.instance.doPutIn(slotIndex));
            // A refused trade keeps the window open on the same item.
            if (done)
            {
                doClose();
            }
        }

        public static Color getItemQualityColor(string itemID, string colorOverride)
        {
            Color color;
            // A parsable override wins; an unparsable one falls through to the ID rule.
            if (!string.IsNullOrEmpty(colorOverride) && ColorUtility.TryParseHtmlString(colorOverride, out color))
            {
                return color;
            }
            // e.g. sword_900 gets the extra tint and sword_100 stays white.
            return itemID.EndsWith(extraItemIDMagicNumber) ? extraItemColor : Color.white;
        }

        private static string makeStatsText(ItemStatsDataSet s)
        {
            var sb = new StringBuilder();
            // Ranges are keyed on the high end only. A negative range keeps its larger magnitude
            // in High, so it still shows.
            if (s.damageHigh != 0) sb.AppendLine("Damage " + s.damageLow + " - " + s.damageHigh);
            if (s.defenseHigh != 0) sb.AppendLine("Defense " + s.defenseLow + " - " + s.defenseHigh);
            addStat(sb, "Defense", s.defense);
            addStat(sb, "Strength", s.strength);
            addStat(sb, "Dexterity", s.dexterity);
            addStat(sb, "Vitality", s.vitality);
            addStat(sb, "Attack Time", s.attackTime);
            addStat(sb, "Range", s.range);
            addStat(sb, "Speed", s.speed);
            addStat(sb, "Special", s.special);
            addStat(sb, "Leech", s.leech);
            addStat(sb, "Reflect", s.reflect);
            addStat(sb, "Luck", s.luck);
            addStat(sb, "Heal", s.sa_vitality_charge);
            addStat(sb, "Experience", s.sa_experience);
            addStat(sb, "Gold", s.sa_gold);
            addStat(sb, "Strength (lasting)", s.sa_strength);
            addStat(sb, "Defense (lasting)", s.sa_defense);
            addStat(sb, "Dexterity (lasting)", s.sa_dexterity);
            addStat(sb, "Vitality (lasting)", s.sa_vitality);
            // TrimEnd drops the final line break, so there is no trailing empty line; an item with
            // no stats gives an empty text.
            return sb.ToString().TrimEnd();
        }

        private static void addStat(StringBuilder sb, string label, float value)
        {
            // Zero values are skipped, so only the item's nonzero effects are listed.
            if (value != 0f)
            {
                // The format gives an explicit sign and up to two decimals: 1.5 shows +1.5, -0.25
                // shows -0.25 and 2 shows +2.
                sb.AppendLine(label + " " + value.ToString("+0.##;-0.##"));
            }
        }
    }
}
