/*
 * Tweens the color of this object's Image, or its SpriteRenderer when there is no Image, to the
 * tweenList entry chosen by index; with neither component nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace SyvoNo.Triglav
{
	public class UIDotweemColorFader : MonoBehaviour
	{
		[Serializable]
		public class UIDotweenAnchorPosDataSet
		{
			public Color toColor = Color.white;
			public float duration = 1f;
			public Ease ease = Ease.Linear;
		}

		public UIDotweenAnchorPosDataSet[] tweenList;

		/// <summary>
		/// index must lie within tweenList; a running color tween is killed first so the new one
		/// starts from the current color.
		/// </summary>
		public void doPlay(int index)
		{
			var image = this.GetComponent<Image>();
			if (image != null) {
				image.DOKill();
				image.DOColor(tweenList[index].toColor, tweenList[index].duration).SetEase(tweenList[index].ease);
			} else {
				var renderer = this.GetComponent<SpriteRenderer>();
				if (renderer != null) {
					renderer.DOKill();
					renderer.DOColor(tweenList[index].toColor, tweenList[index].duration).SetEase(tweenList[index].ease);
				}
			}
		}
			
	}
}//SyvoNo.Triglav
