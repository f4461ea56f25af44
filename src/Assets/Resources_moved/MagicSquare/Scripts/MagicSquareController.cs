/*
 * Runs a placement puzzle. Each onEnter(space) takes the inventory item whose name starts with
 * Disk, spawns the matching disk prefab into that space and removes the item. When the disk names
 * in the spaces equal _answer in order, every space is cleared and onClear fires with match.
 * doReset empties every space and the record of placed disks; Awake calls it once.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class MagicSquareController : MonoBehaviour {
    public GameObject[] attachedDiskPrefabs;
    public Transform[] numberSpaces;
    public AudioClip diskSE;
    [SerializeField]
    private FlagActionEvent onClear;
    /// <summary>
    /// Item name placed in each space, kept parallel to numberSpaces; an empty string marks a free
    /// space.
    /// </summary>
    private string[] attachedDisks;
    private const string diskItemNameStart = "Disk";

    //この順番で配置すればクリア
    public string[] _answer = new string[] {
      "Disk9", "Disk7", "Disk1", "Disk3"
    };

    void Awake () {
      // Sized from numberSpaces. checkClear reads _answer at the same indexes, so _answer needs at
      // least numberSpaces.Length entries.
      attachedDisks = new string[numberSpaces.Length];
      doReset (FlagControllerActionType.enter);
    }

    public void onEnter (int spaceNumber) {
      doNumberEnter (spaceNumber);
    }

    public void doReset (FlagControllerActionType actionsType) {
      for (int i = 0; i < numberSpaces.Length; i++) {
        // Destroys the spawned disk objects as well as clearing the record, so the visuals and the
        // state stay in step.
        CommonHelper.AllDestroyChilds (numberSpaces [i]);
        attachedDisks [i] = string.Empty;
      }
    }

    void doNumberEnter (int spaceNumber) {
      var diskItem = UIInventoryController.checkItemByNameStartsWith (diskItemNameStart);
      int diskNum;
      // Every check must pass: a Disk item is held, the space index is in range and free, and the
      // name's suffix parses to a positive number. For example, Disk7 gives 7, while Disk0 or a
      // non-numeric suffix is refused.
      if (!string.IsNullOrEmpty (diskItem) && spaceNumber >= 0 && spaceNumber < attachedDisks.Length && string.IsNullOrEmpty (attachedDisks [spaceNumber]) && int.TryParse (diskItem.Substring (diskItemNameStart.Length), out diskNum) && diskNum > 0) {
        if (doPutDisk (spaceNumber, diskNum)) {
          // The item is removed only after a prefab was found and spawned, so a number with no
          // prefab leaves the inventory unchanged.
          UIInventoryController.removeItem (diskItem, true);
          attachedDisks [spaceNumber] = diskItem;
          if (checkClear ()) {
            // The reset runs before onClear, so listeners already see empty spaces.
            doReset (FlagControllerActionType.exit);
            onClear.Invoke (FlagControllerActionType.match);
          }
        }
      }
    }

    bool checkClear () {
      bool isClear = true;
      for (int i = 0; i < attachedDisks.Length; i++) {
        // The check depends on order: the right disks in the wrong spaces do not count, and it
        // stops at the first mismatch.
        if (attachedDisks [i] != _answer [i]) {
          isClear = false;
          break;
        }
      }
      return isClear;
    }

    bool doPutDisk (int spaceNum, int diskNumber) {
      bool isSuccess = false;
      var prefab = getDiskPrefab (diskNumber);
      if (prefab != null) {
        var diskInst = Instantiate (prefab, numberSpaces [spaceNum]);
        if (diskSE != null) {
          StartCoroutine (CommonHelper.audioSEPlayOneShot (diskSE, diskInst.transform));
        }
        isSuccess = true;
      }
      return isSuccess;
    }

    GameObject getDiskPrefab (int diskNumber) {
      GameObject result = null;
      foreach (var prefab in attachedDiskPrefabs) {
        // Prefabs are matched by the text after the Disk prefix length, so each prefab must be
        // named like its item, for example Disk7; a name that does not parse is skipped.
        var numstr = prefab.name.Substring (diskItemNameStart.Length);
        int num;
        if (int.TryParse (numstr, out num) && num == diskNumber) {
          result = prefab;
          break;
        }
      }
      return result;
    }
  }
}
