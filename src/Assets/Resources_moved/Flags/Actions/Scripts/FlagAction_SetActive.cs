/*
 * When doSetActiveAction fires, each listed GameObject gets its own per-entry active state, so one
 * component can switch some objects on and others off in a single pass.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_SetActive : MonoBehaviour {
    [System.Serializable]
    public struct FlagAction_SetActive_DataSet {
      public GameObject target;
      public bool active;
    };

    public FlagAction_SetActive_DataSet[] targets;

    public void actionProc () {
      if (targets != null && targets.Length > 0) {
        foreach (var item in targets) {
          // Entries with no GameObject assigned are skipped instead of throwing.
          if (item.target != null) {
            item.target.SetActive (item.active);
          }
        }
      }
    }

    public void doSetActiveAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
