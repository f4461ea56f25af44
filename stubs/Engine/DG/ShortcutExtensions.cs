// Stand-in for DOTween (DG.Tweening) shortcut extensions (core, UI and Sprite modules). Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target) { return DOTween.KillTarget(target); }

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{ return ValueTweener<Vector3>.Vector3(target, () => target.localScale, v => target.localScale = v, endValue, duration); }

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{ return ValueTweener<float>.Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration); }

		// Shakes localPosition in the XY plane (vibrato shakes a second), back to the start position at the end.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			// Every offset here has z = 0, unlike DOTween, whose float-strength DOShakePosition on
			// a Transform also shakes along z.
			return new PolylineTweener(target, () => target.localPosition, v => target.localPosition = v, start => {
				var pts = new List<Vector3> { start };
				int n = Mathf.Max(1, Mathf.RoundToInt(vibrato * duration));
				float angle = Random.Range(0f, 360f);
				for (int i = 0; i < n - 1; i++) {
					float s = strength * (fadeOut ? 1f - (float)i / n : 1f);
					angle += 180f + Random.Range(-randomness, randomness);
					var off = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f) * s;
					if (snapping) off = new Vector3(Mathf.Round(off.x), Mathf.Round(off.y), 0f);
					pts.Add(start + off);
				}
				pts.Add(start);
				return pts;
			}, duration).SetEase(Ease.Linear);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{ return ValueTweener<Vector2>.Vector2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration); }

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{ return ValueTweener<float>.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration); }

		public static Tweener DOFade(this Text target, float endValue, float duration)
		{ return ValueTweener<float>.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration); }

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{ return ValueTweener<Color>.Color(target, () => target.color, c => target.color = c, endValue, duration); }

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{ return ValueTweener<Color>.Color(target, () => target.color, c => target.color = c, endValue, duration); }
	}
}
