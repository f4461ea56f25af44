/*
 * Small serializable summary of a character: a base class with identity and version fields, and a
 * subclass that adds progress totals and floor position. A summary is either built directly with a
 * new id, or mirrored from a CharacterSaveData by copyFrom. copyFrom copies the identity once and
 * then calls update to refresh the values that change.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// キャラクター情報要約基本クラス
    /// </summary>
    [Serializable]
    public class CharacterSummaryBase
    {
        public string id;

        public string name;

        public Universe.PlayerClass playerClass;

        public string creatDateTime;


        public string createDataVersion     = string.Empty;
        public string lastUpdateDataVersion = string.Empty;
    } /* class */

    /// <summary>
    /// キャラクター情報要約クラス
    /// </summary>
    [Serializable]
    public class CharacterSummary : CharacterSummaryBase
    {
        /// <summary>
        /// 入場番号
        /// </summary>
        public int enterIndex;

        public long experience;

        public long gold;

        public long kill;

        public float playTime;

        public bool isRIP;


        public string lastFloorName = string.Empty;


        public CharacterSummary()
        {
        }

        /// <summary>
        /// Generates a new id as 32 hex digits with no hyphens (Guid format N); isRIP stays false
        /// and lastUpdateDataVersion stays empty.
        /// </summary>
        public CharacterSummary(string name, Universe.PlayerClass playerClass, string lastFloorName, 
                     int enterIndex, long experience, long gold, long kill, long death, float playTime)
        {
            this.createDataVersion = Application.version;

            this.name        = name;
            this.playerClass = playerClass;

            this.lastFloorName = lastFloorName;
            this.enterIndex    = enterIndex;

            this.experience = experience;
            this.gold       = gold;
            this.kill       = kill;
            this.playTime   = playTime;

            this.id = System.Guid.NewGuid().ToString("N");

            this.creatDateTime = System.DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// Identity fields are copied first, then update fills every field that changes during
        /// play, so both halves come from the same save.
        /// </summary>
        public void copyFrom(CharacterSaveData characterSaveData)
        {
            this.createDataVersion = characterSaveData.createDataVersion;

            this.id   = characterSaveData.id;
            this.name = characterSaveData.name;

            this.playerClass = characterSaveData.playerClass;

            this.creatDateTime = characterSaveData.creatDateTime;

            this.update(characterSaveData);
        }

        /// <summary>
        /// Stamps the running build's version, not the save's lastUpdateDataVersion; identity is
        /// left alone, so this can be called again after each save.
        /// </summary>
        public void update(CharacterSaveData characterSaveData)
        {
            this.lastUpdateDataVersion = Application.version;

            this.lastFloorName = characterSaveData.lastFloorName;
            this.enterIndex    = characterSaveData.enterIndex;

            this.experience = characterSaveData.experience;
            this.gold       = characterSaveData.gold;
            this.kill       = characterSaveData.kill;
            this.playTime   = characterSaveData.playTime;
            this.isRIP      = characterSaveData.isRIP;
        }
    } /* class */
} /* namespace */
