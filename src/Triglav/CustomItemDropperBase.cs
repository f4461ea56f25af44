/*
 * Base for components that replace an enemy's drop: subclasses implement doCustonDrop and call
 * doDrop, which hands the ID and this transform to TreasuryBoxController.doInstantiate; a null or
 * empty ID does nothing.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// 敵のドロップ処理を差し替える（EnemyControllerと同じGameObjectに付ける）
    /// </summary>
    public abstract class CustomItemDropperBase : MonoBehaviour
    {
        public ItemDropController itemDropper = new ItemDropController();

        public abstract void doCustonDrop();

        /// <summary>
        /// 宝箱にして置く
        /// </summary>
        protected void doDrop(string itemID)
        {
            if (!string.IsNullOrEmpty(itemID))
            {
                TreasuryBoxController.doInstantiate(itemID, transform);
            }
        }
    }
}
