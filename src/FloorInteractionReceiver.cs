/*
 * Relays a touch to the Inspector-assigned UnityEvent; nothing happens if no event is set.
 */
using UnityEngine;
using UnityEngine.Events;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class FloorInteractionReceiver : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent m_action;

		public void onTouch()
		{
			if(m_action != null)
			{
				m_action.Invoke();
			}
		}
	}
}
