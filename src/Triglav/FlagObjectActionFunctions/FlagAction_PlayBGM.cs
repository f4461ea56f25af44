/*
 * Plays a randomly chosen BGM entry on enter and stops it on exit. Both events wait three frames,
 * so an opposite event that arrives in that window cancels the pending one instead of starting its
 * own. A new entry is chosen only when none is playing or the current source is fading out. A
 * non-looping entry is stopped after its clip length.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_PlayBGM : MonoBehaviour
	{
		public BGMController.BGMController_DataSet[] audioClipData;

		protected int enterCount = 0;
		protected bool cancelEnterQueue = false;
		protected bool enterQueued = false;
		protected bool cancelExitQueue = false;
		protected bool exitQueued = false;

		/// <summary>
		/// Stays -1 until doPlayBGM first picks an entry; exitQueue skips stopping while it is
		/// negative.
		/// </summary>
		protected int selectedIndex = -1;

		// 待機中に無効化されるとコルーチンが止まるので、待ち状態を戻す
		protected void OnDisable() { enterQueued = exitQueued = cancelEnterQueue = cancelExitQueue = false; }

		protected void actionProc() {
			if( audioClipData != null && audioClipData.Length > 0 )
			{
				// 再生中の場合は重複再生しない
				if( selectedIndex < 0 || !audioClipData[ selectedIndex ].source )
					doPlayBGM();
				else if( selectedIndex >= 0 && audioClipData[ selectedIndex ].source )
				{
					// A track that is already fading out may be replaced; otherwise the enter is
					// ignored.
					var isFadingOut = AudioFader.fadeoutCheck( audioClipData[ selectedIndex ].source.transform );
					if( isFadingOut )
						doPlayBGM();
				}
			}
		}

		protected void doPlayBGM()
		{
			selectedIndex = Random.Range( 0, audioClipData.Length );
			BGMController.Play( audioClipData[ selectedIndex ] );

			if( !audioClipData[ selectedIndex ].loop )
			{
				// StopAllCoroutines cancels any earlier stop timer, so only the newest one-shot is
				// timed.
				StopAllCoroutines();
				StartCoroutine( oneShotAudoDestroy() );
			}
		}

		protected IEnumerator oneShotAudoDestroy()
		{
			if( audioClipData[ selectedIndex ].fadeoutTime > 0.0f )
			{
				// Waits the clip length minus fadeoutTime, so a 30 s clip with a 5 s fadeout calls
				// Stop after 25 s.
				float sleep = audioClipData[ selectedIndex ].audioClip.length - audioClipData[ selectedIndex ].fadeoutTime;

				yield return new WaitForSeconds( sleep );
				inactionProc();
			}
			else
			{
				yield return new WaitForSeconds( audioClipData[ selectedIndex ].audioClip.length );
				inactionProc();
			}
		}

		protected void inactionProc()
		{
			BGMController.Stop( audioClipData[ selectedIndex ], true );
		}

		protected IEnumerator enterQueue()
		{
			if( !enterQueued )
			{
				enterQueued = true;

				for( int i = 0; i < 3; i ++ )
				{
					yield return null;
					if( cancelEnterQueue )
						break;
				}

				enterQueued = false;
				if( !cancelEnterQueue )
				{
					actionProc();
				}
				else
					cancelEnterQueue = false;
			}
		}
		protected IEnumerator exitQueue()
		{
			if( !exitQueued )
			{
				exitQueued = true;
				for( int i = 0; i < 3; i ++ )
				{
					yield return null;
					if( cancelExitQueue )
						break;
				}
				exitQueued = false;
				if( !cancelExitQueue && selectedIndex >= 0 ) inactionProc();
				cancelExitQueue = false;
			}
		}

		public void doPlayBGMAction( FlagControllerActionType actionsType )
		{
			if( actionsType == FlagControllerActionType.enter )
			{
				if( !exitQueued )
					StartCoroutine( enterQueue() );
				else
					cancelExitQueue = true;
			}
			else if( actionsType == FlagControllerActionType.exit )
			{
				if( !enterQueued )
					StartCoroutine( exitQueue() );
				else
					cancelEnterQueue = true;
			}
		}
	}
}
