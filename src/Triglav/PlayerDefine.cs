/*
 * Builds, on first request, a table for each player class giving how many items of each category
 * may be equipped at once. Helm, Armor, Gloves, Boots and Mantle get one, Ring gets two, and
 * weapons and shields get the counts passed per class. Every other listed category gets slotMax.
 * Each category is also entered ORed with NoStorage under the same count, so a NoStorage item
 * shares its base limit.
 */
using System.Collections.Generic;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// プレイヤークラスごとの定義
    /// </summary>
    public static class PlayerDefine
    {
        // 装備できる分類 (NoStorage 付きも同じ数)
        private static readonly ItemType[] categories = new ItemType[]
        {
            ItemType.Other, ItemType.Potion, ItemType.Puppet, ItemType.Helm, ItemType.Ring, ItemType.Armor,
            ItemType.Gloves, ItemType.Boots, ItemType.Sword, ItemType.Axe, ItemType.Dagger, ItemType.Shield,
            ItemType.Mantle, ItemType.Freshy, ItemType.Nosave,
        };

        // 消耗品 , その他はスロット数まで
        const int slotMax = 12;

        /// <summary>
        /// Null until the first getEquipLimit call fills it; it holds only the Sword, Axe and
        /// Dagger classes.
        /// </summary>
        private static Dictionary<Universe.PlayerClass, Dictionary<ItemType, int>> equipLimits;

        /// <summary>
        /// 分類ごとの同時装備数の上限
        /// </summary>
        public static Dictionary<ItemType, int> getEquipLimit(Universe.PlayerClass playerClass)
        {
            // Filled once. The dictionaries returned afterwards are the cached ones, so a caller
            // that changes one changes it for every later call.
            if (equipLimits == null)
            {
                equipLimits = new Dictionary<Universe.PlayerClass, Dictionary<ItemType, int>>();
                //                                                     Sword  Axe  Dagger Shield
                equipLimits.Add(Universe.PlayerClass.Sword,  makeLimit(1,     0,   0,     1));
                equipLimits.Add(Universe.PlayerClass.Axe,    makeLimit(0,     1,   0,     0));
                equipLimits.Add(Universe.PlayerClass.Dagger, makeLimit(0,     0,   1,     1));
            }
            // Any class other than the three added makes this indexer throw KeyNotFoundException.
            return equipLimits[playerClass];
        }

        private static Dictionary<ItemType, int> makeLimit(int sword, int axe, int dagger, int shield)
        {
            var limit = new Dictionary<ItemType, int>();
            foreach (var category in categories)
            {
                int count;
                switch (category)
                {
                    case ItemType.Helm:
                    case ItemType.Armor:
                    case ItemType.Gloves:
                    case ItemType.Boots:
                    case ItemType.Mantle:  count = 1; break;
                    case ItemType.Ring:    count = 2; break;
                    case ItemType.Sword:   count = sword; break;
                    case ItemType.Axe:     count = axe; break;
                    case ItemType.Dagger:  count = dagger; break;
                    case ItemType.Shield:  count = shield; break;
                    default:               count = slotMax; break;
                }
                limit.Add(category, count);
                // makeLimit(1, 0, 0, 1) gives Sword and Sword | NoStorage → 1, Axe → 0 and Potion
                // → 12. No category in the list carries NoStorage, so these two keys never
                // collide.
                limit.Add(category | ItemType.NoStorage, count);
            }
            return limit;
        }
    }
}
