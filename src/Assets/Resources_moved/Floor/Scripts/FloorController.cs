/*
 * Loads a floor scene additively and places the player at one of its entry points. loadFloor first
 * unloads the current floor, or on the first load instantiates the player prefab for the chosen
 * class. It then parks the player far away, loads the new scene, clears work flags and moves the
 * player to the entry. Static currentFloorName and isLoading carry state across calls, and
 * isLoading drops overlapping requests. The floor's fixed background is parented to the main
 * camera, and the player is saved on every load except the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayerClass = SyvoNo.Triglav.Universe.PlayerClass;

namespace SyvoNo.Triglav {
  public class FloorController : MonoBehaviour {
    /// <summary>
    /// Entry index of the last finished load; it is set only after the scene is done.
    /// </summary>
    public static int currentEntryIndex;
    /// <summary>
    /// An empty value means no floor is loaded, which loadFloor treats as the first load and spawns
    /// the player.
    /// </summary>
    public static string currentFloorName = string.Empty;
    /// <summary>
    /// True while loadFloor runs; a call made meanwhile returns at once and does nothing.
    /// </summary>
    public static bool isLoading;

    /// <summary>
    /// Added to the background's local z, so it sits 50 units further along the camera's forward
    /// axis.
    /// </summary>
    private static float fixedBGPosZ = 50;
    private static FloorController _instance;

    GameObject fixedBGInst;

    public static FloorController instance {
      get {
        return _instance;
      }
    }

    private void Awake () {
      // The most recent Awake wins, so instance refers to the newest FloorController.
      _instance = this;
    }

    /// <summary>
    /// Clears both statics, and isLoading in particular: if a load never reached its end, that flag
    /// would stay true and block every later loadFloor.
    /// </summary>
    public static void reset () {
      currentFloorName = string.Empty;
      isLoading = false;
    }

    /// <summary>
    /// Must run on a host that outlives the floor scene, because the old floor is unloaded partway
    /// through and unloading destroys that scene's objects with their coroutines.
    /// </summary>
    public IEnumerator loadFloor (PlayerClass playerClass, string floorName, int entryIndex) {
      if (!isLoading) {
        isLoading = true;
        var isBoot = false;
        // The cover hides the screen from here until placement and the background are done.
        UIRoot.setCover (true);

        Transform player;
        if (!string.IsNullOrEmpty (currentFloorName)) {
          player = PlayerController.instance.transform;
          // The player is moved under SystemRoot before the unload so that unloading the floor
          // does not destroy it along with its old parent.
          player.SetParent (SystemRoot.instance.transform);
          yield return StartCoroutine (unloadFloor (currentFloorName));
          currentFloorName = string.Empty;
        } else {
          var coroutine = loadPlayer (playerClass);
          yield return StartCoroutine (coroutine);
          // loadPlayer's last yield is the player's Transform, so Current holds the spawned player
          // once the coroutine has finished.
          player = coroutine.Current as Transform;
          Universe.currentPlayerClass = playerClass;
          isBoot = true;
        }

        // Parks the player at y -10000 while the new scene loads, away from anything in the level.
        setEscapePosition (player);

        AsyncOperation ao = SceneManager.LoadSceneAsync (floorName, LoadSceneMode.Additive);
        // Work flags are cleared on every floor change, including the first, before the loop waits
        // for the scene.
        FlagController.clearWorkFlags ();
        while (!ao.isDone) {
          yield return null;
        }

        currentFloorName = floorName;
        currentEntryIndex = entryIndex;
        if (UIStatsPanelController.instance != null) {
          UIStatsPanelController.instance.updateFloor (floorName);
        }

        // Entry placement and the background come after isDone, so the entry and StageRoot lookups
        // run only once the new scene is in.
        setEntryPosition (player, entryIndex);
        setFixedBG ();
        // On the first load (isBoot) nothing is saved and no toast is shown; every later floor
        // change saves and shows the toast.
        if (!isBoot) {
          savePlayerData (floorName, entryIndex);
        }
        UIRoot.setCover (false);
        if (!isBoot) {
          UISavedToastController.doToast ();
        }
        isLoading = false;
      }
    }

    private void savePlayerData (string floorName, int entryIndex) {
      if (PlayerController.instance != null) {
        var data = PlayerController.instance.getUpdatedSaveData ();
        // When canStartFloor is false, the save still happens but keeps whatever floor name and
        // entry index the save data already held.
        if (StageRoot.instance.canStartFloor) {
          data.lastFloorName = floorName;
          data.enterIndex = entryIndex;
        }
        Gatekeeper.saveCharacterData (data);
      }
    }

    private IEnumerator loadPlayer (PlayerClass playerClass) {
      var rr = Resources.LoadAsync<GameObject> (Universe.playerPrefabName (playerClass));
      while (!rr.isDone) {
        yield return null;
      }
      var player = rr.asset as GameObject;
      // The prefab's name is stored first and reapplied so the instance does not carry the (Clone)
      // suffix Instantiate adds.
      var name = player.name;
      player = Instantiate (player);
      player.name = name;
      yield return player.transform;
    }

    private void setEntryPosition (Transform player, int index) {
      var entry = StageRoot.getPlayerEntry (index);
      player.SetParent (entry.transform.parent);
      player.position = entry.transform.position;
      var chAnimController = player.GetComponent<CharacterAnimationController> ();
      // The entry also sets which way the player faces on arrival.
      chAnimController.directionState = entry.direction;
    }

    private void setEscapePosition (Transform player) {
      var position = new Vector3 (0, -10000, 0);
      player.position = position;
    }

    private void setFixedBG () {
      // The previous floor's background is removed before a new one is made, which leaves none if
      // the new stage has no prefab.
      Destroy (fixedBGInst);
      if (StageRoot.instance.fixedBackgroundPrefab != null) {
        fixedBGInst = Instantiate (StageRoot.instance.fixedBackgroundPrefab, Camera.main.transform);
        fixedBGInst.name = StageRoot.instance.fixedBackgroundPrefab.name;
        // Example: a prefab whose local z is 10 ends at local z 60 under the camera, with x and y
        // unchanged.
        fixedBGInst.transform.localPosition = new Vector3 (fixedBGInst.transform.localPosition.x, fixedBGInst.transform.localPosition.y, fixedBGInst.transform.localPosition.z + fixedBGPosZ);
      }
    }

    public IEnumerator unloadFloor (string floorName) {
      // Unloading destroys the scene's objects, which is why loadFloor reparents the player before
      // calling this.
      AsyncOperation ao = SceneManager.UnloadSceneAsync (floorName);
      while (!ao.isDone) {
        yield return null;
      }
    }
  }

}
