/*
 * When doSetEnableAction fires, enabled on each listed MonoBehaviour is set to that entry's own
 * value; the action type is ignored and empty entries are skipped.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_SetEnable : MonoBehaviour {
    [System.Serializable]
    public struct FlagAction_SetEnable_DataSet {
      public MonoBehaviour target;
      public bool enable;
    };

    public FlagAction_SetEnable_DataSet[] targets;

    public void actionProc () {
      if (targets != null && targets.Length > 0) {
        foreach (var item in targets) {
          if (item.target != null) {
            // This toggles only the component, not its GameObject, so other components on the same
            // object keep running.
            item.target.enabled = item.enable;
          }
        }
      }
    }


    public void doSetEnableAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
