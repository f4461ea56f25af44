/*
 * Delays an event list by wait seconds. doDelayAction starts a coroutine that invokes m_Actions
 * with enter once the time has passed, and isQueued drops further calls while a delay is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_WaitToAction : FlagSetBase {
    public float wait;
    protected bool isQueued;

    [SerializeField]
    private FlagActionEvent
      m_Actions = new FlagActionEvent ();

    protected IEnumerator waitToAction () {
      isQueued = true;
      yield return new WaitForSeconds (wait);
      m_Actions.Invoke (FlagControllerActionType.enter);
      isQueued = false;
    }

    /// <summary>
    /// Deactivating the GameObject stops its coroutines before the line that clears isQueued is
    /// reached. The flag is reset here so later calls can queue again; the base OnDisable is still
    /// called explicitly because this method hides it.
    /// </summary>
    protected new void OnDisable () {
      isQueued = false;
      base.OnDisable ();
    }

    protected void actionProc () {
      if (!isQueued) {
        StartCoroutine (waitToAction ());
      }
    }

    public void doDelayAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
