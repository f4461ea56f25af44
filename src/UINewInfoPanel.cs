/*
 * isOpen reads the CanvasGroup's interactable flag; setting it kills the group's tweens, then
 * calls CommonHelper.canvasGroupFader with 0.8 when opening and 0.6 when closing.
 */
using UnityEngine;
using DG.Tweening;

namespace SyvoNo.Triglav
{
	// NewGameシーンのクラス説明パネル
	public class UINewInfoPanel : MonoBehaviour
	{
		public Universe.PlayerClass playerClass;

		public bool isOpen
		{
			get
			{
				return GetComponent<CanvasGroup>().interactable;
			}

			set
			{
				var cg = GetComponent<CanvasGroup>();
				cg.DOKill();
				CommonHelper.canvasGroupFader(cg, value, value ? 0.8f : 0.6f, Ease.OutExpo);
			}
		}
	}
}
