/*
 * Maps item IDs to lists of flag indexes for lasting buffs. init builds the lookup from the
 * serialized buffItemsFlags and must run before checkLastingBuffItem. It also stores the item
 * library that addBuff uses to find stats for the player's class. doAddBuffByFlag reapplies buffs
 * for every flag that is already set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SyvoNo.Triglav
{
    [System.Serializable]
    public class LastingBuffBase
    {

        [Serializable]
        public struct BuffItemDataSet
        {
            public string itemID;
            public int    flagIndex;
        }

        [Serializable]
        public struct BuffItemFlagIndexisDataSet
        {
            public string itemID;
            public int[]  flagIndexis;
        }

        public BuffItemFlagIndexisDataSet[] buffItemsFlags;

        private Dictionary<string, int[]> _itemIDToFlagIndex;


        private ItemLiblary _itemLib;

        public void init(ItemLiblary itemLiblary)
        {
            _itemLib = itemLiblary;
            _itemIDToFlagIndex = new Dictionary<string, int[]>();

            for (int i = 0; i < buffItemsFlags.Length; ++i)
            {
                // Add throws if buffItemsFlags lists the same item ID twice.
                _itemIDToFlagIndex.Add(buffItemsFlags[i].itemID, buffItemsFlags[i].flagIndexis);
            }
        }

        /// <summary>
        /// Returns the first flag index of the item that is not yet set, or -1 if the item is
        /// unknown or all its flags are set. For example, indexes {10, 11} with flag 10 set return
        /// 11.
        /// </summary>
        public int checkLastingBuffItem(string itemID)
        {
            int retIndex = -1;

            if (_itemIDToFlagIndex.ContainsKey(itemID) == true)
            {
                for (int i = 0; i < _itemIDToFlagIndex[itemID].Length; ++i)
                {
                    if (FlagController.CheckFlag(_itemIDToFlagIndex[itemID][i]) == false)
                    {
                        retIndex = _itemIDToFlagIndex[itemID][i];
                        break;
                    }
                }
            }

            return retIndex;
        }

        public void doAddBuffByFlag(PlayerController pc)
        {
            for (int i = 0; i < buffItemsFlags.Length; ++i)
            {
                for (int j = 0; j < buffItemsFlags[i].flagIndexis.Length; ++j)
                {
                    // addBuff runs once per set flag, so an item with two set flags gets its buff
                    // twice.
                    if (FlagController.CheckFlag(buffItemsFlags[i].flagIndexis[j]) == true)
                    {
                        addBuff(pc, buffItemsFlags[i].itemID);
                    }
                }
            }
        }

        public void addBuff(PlayerController pc, string itemID)
        {
            // An ID missing from the library throws KeyNotFoundException. Stats that are null for
            // this class add no buff.
            ItemStatsDataSet itemStats = _itemLib.items[itemID].getItemStats(pc.playerClass);
            if (itemStats != null)
            {
                ItemController.addLastingBuff(pc.stats, itemStats);
            }
        }
    }
}
