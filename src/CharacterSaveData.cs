/*
 * Serializable save record for one character: identity, class, floor position, progress totals,
 * twelve item slots with equip and lock flags, eight flag strings and a nested
 * CharacterRecordData. The constructor stamps versions and a UTC creation time and fills the
 * starting inventory from the class's initial tables. update overwrites progress and inventory
 * after play, and loadToStats pushes the saved name and totals back into a CommonStats.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class CharacterSaveData
    {
        public string createDataVersion     = string.Empty;
        public string lastUpdateDataVersion = string.Empty;
        public string id   = string.Empty;
        public string name = string.Empty;

        public Universe.PlayerClass playerClass;

        public const string defaultLastFloorName = "floor01";
        public string lastFloorName = defaultLastFloorName;

        public const int defaultEnterIndex = 0;
        /// <summary>
        /// Starts at 0, matching defaultEnterIndex, because int fields default to zero.
        /// </summary>
        public int enterIndex;

        public long experience;
        public long gold;
        public long kill;

        public float playTime;

        public bool isRIP;

        public string creatDateTime;
        public string updateDataTime;

        public string[] items = new string[]
        {
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty
        };
        public bool[] equips = new bool[12];
        public bool[] locks  = new bool[12];

        public string[] flagData = new string[]
        {
            string.Empty, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty, string.Empty
        };

        public CharacterRecordData records = new CharacterRecordData();

        /// <summary>
        /// A class with no case below keeps twelve empty item strings and all-false equips. CopyTo
        /// writes from index 0, so each initial table must fit in twelve slots.
        /// </summary>
        public CharacterSaveData(string appVersion, string id, string name, Universe.PlayerClass playerClass)
        {
            this.createDataVersion = appVersion;
            this.records.version   = appVersion;

            this.id   = id;
            this.name = name;

            this.creatDateTime = System.DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
            // The update time starts out equal to the creation time, in the same UTC yyyy/MM/dd
            // HH:mm:ss text.
            this.updateDataTime = this.creatDateTime;

            this.playerClass = playerClass;
            switch( playerClass )
            {
                case Universe.PlayerClass.Sword:
                    SwordMasterInitial.items.CopyTo(items, 0);
                    SwordMasterInitial.equiped.CopyTo(equips, 0);
                    break;
                case Universe.PlayerClass.Axe:
                    AxeMasterInitial.items.CopyTo(items, 0);
                    AxeMasterInitial.equiped.CopyTo(equips, 0);
                    break;
                case Universe.PlayerClass.Dagger:
                    DaggerMasterInitial.items.CopyTo(items, 0);
                    DaggerMasterInitial.equiped.CopyTo(equips, 0);
                    break;
            }
        }

        /// <summary>
        /// The arrays are stored by reference rather than copied, so later changes to the caller's
        /// arrays show up in this record. records, lastFloorName, enterIndex and flagData are left
        /// unchanged.
        /// </summary>
        public void update(long experience, long gold, long kill, float playTime, bool isRIP, string[] items, bool[] equips, bool[] locks)
        {
            this.lastUpdateDataVersion = Application.version;
            this.experience = experience;
            this.gold       = gold;
            this.kill       = kill;
            this.playTime   = playTime;
            this.isRIP      = isRIP;
            this.items      = items;
            this.equips     = equips;
            this.locks      = locks;

            this.updateDataTime = System.DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// Restores the name, experience, gold, kill count and play time; items, flags and floor
        /// are not applied here.
        /// </summary>
        public void loadToStats(CommonStats stats)
        {
            stats.dispName = this.name;

            stats.experience.write(this.experience);
            stats.gold.write(this.gold);
            stats.kill.write(this.kill);

            stats.playTime = this.playTime;
        }

    } /* class */
} /* namespace */
