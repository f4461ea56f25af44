/*
 * Asks UIInventoryController.checkItems about the OR list and the AND list, and raises its event
 * with the match type only when that returns true; the incoming action type is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_ItemToAction : MonoBehaviour
	{
		public ItemCheckDataSet[] andItemNameAry;
		public ItemCheckDataSet[] orItemNameAry;

		[SerializeField]
		protected FlagActionEvent m_Actions = new FlagActionEvent();

		protected void actionProc()
		{
			// 任意のアイテム所持チェック
			if( UIInventoryController.checkItems( orItemNameAry, andItemNameAry ) )
			{
				// 完了アクション実行
				m_Actions.Invoke( FlagControllerActionType.match );
			}
		}

		public void doAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
