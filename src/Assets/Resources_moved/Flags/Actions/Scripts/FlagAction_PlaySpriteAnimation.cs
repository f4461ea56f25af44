/*
 * Unpauses each non-null SpriteAnimation in target by clearing isPause when doPlayAnimationAction
 * fires; the action type is ignored, and a null or empty array does nothing.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_PlaySpriteAnimation : MonoBehaviour {
    public SpriteAnimation[] target;

    protected void actionProc() {
      if (target != null && target.Length > 0) {
        foreach (var item in target) {
          if (item != null) {
            item.isPause = false;
          }
        }
      }
    }

    public void doPlayAnimationAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
