/*
 * Each category is one bit, so values combine with | and are tested with &. PlayerDefine keys its
 * limits by such combinations, for example Helm | NoStorage = 8 + 32768 = 32776.
 */
using System;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// アイテム分類 (ビットフラグ)
    /// NoStorage , IgnoreEquipCount は分類に付ける修飾ビット
    /// </summary>
    [Flags]
    public enum ItemType
    {
        /// <summary>
        /// None is zero, so a test with &amp; against None is always zero.
        /// </summary>
        None             = 0,
        Other            = 1 << 0,
        Potion           = 1 << 1,
        Puppet           = 1 << 2,
        Helm             = 1 << 3,
        Ring             = 1 << 4,
        Armor            = 1 << 5,
        Gloves           = 1 << 6,
        Boots            = 1 << 7,
        Sword            = 1 << 8,
        Axe              = 1 << 9,
        Dagger           = 1 << 10,
        Shield           = 1 << 11,
        Mantle           = 1 << 12,
        Freshy           = 1 << 13,
        Nosave           = 1 << 14,
        NoStorage        = 1 << 15,
        IgnoreEquipCount = 1 << 16,
    }
}
