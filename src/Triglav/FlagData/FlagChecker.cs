/*
 * Evaluates its flag pattern against FlagController's flags and work flags, and sends flagMatching
 * or flagUnmatching to the components on its GameObject, with no error if none receives it. Start
 * registers with flagCheckerList and always sends the first result. After that, onChangeFlags
 * sends only when the match result flips, and the initialized guard ignores change notices that
 * arrive before Start. Subclasses can override the two send methods to react in their own way.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	// フラグの一致/不一致が変わるたびにメッセージを送る
	public class FlagChecker : MonoBehaviour
	{
		public FlagController_FlagPatternSet flagPattern = new FlagController_FlagPatternSet();

		protected bool initialized = false;
		protected bool isMatching = false;

		protected void Start()
		{
			initialized = true;
			FlagController.flagCheckerList.addListener( this );

			isMatching = checkFlags();
			sendResult();
		}

		// FlagController.flagCheckerList から呼ばれる
		protected void onChangeFlags()
		{
			if( !initialized ) return;

			var matching = checkFlags();
			if( matching != isMatching )
			{
				isMatching = matching;
				sendResult();
			}
		}

		protected bool checkFlags()
		{
			return FlagController.CheckFlags( FlagController.flags, FlagController.flags_work,
				flagPattern.OR_FlagsPattern, flagPattern.OR_WorkFlagsPattern, flagPattern.AND_FlagsPattern, flagPattern.AND_WorkFlagsPattern );
		}

		private void sendResult()
		{
			if( isMatching ) sendFlagMatchingMessage();
			else sendFlagUnmatchingMessage();
		}

		protected virtual void sendFlagMatchingMessage() { SendMessage( "flagMatching", SendMessageOptions.DontRequireReceiver ); }
		protected virtual void sendFlagUnmatchingMessage() { SendMessage( "flagUnmatching", SendMessageOptions.DontRequireReceiver ); }
	}
}
