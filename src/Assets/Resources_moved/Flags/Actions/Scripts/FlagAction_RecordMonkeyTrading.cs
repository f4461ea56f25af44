/*
 * doRecord forwards to CharacterRecordData.doIncMonkeyTrading and ignores the action type it
 * receives.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordMonkeyTrading : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doIncMonkeyTrading ();
    }
  }
}
