/*
 * Loads item stats from a JSON text asset into a dictionary keyed by item ID, then fills in
 * missing base item IDs by grouping items that share an icon name. It also reads a tab-separated
 * shop table into per-rank lists of required and randomly offered goods, copying each row's prices
 * onto the matching item stats. Awake sets the static instance and runs these steps in a fixed
 * order: doLoad must come before initShopData, because pricing writes into the loaded items.
 * getShopItems later builds a shop's stock from the rank lists, and static helpers answer item
 * questions through the shared instance.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace SyvoNo.Triglav
{

    public class ItemLiblary : MonoBehaviour
    {

        /// <summary>
        /// Set to true only at the end of Awake, after items, sort table, shop data, pictures and
        /// buff lookup are all built.
        /// </summary>
        public static bool initialized;

        /// <summary>
        /// A JSON object whose keys become item IDs and whose values deserialize to per-class stats
        /// sets.
        /// </summary>
        public TextAsset ItemLiblaryJson;

        /// <summary>
        /// Tab-separated text whose first line is a header; the column layout is listed in
        /// csvToShopPriceDataSetList.
        /// </summary>
        public TextAsset shopPriceCSV;

        public Sprite[] itemPictures;

        /// <key>itemID</key>
        public Dictionary<string, ItemStatsDataSetClassSet> items;

        /// <remarks>
        /// <para>Key  : Shop Rank</para>
        /// <para>Value: Shop Data</para>
        /// </remarks>
        private Dictionary<int, List<ShopPriceDataSet>> shopRandomItems;
        /// <summary>
        /// Required goods per rank. A row lands in at most one of these two dictionaries, and the
        /// required list takes precedence over the random one.
        /// </summary>
        private Dictionary<int, List<ShopPriceDataSet>> shopNecessaryItems;

        /// <summary>
        /// Its serialized buffItemsFlags is turned into a lookup by init, which Awake calls with
        /// this library.
        /// </summary>
        public LastingBuffBase lastingBuffItems = new LastingBuffBase();

        /// <summary>
        /// Static and keyed by sprite name; filled from itemPictures by initPictures.
        /// </summary>
        public static Dictionary<string, Sprite> pictures;

        /// <summary>
        /// Item type to ordering rank; read by getItemSortPriority.
        /// </summary>
        public static Dictionary<ItemType, int> itemTipeSortDic;

        /// <summary>
        /// Assigned in Awake, so instance is null until that runs.
        /// </summary>
        private static ItemLiblary _instance;

        public static ItemLiblary instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Given as the base item ID to puppets and rings whose JSON leaves it empty; see
        /// setForceBaseItemID.
        /// </summary>
        const string ringCommonBaseCommonItemID   = "ring01_100";
        const string puppetCommonBaseCommonItemID = "puppet01_100";

        void Awake()
        {
            // Must be set first because doLoad reads and writes items through instance.
            _instance = this;
            doLoad();
            initItemTypeSortDic();
            // Runs after doLoad because it calls items.ContainsKey and writes prices into the
            // loaded stats.
            initShopData();
            initPictures();

            lastingBuffItems.init(this);

            initialized = true;

        }

        public void initPictures()
        {

            pictures = new Dictionary<string, Sprite>();

            foreach (Sprite picture in itemPictures)
            {
                // Dictionary.Add throws if two sprites share a name.
                pictures.Add(picture.name, picture);
            }

        }

        private void initItemTypeSortDic()
        {
            // OrderByで並べる順
            Dictionary<ItemType, int> itemSort = new Dictionary<ItemType, int>
            {
                { ItemType.None    ,  0 },
                { ItemType.Other   ,  1 },
                { ItemType.Potion  ,  2 },
                { ItemType.Puppet  ,  3 },
                { ItemType.Helm    ,  4 },
                { ItemType.Ring    ,  5 },
                { ItemType.Armor   ,  6 },
                { ItemType.Gloves  ,  7 },
                { ItemType.Boots   ,  8 },
                { ItemType.Sword   ,  9 },
                { ItemType.Axe     , 10 },
                { ItemType.Dagger  , 11 },
                { ItemType.Shield  , 12 },
                { ItemType.Mantle  , 13 },
                { ItemType.Freshy  , 14 },
                { ItemType.Nosave  , 15 },
            };
            // Lower numbers sort first in the ascending sorts done by ShopPriceDataSet and
            // StorageDataSet; for example a Potion (2) comes before a Sword (9).
            ItemLiblary.itemTipeSortDic = itemSort;
        }

        /// <summary>
        /// returns order priority for Dictionary OrderBy()
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static int getItemSortPriority(ItemType itemType)
        {
            // The type first goes through CommonHelper.itemTypeMask with ItemType.NoStorage. A
            // result missing from the table throws KeyNotFoundException.
            return ItemLiblary.itemTipeSortDic[CommonHelper.itemTypeMask(itemType, ItemType.NoStorage)];
        }





        public void doLoad()
        {
            // Replaces the whole dictionary; the JSON object's keys become the item IDs.
            instance.items = JsonConvert.DeserializeObject<Dictionary<string, ItemStatsDataSetClassSet>>(ItemLiblaryJson.text);

            // Icon name mapped to every stats entry using that icon, in the order they were added.
            Dictionary<string, List<ItemStatsDataSet>>  iconGroup = new Dictionary<string, List<ItemStatsDataSet>>();

            // An item can hold up to four variants (common, sword, axe, dagger), and each non-null
            // one is grouped separately.
            foreach(var itemID in instance.items.Keys)
            {
                if(instance.items[itemID].common != null)
                {
                    addIconGroup(instance.items[itemID].common, itemID, iconGroup);
                }
                if (instance.items[itemID].sword != null)
                {
                    addIconGroup(instance.items[itemID].sword, itemID, iconGroup);
                }
                if (instance.items[itemID].axe != null)
                {
                    addIconGroup(instance.items[itemID].axe, itemID, iconGroup);
                }
                if (instance.items[itemID].dagger != null)
                {
                    addIconGroup(instance.items[itemID].dagger, itemID, iconGroup);
                }

            }

            // The first entry added to each group acts as its base. Later entries with an empty
            // baseItemID get that entry's id, while the first entry keeps its own value.
            foreach(var iconName in iconGroup.Keys)
            {
                string baseItemID = iconGroup[iconName][0].id;
                for (int i = 1; i < iconGroup[iconName].Count; ++i)
                {
                    if(string.IsNullOrEmpty(iconGroup[iconName][i].baseItemID))
                    {
                        iconGroup[iconName][i].baseItemID = baseItemID;
                    }
                }
            }


        }



        private static string extraItemIconMagicNumber    = "_900";
        private static string baseItemIconMagicNumber     = "_100";

        /// <summary>
        /// Stamps the item ID onto the stats, then adds to an icon group only those entries that
        /// setForceBaseItemID did not assign a base.
        /// </summary>
        private void addIconGroup(ItemStatsDataSet itemData, string itemID, Dictionary<string, List<ItemStatsDataSet>> iconGroup)
        {
            if (itemData != null)
            {
                itemData.id = itemID;
                // Puppets and rings with an empty base get a fixed common base here and skip
                // grouping. Entries that already name a base are still grouped, but doLoad leaves
                // their base unchanged because it is non-empty.
                if(setForceBaseItemID(itemData, string.Empty) == false)
                { 
                    string iconName = itemData.iconName;
                    if (iconName.EndsWith(extraItemIconMagicNumber) == true)
                    {
                        // For example, an icon named abc_900 is grouped under abc_100, so the
                        // extra item joins the base item's group.
                        iconName = iconName.Substring(0, iconName.Length - extraItemIconMagicNumber.Length) + baseItemIconMagicNumber;
                    }

                    List<ItemStatsDataSet> group;
                    if (iconGroup.ContainsKey(iconName) == false)
                    {
                        group = new List<ItemStatsDataSet>();
                        iconGroup.Add(iconName, group);
                    }
                    else
                    {
                        group = iconGroup[iconName];
                    }
                    group.Add(itemData);
                }
            }
        }


        /// <summary>
        /// JSONのRing , PuppetでbaseItemIdの指定がない場合 return true;
        /// </summary>
        /// <param name="itemData"></param>
        /// <param name="baseItemIDRequest"></param>
        /// <returns></returns>
        private bool setForceBaseItemID(ItemStatsDataSet itemData, string baseItemIDRequest)
        {
            // Returns true only when a puppet or ring base was filled in. Puppet is checked first,
            // so a type matching both gets the puppet base.
            bool ret = false;

            if (string.IsNullOrEmpty(itemData.baseItemID))
            {
                if (CommonHelper.checkItemType(itemData.itemType, ItemType.Puppet))
                {
                    baseItemIDRequest = puppetCommonBaseCommonItemID;
                    ret = true;
                }
                else if (CommonHelper.checkItemType(itemData.itemType, ItemType.Ring))
                {
                    baseItemIDRequest = ringCommonBaseCommonItemID;
                    ret = true;
                }
                // For other types with an empty base, this writes the value passed in; doLoad
                // passes string.Empty, so a null base becomes an empty string.
                itemData.baseItemID = baseItemIDRequest;
            }

            return ret;
        }



        /// <summary>
        /// Produces indented JSON with enums written as their names through StringEnumConverter.
        /// </summary>
        public static string toJson(Dictionary<string, ItemStatsDataSetClassSet> items)
        {
            return JsonConvert.SerializeObject(
                items,
                Formatting.Indented,
                new JsonConverter[] { new StringEnumConverter() }
                );
        }

     


        public void initShopData()
        {
            csvToShopPriceDataSetList(shopPriceCSV.text);
        }

        private void csvToShopPriceDataSetList(string csv)
        {
            // Both dictionaries are rebuilt on each call, but prices already copied into items
            // stay.
            shopRandomItems = new Dictionary<int, List<ShopPriceDataSet>>();
            shopNecessaryItems = new Dictionary<int, List<ShopPriceDataSet>>();
            var sr = new StringReader(csv);
            // Reads and discards the header row.
            var header = sr.ReadLine();
            // Peek returns -1 once the text is used up.
            while (sr.Peek() > -1)
            {
                var line = sr.ReadLine();
                var splits = line.Split('\t');


                // A row with fewer than nine tab fields is treated as broken by a line break
                // inside a field. The next line is joined with CRLF and the row is split again.
                // Only one extra line is joined.
                if (splits.Length < 9)
                {
                    line = line + "\r\n" + sr.ReadLine();
                    splits = line.Split('\t');
                }
                // 0サムパパ商品DB_ID
                // 1サムパバ商品販売中
                bool marketing = splits[1] == "1" ? true : false;
                // 2必須商品
                bool necessary = splits[2] == "1" ? true : false;
                // 3sampa_id
                string itemID = splits[3];
                // 4商品名 en
                string dispName = string.Empty;
                // If trimming fails, the raw line is logged and the display name stays empty.
                try
                {
                    dispName = CommonHelper.trimStartEndDoublequote(splits[4]);
                }
                catch
                {
                    Debug.Log(line);
                }
                // 5商品分類
                ItemType itemType = (ItemType)Enum.Parse(typeof(ItemType), splits[5], true);
                // 6売却価格
                int sellPrice;
                // TryParse leaves 0 when the text is not a number; the same holds for the
                // multiplier and rank below.
                int.TryParse(splits[6], out sellPrice);
                // 7売却価格倍率
                int priceMultiplier;
                int.TryParse(splits[7], out priceMultiplier);
                // 8店ランク
                int rank;
                int.TryParse(splits[8], out rank);

                var data = new ShopPriceDataSet(marketing, necessary, itemID, dispName, itemType, sellPrice, priceMultiplier, rank);

                // A row marked neither required nor on sale joins no shop list, but its prices are
                // still copied below.
                if (necessary == true)
                {
                    if (shopNecessaryItems.ContainsKey(rank) == true)
                    {
                        shopNecessaryItems[rank].Add(data);
                    }
                    else
                    {
                        List<ShopPriceDataSet> newList = new List<ShopPriceDataSet>();
                        newList.Add(data);
                        shopNecessaryItems.Add(rank, newList);
                    }
                }
                else if (marketing == true)
                {
                    if (shopRandomItems.ContainsKey(rank) == true)
                    {
                        shopRandomItems[rank].Add(data);
                    }
                    else
                    {
                        List<ShopPriceDataSet> newList = new List<ShopPriceDataSet>();
                        newList.Add(data);
                        shopRandomItems.Add(rank, newList);
                    }
                }

                // Prices go onto every variant of the item. IDs absent from the JSON are skipped.
                if (items.ContainsKey(itemID))
                {
                    setPrice(items[itemID].common, sellPrice, priceMultiplier);
                    setPrice(items[itemID].sword, sellPrice, priceMultiplier);
                    setPrice(items[itemID].axe, sellPrice, priceMultiplier);
                    setPrice(items[itemID].dagger, sellPrice, priceMultiplier);
                }

            }

        }

        private void setPrice(ItemStatsDataSet itemStats, int sellPrice, int priceMultiplier)
        {
            if (itemStats != null)
            {
                itemStats.sellPrice = sellPrice;
                itemStats.priceMultiplier = priceMultiplier;
            }
        }


        /// <summary>
        /// Includes every required item whose rank lies in the inclusive range rankL..rankH and
        /// whose type shares a bit with requests.itemTypes. It then adds up to randomItemCount
        /// random picks and sorts the result.
        /// </summary>
        public List<ShopPriceDataSet> getShopItems(ShopRequestDataSet requests)
        {
            List<ShopPriceDataSet> shopItems = new List<ShopPriceDataSet>();

            foreach (var rank in shopNecessaryItems.Keys)
            {
                if (rank >= requests.rankL && rank <= requests.rankH)
                {
                    List<ShopPriceDataSet> necessarys = shopNecessaryItems[rank];
                    for (int i = 0; i < necessarys.Count; ++i)
                    {
                        if ((necessarys[i].itemType & requests.itemTypes) != 0)
                        {
                            shopItems.Add(necessarys[i]);
                        }
                    }

                }
            }


            // The random pool takes every in-range rank regardless of type; the type filter is
            // applied per draw.
            List<ShopPriceDataSet> randoms = new List<ShopPriceDataSet>();

            foreach (var rank in shopRandomItems.Keys)
            {
                if (rank >= requests.rankL && rank <= requests.rankH)
                {
                    randoms.AddRange(shopRandomItems[rank]);
                }
            }

            int  counter = 0;
            // The number of draws is fixed at the starting pool size. A draw of the wrong type is
            // not removed and can be drawn again, so fewer than randomItemCount items may be added
            // even when enough matches exist. Because the count is checked after adding, a
            // randomItemCount of zero still adds the first matching draw.
            for (int i = 0, tries = randoms.Count; i < tries; ++i)
            {

                // Random.Range with int bounds excludes the upper bound, so the index is always
                // valid.
                int randomIndex = Random.Range(0, randoms.Count);

                if ((randoms[randomIndex].itemType & requests.itemTypes) != 0)
                {
                    shopItems.Add(randoms[randomIndex]);
                    randoms.RemoveAt(randomIndex);
                    ++counter;
                    if (counter >= requests.randomItemCount)
                    {
                        break;
                    }
                }
            }

            // Uses ShopPriceDataSet.CompareTo: type priority first, then sell price times
            // multiplier.
            shopItems.Sort();

            return shopItems;
        }

        /// <summary>
        /// Returns false for IDs not in the library; otherwise the item's stats set decides for the
        /// given class.
        /// </summary>
        public static bool checkNosave(string itemID, Universe.PlayerClass playerClass)
        {
            return instance.items.ContainsKey(itemID) && instance.items[itemID].isNosave(playerClass);
        }

        public static bool checkCantStorageUpload(string itemID, Universe.PlayerClass playerClass)
        {
            return instance.items.ContainsKey(itemID) && instance.items[itemID].cantStorageUpload(playerClass);
        }



        /// <summary>
        /// 多言語対応の切り替えが正常に働くよう
        /// </summary>
        /// <param name="text"></param>
        /// <param name="itemStats"></param>
        public static void setItemDispName(Text text, ItemStatsDataSet itemStats)
        {
            // With a language-switch component, both names are handed to it so a later language
            // change shows the right one. Without one, the English name is written directly.
            var change = text.GetComponent<UITextChangeByLanguage>();
            if (change != null)
            {
                change.en = itemStats.dispName;
                change.jp = itemStats.dispName_jp;
            }
            else
            {
                text.text = itemStats.dispName;
            }
            // The color is set in both cases, from the item ID and its color override.
            text.color = UIItemInfoPanelController.getItemQualityColor(itemStats.id, itemStats.colorOverride);
        }
    }


}
