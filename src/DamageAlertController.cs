/*
 * Flashes the attached UI Image fully opaque and fades it to transparent whenever the static
 * doAlert runs; Awake makes the last awakened instance the target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class DamageAlertController : MonoBehaviour
	{
		private static Tweener hToAlpha;
		[SerializeField]
		private AnimationCurve _customEasing;
		public float alertDuration = 0.32f;

		private static DamageAlertController _instance;
		public static DamageAlertController instance
		{
			get { return(_instance); }
		}

		private void Awake()
		{
			_instance = this;
		}

		public static void doAlert()
		{
			if(_instance != null)
			{
				var img = _instance.GetComponent<Image>();
				if(img != null)
				{
					// Any running fade is stopped first, so repeated alerts restart from full
					// alpha instead of stacking tweens.
					DOTween.Kill(hToAlpha);
					img.color = new Color(img.color.r, img.color.g, img.color.b, 1.0f);
					hToAlpha = DOTween.ToAlpha(() => img.color, color => img.color = color, 0.0f, _instance.alertDuration).SetEase(_instance._customEasing).OnComplete(
						() =>
						{
							img.color = new Color(img.color.r, img.color.g, img.color.b, 0.0f);
						});
				}
			}
		}
	}
}
