/*
 * Serializable record of one item's stats for one character class. The item info panel prints the
 * damage and defense ranges, the flat stats and the sa_ effects, skipping zeros. The _expOn,
 * _killOn and max fields sit beside each stat but are not read by that panel.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// アイテム1つ・クラス1つ分の性能 (アイテムJSONから読む)
    /// 負の範囲は絶対値の大きい方を ...High に入れる
    /// sa_ = special action (単発 / 永続の効果)
    /// </summary>
    [System.Serializable]
    public class ItemStatsDataSet
    {
        public string id;
        /// <summary>所持チェックに使う名前 ("Princess" , 鍵 , Disk...)</summary>
        public string name;
        public string dispName;
        public string dispName_jp;
        /// <summary>名前の色を指定する時の HTML カラーコード ("#RRGGBB")</summary>
        public string colorOverride;
        public string iconName;
        public string baseItemID;
        public ItemType itemType;

        // ショップ価格表から設定
        public int sellPrice;
        public int priceMultiplier;

        public bool isConsumable;
        /// <summary>使用してから消えるまでの秒数</summary>
        public float duration;

        /// <summary>
        /// The panel shows damage only when damageHigh is nonzero, e.g. Damage 3 - 7.
        /// </summary>
        public float damageLow, damageHigh;

        /// <summary>
        /// Each stat has a base value plus _expOn and _killOn values, paired with _expOn_expMax and
        /// _killOn_killMax; only the base value appears in the info panel.
        /// </summary>
        public float strength, strength_expOn, strength_killOn;
        public int strength_expOn_expMax, strength_killOn_killMax;

        /// <summary>
        /// defense is printed on its own line as a flat value. defenseLow and defenseHigh form a
        /// range printed only when defenseHigh is nonzero, so both lines can appear.
        /// </summary>
        public float defense, defenseLow, defenseHigh, defense_expOn, defense_killOn;
        public int defense_expOn_expMax, defense_killOn_killMax;

        public float dexterity, dexterity_expOn, dexterity_killOn;
        public int dexterity_expOn_expMax, dexterity_killOn_killMax;

        public float vitality, vitality_expOn, vitality_killOn;
        public int vitality_expOn_expMax, vitality_killOn_killMax;

        public float attackTime, attackTime_expOn, attackTime_killOn;
        public int attackTime_expOn_expMax, attackTime_killOn_killMax;

        public float range, range_expOn, range_killOn;
        public int range_expOn_expMax, range_killOn_killMax;

        public float speed, speed_expOn, speed_killOn;
        public int speed_expOn_expMax, speed_killOn_killMax;

        public float special, special_expOn, special_killOn;
        public int special_expOn_expMax, special_killOn_killMax;

        public float leech;
        public float reflect;
        public float luck;

        // special action
        public float sa_vitality_charge;
        /// <summary>
        /// Printed as signed values, e.g. 50 gold shows as Gold +50.
        /// </summary>
        public int sa_experience;
        public int sa_gold;
        /// <summary>
        /// Printed with a lasting label, apart from the plain stats of the same names.
        /// </summary>
        public float sa_strength, sa_defense, sa_dexterity, sa_vitality;
    }
}
