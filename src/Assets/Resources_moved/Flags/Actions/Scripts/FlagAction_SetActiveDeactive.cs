/*
 * Switches one shared list of GameObjects all on or all off. doSetActiveAction and
 * doSetDeactiveAction both route through actionProc, passing true or false and ignoring the action
 * type.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_SetActiveDeactive : MonoBehaviour {
    public GameObject[] targets;

    public void actionProc (bool isActive) {
      if (targets != null && targets.Length > 0) {
        foreach (var item in targets) {
          // Null slots in the array are skipped.
          if (item != null) {
            item.SetActive (isActive);
          }
        }
      }
    }

    public void doSetActiveAction (FlagControllerActionType actionsType) {
      actionProc (true);
    }

    public void doSetDeactiveAction (FlagControllerActionType actionsType) {
      actionProc (false);
    }
  }
}
