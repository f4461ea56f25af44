/*
 * The parameterless doRecord forwards straight to CharacterRecordData.doIncLunaticKill and does
 * nothing else.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordLunaticKilling : MonoBehaviour {
    public void doRecord () {
      CharacterRecordData.doIncLunaticKill ();
    }
  }
}
