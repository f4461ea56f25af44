/*
 * When a Player-tagged collider enters or doAction is called, checks that every item in
 * itemNameAry is held and removes them unless isNotRemove is set. It then sets the persistent and
 * work flags, invokes m_Actions with match and, if isForceSave, saves. isMatching gates only the
 * trigger path, not doAction.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  //特定のアイテムをもっている場合にフラグと発火をセットする
  public class TriggerToItemAndFlagAndAction : FlagSetBase {
    public bool isNotRemove;
    public ItemRemoveDataSet[] itemNameAry;
    public FlagController_FlagDataSet[] flagsPattern;
    public FlagController_FlagDataSet[] workFlagsPattern;
    public bool isForceSave = false;

    [SerializeField]
    protected FlagActionEvent
      m_Actions = new FlagActionEvent ();

    public bool isMatching = true;

    public void flagMatching () {
      isMatching = true;
    }

    public void flagUnmatching () {
      isMatching = false;
    }

    protected void actionProc () {
      if (UIInventoryController.andCheckItems (itemNameAry)) {
        // With isNotRemove false, a failed removal stops everything after it, so flags and actions
        // apply only once the items are actually taken.
        if (isNotRemove || UIInventoryController.removeItems (itemNameAry)) {
          FlagController.SetFlags (FlagController.flags, flagsPattern);
          FlagController.SetFlags (FlagController.flags_work, workFlagsPattern);
          m_Actions.Invoke (FlagControllerActionType.match);
          // Saving needs a live PlayerController. Its data is refreshed before it is saved, and
          // then the toast is shown.
          if (isForceSave && PlayerController.instance != null) {
            var data = PlayerController.instance.getUpdatedSaveData ();
            Gatekeeper.saveCharacterData (data);
            UISavedToastController.doToast ();
          }
        }
      }
    }

    public void doAction (FlagControllerActionType actionsType) {
      actionProc ();
    }

    protected void OnTriggerEnter2D (Collider2D col) {
      //プレイヤーならば
      if (isMatching) {
        // The tag is fixed to Player here; targetTags-style configuration is not used.
        if (FlagController.CompareTags (col, "Player")) {
          actionProc ();
        }
      }
    }
  }
}
