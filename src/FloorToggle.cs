/*
 * Switches between a closed and an open view with scale tweens and sounds; setOpen stores the
 * state and updateView animates the matching view in and the other out. Opening a toggle whose
 * isExclude is set closes every other open exclusive toggle under the same root transform.
 */
using UnityEngine;
using DG.Tweening;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class FloorToggle : MonoBehaviour
	{
		public bool isOpen;
		public GameObject closeView;
		public GameObject openView;
		public AudioClip openSE;
		public AudioClip closeSE;
		private const float _openDuration = 0.3f;
		private const float _closeDuration = 0.2f;
		private Vector3 defaultScale_closeView;
		private Vector3 defaultScale_openView;
		public bool isExclude = true;
		private Ease _openEase = Ease.OutBack;
		private Ease _closeEase = Ease.OutExpo;

		/// <summary>
		/// Captures the scene scales before any tween zeroes them; open tweens grow back to these
		/// values.
		/// </summary>
		private void Awake()
		{
			defaultScale_closeView = closeView.transform.localScale;
			defaultScale_openView = openView.transform.localScale;
		}

		private void OnEnable()
		{
			init();
		}

		private void init()
		{
			closeView.SetActive(true);
			openView.SetActive(false);
		}

		public void updateView()
		{
			if(closeView != null)
			{
				doOpen(closeView, defaultScale_closeView, !isOpen);
			}

			if(openView != null)
			{
				doOpen(openView, defaultScale_openView, isOpen);
			}

			if(isOpen)
			{
				doExcluding();
				if(openSE != null)
				{
					Universe.GlobalStartCoroutine(CommonHelper.audioUIPlayOneShot(openSE, transform));
				}
			}
			else
			{
				if(closeSE != null)
				{
					Universe.GlobalStartCoroutine(CommonHelper.audioUIPlayOneShot(closeSE, transform));
				}
			}
		}

		private void doOpen(GameObject target, Vector3 to, bool isOpen)
		{
			// Kills any running scale tween, so a quick re-toggle starts from the current scale
			// instead of fighting an older tween.
			target.transform.DOKill();
			target.SetActive(true);
			if(isOpen)
			{
				// Colliders stay off while either view animates and come back only when the open
				// tween completes, so taps mid-animation are not received.
				setColliderEnable(target, false);
				target.transform.localScale = Vector3.zero;
				target.transform.DOScale(to, _openDuration).SetEase(_openEase).OnComplete(() => onOpenComplete(target));
			}
			else
			{
				setColliderEnable(target, false);
				target.transform.DOScale(Vector3.zero, _closeDuration).SetEase(_closeEase).OnComplete(() => onCloseComplete(target));
			}
		}

		private void onOpenComplete(GameObject target)
		{
			setColliderEnable(target, true);
		}

		private void onCloseComplete(GameObject target)
		{
			target.SetActive(false);
		}

		private void setColliderEnable(GameObject target, bool isEnable)
		{
			var collider = target.GetComponent<Collider2D>();
			if(collider != null)
			{
				collider.enabled = isEnable;
			}
		}

		public void setOpen(bool isOpen)
		{
			this.isOpen = isOpen;
			updateView();
		}

		private void doExcluding()
		{
			if(isExclude)
			{
				var toggles = transform.root.GetComponentsInChildren<FloorToggle>();
				foreach(FloorToggle toggle in toggles)
				{
					if(toggle != this)
					{
						if(toggle.isOpen)
						{
							if(toggle.isExclude)
							{
								// Closing takes the else path in updateView, which skips
								// doExcluding, so this call does not recurse.
								toggle.setOpen(false);
							}
						}
					}
				}
			}
		}
	}
}
