/*
 * doRecord forwards to CharacterRecordData.doIncCraftRing and ignores the action type it receives.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordRingCrafting : MonoBehaviour {
    public void doRecord (FlagControllerActionType actionsType) {
      CharacterRecordData.doIncCraftRing ();
    }
  }
}
