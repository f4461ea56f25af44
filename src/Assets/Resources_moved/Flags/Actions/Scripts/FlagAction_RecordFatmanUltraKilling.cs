/*
 * The parameterless doRecord forwards straight to CharacterRecordData.doIncFatmanUltraKill and
 * does nothing else.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_RecordFatmanUltraKilling : MonoBehaviour {
    public void doRecord () {
      CharacterRecordData.doIncFatmanUltraKill ();
    }
  }
}
