/*
 * The parameterless doRecord forwards straight to CharacterRecordData.doRecordNomiss and does
 * nothing else.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordCheckNomiss : MonoBehaviour {
    public void doRecord () {
      CharacterRecordData.doRecordNomiss ();
    }
  }
}
