/*
 * When doSetEnableColliderAction fires, each listed Collider2D is enabled or disabled per its
 * entry; the action type is ignored and empty entries are skipped.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_SetEnableCollider : MonoBehaviour {
    [System.Serializable]
    public struct FlagAction_SetEnableCollider_DataSet {
      public Collider2D target;
      public bool enable;
    };

    public FlagAction_SetEnableCollider_DataSet[] targets;

    protected void actionProc () {
      if (targets != null && targets.Length > 0) {
        foreach (var item in targets) {
          if (item.target != null) {
            // A disabled Collider2D takes no part in collisions or trigger callbacks until it is
            // enabled again.
            item.target.enabled = item.enable;
          }
        }
      }
    }


    public void doSetEnableColliderAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
