/*
 * Destroys each configured GameObject, given directly or found by path under a root transform,
 * when the action fires.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	[System.Serializable]
	public class FlagAction_Destroy : MonoBehaviour
	{
		[System.Serializable]
		public struct FlagAction_Destroy_DataSet
		{
			public GameObject target;
			public string targetPath;
			public Transform targetFindRoot;
			public float delay;
		}
		public FlagAction_Destroy_DataSet[] targets;

		protected void actionProc()
		{
			if( targets != null && targets.Length > 0 )
			{
				foreach( var val in targets )
				{
					doDestroy( val );
				}
			}
		}

		protected static void doDestroy( FlagAction_Destroy_DataSet targetSet )
		{
			var go = targetSet.target;

			// A missing direct target falls back to the path lookup; if neither gives an object,
			// the entry is skipped.
			if( go == null )
			{
				if( targetSet.targetFindRoot != null && !string.IsNullOrEmpty( targetSet.targetPath ) )
				{
					var find = targetSet.targetFindRoot.Find( targetSet.targetPath );
					if( find != null )
						go = find.gameObject;
				}
			}

			if( go != null )
			{
				// A delay of zero destroys without waiting; any other value is passed to Destroy
				// as seconds.
				if( targetSet.delay == 0.0f )
					GameObject.Destroy( go );
				else
					GameObject.Destroy( go, targetSet.delay );
			}
		}

		public void doDestroyAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
