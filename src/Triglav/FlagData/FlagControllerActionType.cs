namespace SyvoNo.Triglav
{
	// フラグアクションの発火理由
	public enum FlagControllerActionType
	{
		enter,		// トリガーに入った
		exit,		// トリガーから出た
		match,		// 条件が一致した
	}
}
