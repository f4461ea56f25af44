/*
 * Hands each prefabs entry, along with this object's transform, to
 * FlagController.InstantiationPrefab when the action fires, whatever the action type.
 */
using UnityEngine;

using Sirenix.OdinInspector;

namespace SyvoNo.Triglav
{
	public class FlagAction_Instantiate : MonoBehaviour
	{
		[SerializeField]
		public FlagController_InstantiationSet[] prefabs;

		protected void actionProc()
		{
			foreach( var val in prefabs )
			{
				FlagController.InstantiationPrefab( val, this.transform );
			}
		}

		public void doInstantiateAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
