/*
 * Drops whatever ID the base class's item dropper rolls, with no flag conditions or fixed item.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Mob用のドロップ処理を拡張する
    /// </summary>
    public class CustomItemDropperForMob : CustomItemDropperBase
    {

        public override void doCustonDrop()
        {
            string itemID = itemDropper.doItemRoll();
            doDrop(itemID);
        }

    }
}
