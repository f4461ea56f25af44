/*
 * Copies a static life fraction into the HUD gauge on the same object every frame, so gameplay
 * code can set it without a reference to the HUD.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// プレイヤーの体力バー（HUD）
    /// </summary>
    [RequireComponent(typeof(UIBarGaugeController))]
    public class UIPlayerLifeBarController : MonoBehaviour
    {
        private static float _quantity = 1f;

        /// <summary>
        /// 体力の割合 0～1
        /// </summary>
        public static float quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        void Update()
        {
            GetComponent<UIBarGaugeController>().quantity = _quantity;
        }
    }
}
