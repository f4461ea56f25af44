/*
 * Shows a toast by setting its CanvasGroup straight to full alpha, holding for showTime, then
 * fading to zero over fadeOutTime. The static doToast drives whichever instance ran Awake last,
 * and does nothing if none has. Each call stops the running coroutine and kills the fade, so the
 * sequence restarts from full alpha.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace SyvoNo.Triglav
{
    // 「セーブしました」トースト
    public class UISavedToastController : MonoBehaviour
    {
        public float showTime = 1.5f;
        public float fadeOutTime = 0.5f;

        private static UISavedToastController _instance;

        void Awake()
        {
            _instance = this;
        }

        public static void doToast()
        {
            if (_instance != null)
            {
                _instance.StopAllCoroutines();
                _instance.StartCoroutine(_instance.toastProc());
            }
        }

        IEnumerator toastProc()
        {
            CanvasGroup cg = GetComponent<CanvasGroup>();
            cg.DOKill();
            cg.alpha = 1f;
            yield return new WaitForSeconds(showTime);
            cg.DOFade(0f, fadeOutTime);
        }
    }
}
