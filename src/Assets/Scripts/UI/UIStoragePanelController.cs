/*
 * Storage panel whose contents are loaded through Gatekeeper on open and saved back after each
 * deposit or withdrawal. doOpen fills storageItems, reads the slot limit from Universe and
 * rebuilds the rows. doPutIn moves an inventory slot's item in, and doTakeOut moves a listed item
 * into an empty inventory slot. Rows pass their index to the item info panel, so the list is
 * sorted before rows are built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// アイテム預かり所 (全キャラクター共有)
    /// </summary>
    public class UIStoragePanelController : MonoBehaviour
    {
        public bool isOpen;

        /// <summary>アイテムの行を並べる親</summary>
        public Transform listContent;
        /// <summary>アイテム1行のテンプレート (子に アイコンの Image と 名前の Text) listContent の外に置く</summary>
        public GameObject itemRowTemp;

        public List<StorageDataSet> storageItems = new List<StorageDataSet>();
        public int slotCount;
        public StorageController storage;

        private static UIStoragePanelController _instance;
        public static UIStoragePanelController instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            _instance = this;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        public void doOpen(StorageController storage)
        {
            this.storage = storage;
            Gatekeeper.loadStorageItems(storageItems);
            slotCount = Universe.getStorageSlotCount();
            refreshList();

            isOpen = true;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), true);
        }

        public void doClose()
        {
            isOpen = false;
            if (PlayerController.instance != null && storage != null) PlayerController.instance.unselectTarget(storage.gameObject);
            storage = null;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
        }

        /// <summary>
        /// 預ける: スロットのアイテムを預かり所へ
        /// </summary>
        public bool doPutIn(int slotIndex)
        {
            string itemID = UIInventoryController.getSlot(slotIndex).itemID;
            // Refused when storage is full or ItemLiblary rules the item out for the player's
            // class. The ID is read before removal so it can be stored.
            if (storageItems.Count >= slotCount || ItemLiblary.checkCantStorageUpload(itemID, PlayerController.instance.playerClass))
            {
                return false;
            }
            UIInventoryController.removeItem(slotIndex);
            storageItems.Add(new StorageDataSet(itemID));
            // Saved right after each change, so the persisted list follows every move.
            Gatekeeper.saveStorageItems(storageItems);
            refreshList();
            return true;
        }

        /// <summary>
        /// 引き出す: 預かり所のアイテムを空きスロットへ
        /// </summary>
        public bool doTakeOut(int index)
        {
            // The item stays in storage when no inventory slot takes it.
            if (!UIInventoryController.itemEnterEmptySlot(storageItems[index].itemID))
            {
                return false;
            }
            storageItems.RemoveAt(index);
            Gatekeeper.saveStorageItems(storageItems);
            refreshList();
            return true;
        }

        private void refreshList()
        {
            // Sorting first keeps each row's captured index aligned with storageItems.
            storageItems.Sort();
            CommonHelper.AllDestroyChilds(listContent);
            // Only the first slotCount entries get rows, e.g. 25 stored with 20 slots shows 20.
            for (int i = 0; i < storageItems.Count && i < slotCount; ++i)
            {
                addRow(i);
            }
        }

        private void addRow(int index)
        {
            var storageItem = storageItems[index];
            var itemStats = ItemLiblary.instance.items[storageItem.itemID].getItemStats(PlayerController.instance.playerClass);
            var row = Instantiate(itemRowTemp, listContent, false);
            row.SetActive(true);

            // The first Text child gets the name; storage rows show no price.
            ItemLiblary.setItemDispName(row.GetComponentInChildren<Text>(), itemStats);
            StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, row.GetComponentInChildren<Image>()));
            row.GetComponent<Button>().onClick.AddListener(() => UIItemInfoPanelController.instance.open(storageItem.itemID, ItemInfoRequestOwer.UIStoragePanel, index, true, false));
        }
    }
}
