/*
 * Starts a camera impact with the configured power, vibrato and duration, and does nothing when no
 * CameraVibrationController instance exists.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_CameraVibration : MonoBehaviour
	{
		public float power = 10.0f;
		public int vibrato = 60;
		public float duration = 5.0f;

		private void doVibrate()
		{
			if( CameraVibrationController.instance != null )
				CameraVibrationController.instance.doImpact( power, vibrato, duration );
		}

		public void doAction() { doVibrate(); }
	}
}
