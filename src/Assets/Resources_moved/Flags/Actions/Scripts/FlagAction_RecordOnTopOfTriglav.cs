/*
 * doRecord forwards to CharacterRecordData.doRecordOnTopOfTriglav and ignores the action type it
 * receives.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordOnTopOfTriglav : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doRecordOnTopOfTriglav ();
    }
  }
}
