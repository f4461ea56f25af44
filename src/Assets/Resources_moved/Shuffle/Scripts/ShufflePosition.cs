/*
 * Scrambles the world positions of the targets by swapping each one with a randomly chosen other
 * target, once in Awake if isShuffleOnAwake is set and on every doShufflePosition call.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class ShufflePosition : MonoBehaviour {
    public Transform[] targets;
    public bool isShuffleOnAwake = true;

    // Use this for initialization
    void Awake () {
      if (isShuffleOnAwake) {
        doShufflePosition ();
      }
    }

    public void doShufflePosition () {
      for (int i = 0; i < targets.Length; i++) {
        if (targets [i] != null) {
          // Each index swaps with one random index. A roll that hits the same index or a null
          // skips that swap, so an object may keep its place, and later swaps can move it again.
          int r = Random.Range (0, targets.Length);
          //自分じゃなく自分とかぶってなければ
          if (targets [r] != null && r != i) {
            Vector3 backup = targets [r].position;
            targets [r].position = targets [i].position;
            targets [i].position = backup;
          }
        }
      }
    }
  }
}
