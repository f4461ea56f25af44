/*
 * Exposes doAction, which raises the serialized event with the enter type.
 */
using UnityEngine;

using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class FlagActionToAction : MonoBehaviour
	{
		[SerializeField]
		private FlagActionEvent m_Actions = new FlagActionEvent();

		public void doAction() { m_Actions.Invoke( FlagControllerActionType.enter ); }
	}
}
