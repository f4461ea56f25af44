/*
 * Picks the item a boss drops. When the flag check's result equals isLogicInvert, fixedItemID is
 * used; otherwise the base class's item dropper rolls an ID. Either way the chosen ID goes to
 * doDrop.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// ボス用のドロップ処理を拡張する
    /// </summary>
    public class CustomItemDropperForBoss : CustomItemDropperBase
    {
        public FlagController_FlagDataSet[] AND_FlagsPattern;
        public FlagController_FlagDataSet[] AND_WorkFlagsPattern;
        public FlagController_FlagDataSet[] OR_FlagsPattern;
        public FlagController_FlagDataSet[] OR_WorkFlagsPattern;
        public bool isLogicInvert;

        public string fixedItemID = string.Empty;

        public override void doCustonDrop()
        {
            string itemID = string.Empty;

            // With isLogicInvert false, the fixed item drops only when the flag patterns do not
            // match; with it true, matching flags give the fixed item.
            if (FlagController.CheckFlags(FlagController.flags, FlagController.flags_work, OR_FlagsPattern, OR_WorkFlagsPattern, AND_FlagsPattern, AND_WorkFlagsPattern) == isLogicInvert)
            {
                itemID = fixedItemID;
            }
            else
            {
                itemID = itemDropper.doItemRoll();
            }

            doDrop(itemID);
        }

    }
}
