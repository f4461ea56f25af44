/*
 * A tag-filtered trigger relay that fires both event lists on each event, with their roles
 * swapped. Entering calls the enter list with enter and the exit list with exit; leaving calls the
 * exit list with enter and the enter list with exit.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  //BGMの切り替えもできる
  public class TriggerToBGMAction : MonoBehaviour {
    public string[] targetTags;

    [SerializeField]
    private FlagActionEvent
      m_enterActions = new FlagActionEvent ();

    [SerializeField]
    private FlagActionEvent
      m_exitActions = new FlagActionEvent ();

    protected bool isMatching = true;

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
      if (isMatching) {
        if (FlagController.CompareTags (col, targetTags)) {
          // The enter list runs before the exit list on arrival, so listeners on the exit list act
          // last.
          m_enterActions.Invoke (FlagControllerActionType.enter);
          m_exitActions.Invoke (FlagControllerActionType.exit);
        }
      }
    }

    protected void OnTriggerExit2D (Collider2D col) {
      if (isMatching) {
        if (FlagController.CompareTags (col, targetTags)) {
          // Here the roles swap: a listener on m_exitActions receives enter when the collider
          // leaves and exit when it arrives, which mirrors the enter list.
          m_exitActions.Invoke (FlagControllerActionType.enter);
          m_enterActions.Invoke (FlagControllerActionType.exit);
        }
      }
    }
  }
}
