/*
 * doRecord forwards to CharacterRecordData.doIncClearMirrorRoom and ignores the action type it
 * receives.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordClearMirrorRoom : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doIncClearMirrorRoom ();
    }
  }
}
