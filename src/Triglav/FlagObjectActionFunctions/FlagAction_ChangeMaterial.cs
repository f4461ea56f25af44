/*
 * Replaces renderer materials on each configured target when the action fires, using either a
 * direct Renderer or one found by path under a root transform.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_ChangeMaterial : MonoBehaviour, FlagController.IFlagAction
	{
		[System.Serializable]
		public struct FlagAction_ChangeMaterial_DataSet
		{
			public Renderer target;
			public Transform targetFindRoot;
			public string targetPath;
			public Material[] materials;
		}
		public FlagAction_ChangeMaterial_DataSet[] targets;

		protected void actionProc()
		{
			foreach( var val in targets )
			{
				// The path lookup runs only when no direct renderer is set.
				if( val.target != null )
				{
					setMaterials( val.target, val );
				}
				else if( val.targetFindRoot != null && !string.IsNullOrEmpty( val.targetPath ) )
				{
					Transform find = val.targetFindRoot.Find( val.targetPath );
					if( find != null )
					{
						var targeRenderer = find.GetComponent<Renderer>();
						if( targeRenderer != null )
							setMaterials( targeRenderer, val );
					}
					else
						Debug.LogWarning( "FlagAction_ChangeMaterial not found the target path : " + val.targetPath );
				}
			}
		}

		/// <summary>
		/// Replaces the renderer's materials slot by slot with copies of the set's materials. With
		/// three slots and a set of [A, null], slot 0 gets a copy of A and slots 1 and 2 keep
		/// theirs. Extra entries in the set are ignored.
		/// </summary>
		protected static void setMaterials( Renderer target, FlagAction_ChangeMaterial_DataSet targetSet )
		{
			var targetMatsLength = target.materials.Length;
			var targetMaterials = target.materials;

			for( int idx = 0; idx < targetMatsLength; idx ++ )
			{
				if( targetSet.materials != null && idx < targetSet.materials.Length )
				{
					if( targetSet.materials[ idx ] != null )
						targetMaterials[ idx ] = new Material( targetSet.materials[ idx ] );
				}
			}

			target.materials = targetMaterials;
		}

		public void doAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
