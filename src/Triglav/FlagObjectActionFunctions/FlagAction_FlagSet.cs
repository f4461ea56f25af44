/*
 * Applies flagsPattern to FlagController.flags and workFlagsPattern to FlagController.flags_work
 * through SetFlags when the action fires.
 */
using UnityEngine;

using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class FlagAction_FlagSet : FlagSetBase
	{
		public FlagController_FlagDataSet[] flagsPattern;
		public FlagController_FlagDataSet[] workFlagsPattern;

		/// <summary>
		/// Hides the base Start but still calls it, so the FlagController registration is kept.
		/// </summary>
		protected new void Start()
		{
			base.Start();
		}

		protected void actionProc()
		{
			FlagController.SetFlags( FlagController.flags, flagsPattern );
			FlagController.SetFlags( FlagController.flags_work, workFlagsPattern );
		}

		public void doSetFlagsAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
