/*
 * Animates a two-circle timer icon: each FixedUpdate advances only the active circle's fill and
 * color, and when its progress passes 1 it resets to 0 and hands over to the other circle. The
 * base circle's color follows the active circle's progress, so it pulses once per cycle.
 */
using UnityEngine;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class TimerIconController : MonoBehaviour
	{
		[Tooltip("ベース")]
		public Image baseCircle;
		[Tooltip("アイコンイメージ1")]
		public Image circle1;
		[Tooltip("アイコンイメージ2")]
		public Image circle2;

		private float delta1;
		private float delta2;

		[Tooltip("アニメーション速度")]
		public float speed = 1.0f;
		[Tooltip("ベースカラーアニメーション開始色")]
		public Color baseColorFrom = new Color(1.0f, 1.0f, 1.0f, 0.8f);
		[Tooltip("ベースカラーアニメーション終了色")]
		public Color baseColorTo = new Color(1.0f, 1.0f, 1.0f, 0.3f);
		[Tooltip("カラーアニメーション開始色")]
		public Color circleColorFrom = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		[Tooltip("カラーアニメーション終了色")]
		public Color circleColorTo = new Color(1.0f, 1.0f, 1.0f, 0.5f);


		private void Awake()
		{
			circle1.color = circleColorFrom;
			circle1.fillAmount = delta1;
			circle2.color = circleColorFrom;
			circle2.fillAmount = delta2;
		}

		private bool isOne = true;
		private void FixedUpdate()
		{
			float val = 0.0f;
			if(isOne)
			{
				updateCircle(circle1, circleColorFrom, circleColorTo, ref delta1, ref isOne);
				val = delta1;
			}
			else
			{
				updateCircle(circle2, circleColorFrom, circleColorTo, ref delta2, ref isOne);
				val = delta2;
			}
			updateColor(baseCircle, baseColorFrom, baseColorTo, val);
		}

		private void updateCircle(Image img, Color from, Color to, ref float delta, ref bool isone)
		{
			// Progress grows by Time.deltaTime times speed; inside FixedUpdate that is the fixed
			// step, so with speed 1 and a 0.02 step one cycle takes about 50 steps, roughly one
			// second.
			delta = updateDelta(delta);
			if(delta > 1.0f)
			{
				// The finished circle is drawn empty at once, since its fill and color use the
				// reset value.
				delta = 0.0f;
				isone = !isone;
			}
			updateFill(img, delta);
			updateColor(img, from, to, delta);
		}

		private float updateDelta(float delta)
		{
			delta += Time.deltaTime * speed;
			return(delta);
		}

		private void updateFill(Image img, float delta)
		{
			img.fillAmount = delta;
		}

		private void updateColor(Image img, Color from, Color to, float delta)
		{
			img.color = Color.Lerp(from, to, delta);
		}
	}
}
