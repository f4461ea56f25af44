/*
 * Runs CommonHelper.AllDestroyChilds on every listed transform when the action fires; a null or
 * empty list does nothing.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_DestroyChilds : MonoBehaviour
	{
		public Transform[] targets;

		protected void actionProc()
		{
			if( targets != null && targets.Length > 0 )
			{
				foreach( var val in targets )
					CommonHelper.AllDestroyChilds( val );
			}
		}

		public void doDestroyAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
