/*
 * Inverts FlagController.flags by flagsPattern and FlagController.flags_work by workFlagsPattern
 * through InvertFlags when the action fires; the action type is ignored.
 */
using UnityEngine;

using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class FlagAction_FlagInvert : FlagSetBase
	{
		// 対象となるフラグ群( 任意のフラグを変更した場合はここにも手動で反映させておくこと )
		public FlagController_FlagDataSet[] flagsPattern;	//ダイアログ未使用用
		public FlagController_FlagDataSet[] workFlagsPattern;	//ダイアログ使用用

		protected void actionProc()
		{
			FlagController.InvertFlags( FlagController.flags, flagsPattern );
			FlagController.InvertFlags( FlagController.flags_work, workFlagsPattern );
		}

		public void doFlagInvertAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
