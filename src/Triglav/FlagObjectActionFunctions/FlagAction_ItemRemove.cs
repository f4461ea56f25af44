/*
 * Asks UIInventoryController.removeItems to remove the listed items and raises its event with the
 * match type only when that call returns true; the incoming action type is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_ItemRemove : MonoBehaviour
	{
		public ItemRemoveDataSet[] itemNameAry;

		[SerializeField]
		protected FlagActionEvent m_Actions = new FlagActionEvent();

		protected void actionProc()
		{
			// 任意のアイテム所持チェック&削除
			if( UIInventoryController.removeItems( itemNameAry ) )
			{
				// 完了アクション実行
				m_Actions.Invoke( FlagControllerActionType.match );
			}
		}

		public void doAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
