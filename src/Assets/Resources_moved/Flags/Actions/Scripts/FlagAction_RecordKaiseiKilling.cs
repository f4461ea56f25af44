/*
 * The parameterless doRecord forwards straight to CharacterRecordData.doIncKaiseiKill and does
 * nothing else.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordKaiseiKilling : MonoBehaviour {
    public void doRecord () {
      CharacterRecordData.doIncKaiseiKill ();
    }
  }
}
