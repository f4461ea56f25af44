/*
 * Invokes its event list once with match at Start, then destroys only this component and leaves
 * the GameObject in place.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  //起動時に常に発火してみずから消滅する
  public class StartToAction : MonoBehaviour {
    [SerializeField]
    private FlagActionEvent
      m_actions = new FlagActionEvent ();

    // Use this for initialization
    protected void Start () {
      m_actions.Invoke (FlagControllerActionType.match);
      Destroy (this);
    }
  }
}
