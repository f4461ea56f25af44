/*
 * Serializable data shapes for a transfer packet. UserCommonStatus holds a version, the gem count
 * and the numbers of character and storage slots, with their starting values and caps as
 * constants. DataTransferPacketDataSet bundles a version string, that status, two string arrays
 * and an array of CharacterSaveData. The constructors only assign values and do not clamp them to
 * the Max constants.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class UserCommonStatus
    {
        /// <summary>
        /// 作成したセーブデータバージョン
        /// </summary>
        public string version;

        /// <summary>
        /// ゲットしたジェム数
        /// </summary>
        public int gemCount;

        /// <summary>
        /// キャラクター作成スロットの初期数（所持数ではない）
        /// </summary>
        public const int InitCharacterSlotCount = 1;
        public const int CharacterSlotMax       = 3;
        /// <summary>
        /// キャラクター作成スロット数
        /// </summary>
        public int characterSlotCount = InitCharacterSlotCount;

        /// <summary>
        /// 預かり枠の初期数（所持数ではない）
        /// </summary>
        public const int InitStorageSlotCount = 15;
        public const int StorageSlotMax = 115;
        /// <summary>
        /// 預かり枠数
        /// </summary>
        public int storageSlotCount = InitStorageSlotCount;

        /// <summary>
        /// New status for the running build: version from Application.version, one character slot,
        /// fifteen storage slots and zero gems.
        /// </summary>
        public UserCommonStatus()
        {
            this.version       = Application.version;
            this.characterSlotCount = InitCharacterSlotCount;
            this.storageSlotCount   = InitStorageSlotCount;
            this.gemCount      = 0;
        }

        /// <summary>
        /// Same starting counts, but with the caller's version in place of the running build's.
        /// </summary>
        public UserCommonStatus(string version)
        {
            this.version       = version;
            this.characterSlotCount = InitCharacterSlotCount;
            this.storageSlotCount   = InitStorageSlotCount;
            this.gemCount      = 0;
        }

        /// <summary>
        /// Takes every value as given, so callers must keep the counts within CharacterSlotMax and
        /// StorageSlotMax.
        /// </summary>
        public UserCommonStatus(string version, int characterSlotCount, int storageSlotCount, int gemCount)
        {
            this.version            = version;
            this.characterSlotCount = characterSlotCount;
            this.storageSlotCount   = storageSlotCount;
            this.gemCount           = gemCount;
        }

    } /* class */

    [Serializable]
    public class DataTransferPacketDataSet
    {
        public string version;
        public UserCommonStatus  status;
        public string[]          patched;
        public string[]          storage;
        public CharacterSaveData[] characters;


        /// <summary>
        /// Leaves every field null until it is assigned or deserialized into.
        /// </summary>
        public DataTransferPacketDataSet()
        {
        }

        /// <summary>
        /// The argument order differs from the field order: patched comes before status.
        /// </summary>
        public DataTransferPacketDataSet(string version, string[] patched, UserCommonStatus status, string[] storage, CharacterSaveData[] characters)
        {
            this.version    = version;
            this.patched    = patched;
            this.status     = status;
            this.storage    = storage;
            this.characters = characters;
        }

    } /* class */

} /* namespace */
