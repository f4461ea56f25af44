/*
 * Draws a stage bar gauge from two sprite renderers. The frame always takes the full bar size. The
 * bar keeps the same height, and its width is scaled by the fill amount: size 32x4 at quantity
 * 0.25 gives an 8x4 bar. Setting either property redraws both at once.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// ステージ上のバーゲージ（敵の体力バー）
    /// bar は左端ピボット、Sliced/Tiled のSpriteRenderer
    /// </summary>
    public class BarGaugeController : MonoBehaviour
    {
        public SpriteRenderer frame;
        public SpriteRenderer bar;
        [SerializeField]
        private Vector2 _barSize = new Vector2(32f, 4f);
        [Range(0f, 1f)]
        [SerializeField]
        private float _quantity = 1f;

        public Vector2 barSize
        {
            get { return _barSize; }
            set
            {
                _barSize = value;
                updateBar();
            }
        }

        public float quantity
        {
            get { return _quantity; }
            set
            {
                // Out-of-range fill is clamped first, so 1.5 draws a full bar and -1 draws an
                // empty one.
                _quantity = Mathf.Clamp01(value);
                updateBar();
            }
        }

        void updateBar()
        {
            frame.size = _barSize;
            bar.size = new Vector2(_barSize.x * _quantity, _barSize.y);
        }
    }
}
