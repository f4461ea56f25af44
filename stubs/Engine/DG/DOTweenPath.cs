// Stand-in for DOTween Pro's DOTweenPath component (DG.Tweening): moves its transform along its waypoints. Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
	public class DOTweenPath : MonoBehaviour
	{
		public float delay;
		public float duration = 1f;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;						// -1: forever
		public LoopType loopType;
		public bool autoPlay = true;
		public bool autoKill = true;
		public List<Vector3> wps = new List<Vector3>();	// waypoints (world positions), walked from the transform's position
		public UnityEvent onComplete = new UnityEvent();

		private Tween tween;

		private void Awake()
		{
			// Builds straight segments only; DOTween Pro can also make curved (CatmullRom) paths.
			tween = new PolylineTweener(this, () => transform.position, p => transform.position = p, start => {
				var pts = new List<Vector3> { start };
				pts.AddRange(wps);
				return pts;
			}, duration).SetEase(easeType).SetLoops(loops);
			tween.delay = delay;
			tween.loopType = loopType;
			tween.autoKill = autoKill;
			tween.playing = autoPlay;
			tween.onComplete = () => { if (onComplete != null) onComplete.Invoke(); };
		}

		public void DOPlay() { if (tween != null) tween.playing = true; }

		public void DOPause() { if (tween != null) tween.playing = false; }

		// Goes back to the start and pauses; includeDelay: the delay runs again on the next play.
		public void DORewind(bool includeDelay) { if (tween != null) tween.Rewind(includeDelay); }
	}
}
