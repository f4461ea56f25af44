namespace SyvoNo.Triglav
{
	[System.Serializable]
	public class FlagActionEvent : UnityEngine.Events.UnityEvent<FlagControllerActionType> { }
}
