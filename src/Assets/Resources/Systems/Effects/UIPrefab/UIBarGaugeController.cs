/*
 * Each fixed step copies quantity (0 to 1) into the bar's right anchor; for example, 0.5 puts its
 * right edge at the parent's horizontal midpoint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public class UIBarGaugeController: MonoBehaviour
    {
        public Image bar;
        [Range(0f, 1f)]
        public float quantity = 0;

        void FixedUpdate()
        {
            updateSettings();
        }

        void updateSettings()
        {
            RectTransform rt = bar.transform as RectTransform;
            Vector2 anchorMax = rt.anchorMax;
            if (anchorMax.x != quantity)
            {
                anchorMax.x = quantity;
                rt.anchorMax = anchorMax;
            }
        }
    }
}
