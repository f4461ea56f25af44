/*
 * Tweens this RectTransform's anchored position to the tweenList entry chosen by index, first
 * killing any tween running on it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace SyvoNo.Triglav
{
	public class UIDotweenAnchorPos : MonoBehaviour
	{
		[Serializable]
		public class UIDotweenAnchorPosDataSet
		{
			public Vector2 toAnchorPos;
			public float duration;
			public Ease ease;
		}

		public UIDotweenAnchorPosDataSet[] tweenList;

		public void doPlay(int index)
		{
			// Requires this object to have a RectTransform; index must lie within tweenList.
			var rect = transform as RectTransform;
			rect.DOKill();
			rect.DOAnchorPos(tweenList[index].toAnchorPos, tweenList[index].duration).SetEase(tweenList[index].ease);
		}
	}
}//SyvoNo.Triglav
