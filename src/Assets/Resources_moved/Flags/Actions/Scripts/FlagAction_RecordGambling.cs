/*
 * doRecord forwards to CharacterRecordData.doIncGambling and ignores its action-type argument.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordGambling : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doIncGambling ();
    }
  }
}
