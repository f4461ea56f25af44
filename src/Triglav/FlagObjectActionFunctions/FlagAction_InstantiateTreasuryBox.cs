/*
 * Passes each entry in prefabs, along with this object's transform, to
 * FlagController.InstantiationTreasuryBox when the action fires, ignoring the action type.
 */
using UnityEngine;

using Sirenix.OdinInspector;

// 宝箱からアイテム取得登録と生成するためのデータセット
namespace SyvoNo.Triglav
{
	public class FlagAction_InstantiateTreasuryBox : MonoBehaviour
	{
		[SerializeField]
		public FlagController_InstantiationTreasuryBoxSet[] prefabs;

		protected void actionProc()
		{
			foreach( var val in prefabs )
			{
				FlagController.InstantiationTreasuryBox( val, this.transform );
			}
		}

		public void doInstantiateAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
