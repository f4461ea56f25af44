/*
 * doRecord forwards to CharacterRecordData.doIncClearArena and ignores its action-type argument.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordClearArena : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doIncClearArena ();
    }
  }
}
