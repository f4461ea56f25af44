/*
 * Invokes the enter actions when a 2D collider whose tag is in targetTags enters the trigger, and
 * the exit actions when it leaves. flagMatching and flagUnmatching toggle isMatching, which starts
 * true and gates both callbacks.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  //トリガーとターゲットタグ（オブジェクトのタグ）に基づいて発火する
  //フラグに依存しない
  public class TriggerToAction : MonoBehaviour {
    [SerializeField]
    public string[] targetTags;

    [SerializeField]
    private FlagActionEvent
      m_enterActions = new FlagActionEvent ();

    [SerializeField]
    private FlagActionEvent
      m_exitActions = new FlagActionEvent ();

    public bool isMatching = true;

    public void flagMatching () {
      isMatching = true;
    }

    public void flagUnmatching () {
      isMatching = false;
    }

    // Use this for initialization
    protected void Start () {
    }

    protected void OnTriggerEnter2D (Collider2D col) {
      // While unmatched, events are dropped rather than deferred, so an exit missed here is not
      // replayed after flagMatching.
      if (isMatching) {
        if (FlagController.CompareTags (col, targetTags)) {
          m_enterActions.Invoke (FlagControllerActionType.enter);
        }
      }
    }

    protected void OnTriggerExit2D (Collider2D col) {
      if (isMatching) {
        if (FlagController.CompareTags (col, targetTags)) {
          m_exitActions.Invoke (FlagControllerActionType.exit);
        }
      }
    }
  }
}
