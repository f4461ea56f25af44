using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// プレイヤーの入場位置
    /// </summary>
    public class PlayerEntry : MonoBehaviour
    {
        /// <summary>
        /// 入場時の向き
        /// </summary>
        public CharacterAnimationController.DirectionState direction;
    } /* class */
} /* namespace */
