/*
 * Chooses one of three serialized event lists by PlayerController.instance.playerClass and invokes
 * it with the match action type. A class other than Sword, Axe or Dagger invokes nothing.
 */
using UnityEngine;
using PlayerClass = SyvoNo.Triglav.Universe.PlayerClass;

namespace SyvoNo.Triglav {
  public class FlagAction_SwitchActionByPlayerClass : FlagSetBase {
    [SerializeField]
    private FlagActionEvent
      m_SwordActions = new FlagActionEvent ();
    [SerializeField]
    private FlagActionEvent
      m_AxeActions = new FlagActionEvent ();
    [SerializeField]
    private FlagActionEvent
      m_DaggerActions = new FlagActionEvent ();

    protected void actionProc () {
      switch (PlayerController.instance.playerClass) {
        case PlayerClass.Sword:
          // The incoming action type is not passed on; each branch reports match no matter how
          // doSwitchAction was called.
          m_SwordActions.Invoke (FlagControllerActionType.match);
          break;
        case PlayerClass.Axe:
          m_AxeActions.Invoke (FlagControllerActionType.match);
          break;
        case PlayerClass.Dagger:
          m_DaggerActions.Invoke (FlagControllerActionType.match);
          break;
      }
    }

    public void doSwitchAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
