/*
 * Represents one stored item as an ID and its type. Items sort by the library's type priority and
 * then by ID, and lists convert to and from a JSON array of ID strings. The type is looked up in
 * the shared item library for a player class, so the library must be loaded before the ID-only
 * constructor or jsonToItemList is used.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class StorageDataSet : IComparable<StorageDataSet>
    {

        public string itemID;
        public ItemType itemType;

        /// <summary>
        /// Parameterless constructor leaves both fields at their defaults.
        /// </summary>
        public StorageDataSet()
        {
        }

        public StorageDataSet(string itemID)
        {
            this.itemID = itemID;
            autoSetItemType();
        }

        public StorageDataSet(string itemID, ItemType itemType)
        {
            this.itemID = itemID;
            this.itemType = itemType;
        }

        public void autoSetItemType()
        {
            // Uses the current player's class, so PlayerController.instance must exist. An unknown
            // ID leaves itemType unchanged.
            Universe.PlayerClass pcClass = PlayerController.instance.playerClass;

            var items = ItemLiblary.instance.items;
            if (items.ContainsKey(itemID) == true)
            {
                var itemStats = items[itemID].getItemStats(pcClass);
                itemType = itemStats.itemType;
            }
        }

        public int CompareTo(StorageDataSet other)
        {
            if (other == null) return 1;

            if (this.itemType == other.itemType)
            {
                // Same-type items order by ID using string.CompareTo, which follows culture rules.
                return this.itemID.CompareTo(other.itemID);
            }
            else
            {
                return ItemLiblary.getItemSortPriority(itemType) - ItemLiblary.getItemSortPriority(other.itemType);
            }
        }

        /// <summary>
        /// Builds the array text by hand and skips null or empty IDs; for example the IDs a, empty
        /// and b give ["a","b"], and an empty list gives [].
        /// </summary>
        public static string listConvertToJson(List<StorageDataSet> list)
        {
            var builder = new System.Text.StringBuilder();
            builder.Append('[');
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(item.itemID) == false)
                {
                    builder.Append('\"');
                    builder.Append(item.itemID);
                    builder.Append('\"');
                    builder.Append(',');
                }
            }
            // Length is above 1 only if an ID was appended after '[', so this removes the trailing
            // comma and nothing else.
            if (builder.Length > 1) builder.Length--;
            builder.Append(']');

            return builder.ToString();
        }

        /// <summary>
        /// Clears the caller's list and refills it. IDs missing from items are dropped silently,
        /// and each kept entry takes its type from the stats for pcClass.
        /// </summary>
        public static void jsonToItemList(string json, Dictionary<string, ItemStatsDataSetClassSet> items, Universe.PlayerClass pcClass, List<StorageDataSet> list)
        {
            if (list.Count > 0)
            {
                list.Clear();
            }

            String[] itemIDs = JsonConvert.DeserializeObject<String[]>(json);

            foreach (String itemID in itemIDs)
            {
                if (items.ContainsKey(itemID) == true)
                {
                    ItemStatsDataSet itemStats = items[itemID].getItemStats(pcClass);
                    list.Add(new StorageDataSet(itemID, itemStats.itemType));
                }
            }
        }

    }
}
