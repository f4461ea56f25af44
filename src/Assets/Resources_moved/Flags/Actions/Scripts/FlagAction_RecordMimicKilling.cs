/*
 * The parameterless doRecord forwards straight to CharacterRecordData.doIncMimicKill and does
 * nothing else.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordMimicKilling : MonoBehaviour {
    public void doRecord () {
      CharacterRecordData.doIncMimicKill ();
    }
  }
}
