/*
 * doRecord forwards to CharacterRecordData.doIncCraftHelm and ignores the action type it receives.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordHelmCrafting : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doIncCraftHelm ();
    }
  }
}
