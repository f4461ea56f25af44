/*
 * The parameterless doRecord forwards straight to CharacterRecordData.doIncLastBossKill and does
 * nothing else.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordLastBossKilling : MonoBehaviour {
    public void doRecord () {
      CharacterRecordData.doIncLastBossKill ();
    }
  }
}
