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
            storageItems.Sort();
            slotCount = Universe.getStorageSlotCount();

            CommonHelper.AllDestroyChilds(listContent);
            for (int i = 0; i < storageItems.Count && i < slotCount; ++i)
            {
                addRow(storageItems[i]);
            }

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

        private void addRow(StorageDataSet storageItem)
        {
            var itemStats = ItemLiblary.instance.items[storageItem.itemID].getItemStats(PlayerController.instance.playerClass);
            var row = Instantiate(itemRowTemp, listContent, false) as GameObject;
            row.SetActive(true);

            ItemLiblary.setItemDispName(row.GetComponentInChildren<Text>(), itemStats);
            StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, row.GetComponentInChildren<Image>()));
        }
    }
}
