/*
 * Holds an item's stats per player class, plus a common set that takes precedence; the two checks
 * test the chosen stats' type flags.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    [System.Serializable]
    public class ItemStatsDataSetClassSet
    {
        public ItemStatsDataSet common, sword, axe, dagger;

        public ItemStatsDataSet getItemStats(Universe.PlayerClass playerClass)
        {
            // common wins whenever set; otherwise the class entry is used, and any other class
            // value gives null.
            ItemStatsDataSet rt = common;
            if (rt == null)
            {
                switch (playerClass)
                {
                    case Universe.PlayerClass.Sword: rt = sword; break;
                    case Universe.PlayerClass.Axe: rt = axe; break;
                    case Universe.PlayerClass.Dagger: rt = dagger; break;
                }
            }
            return rt;
        }

        public bool isNosave(Universe.PlayerClass playerClass)
        {
            var iss = getItemStats(playerClass);
            // Tests the combination of Nosave and Freshy; cantStorageUpload adds Puppet and
            // NoStorage to the same test.
            return CommonHelper.checkItemType(iss.itemType, ItemType.Nosave | ItemType.Freshy);
        }

        public bool cantStorageUpload(Universe.PlayerClass playerClass)
        {
            var iss = getItemStats(playerClass);
            return CommonHelper.checkItemType(iss.itemType, ItemType.Puppet | ItemType.Nosave | ItemType.Freshy | ItemType.NoStorage);
        }
    }
}
