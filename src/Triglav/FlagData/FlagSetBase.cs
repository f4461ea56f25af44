/*
 * Registers the component with FlagController on Start and on OnEnable, and removes it on
 * OnDisable.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagSetBase : MonoBehaviour
	{
		protected void Start() { FlagController.addFlagTrigger( this ); }
		protected void OnEnable() { FlagController.addFlagTrigger( this ); }
		protected void OnDisable() { FlagController.removeFlagTrigger( this ); }
	}
}
