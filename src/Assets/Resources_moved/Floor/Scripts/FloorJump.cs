/*
 * Starts a floor change to floorName at entryIndex when a collider with one of targetTags (Player
 * by default) enters, or when doFloorJumpAction is called. The coroutine runs through
 * Universe.GlobalStartCoroutine rather than on this object, using the current player class.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FloorJump : MonoBehaviour {
    public string floorName;
    public int entryIndex;
    public string[] targetTags = new string[]{ "Player" };

    private void OnTriggerEnter2D (Collider2D col) {
      if (FlagController.CompareTags (col, targetTags)) {
        doFloorJumpAction ();
      }
    }

    public void doFloorJumpAction () {
      Universe.GlobalStartCoroutine (FloorController.instance.loadFloor (Universe.currentPlayerClass, floorName, entryIndex));
    }
  }
}
