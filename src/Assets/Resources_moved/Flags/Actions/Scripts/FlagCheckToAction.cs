/*
 * Relays FlagChecker's match notification to m_actions, invoking them with the configured
 * actionsType.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  //フラグに応じて発火を行う
  public class FlagCheckToAction : FlagChecker {
    public FlagControllerActionType actionsType;

    [SerializeField]
    private FlagActionEvent
      m_actions = new FlagActionEvent ();

    // Use this for initialization
    protected void Start () {
      // The guard lets Start run only once even though sendFlagMatchingMessage may call it before
      // Unity does.
      if (initialized) {
        return;
      }
      base.Start ();
    }

    protected override void sendFlagMatchingMessage () {
      if (!initialized) {
        Start ();
      }
      m_actions.Invoke (actionsType);
    }
  }
}
