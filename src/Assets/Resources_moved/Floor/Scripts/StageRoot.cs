/*
 * Root of a floor scene that publishes itself through a static instance in Awake, where it also
 * initializes its drop table. Static helpers return player entry points among its children and the
 * marker tray, and convert screen positions to stage positions. All of them need a floor scene to
 * have woken first.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  /// <summary>
  /// フロアシーンのルート（入場位置・ドロップ表・背景）
  /// </summary>
  public class StageRoot : MonoBehaviour {
    private static StageRoot _instance;

    public static StageRoot instance {
      get {
        return _instance;
      }
    }

    /// <summary>
    /// このフロアをセーブ（再開）位置にできるか
    /// </summary>
    public bool canStartFloor = true;
    /// <summary>
    /// カメラに固定する背景
    /// </summary>
    public GameObject fixedBackgroundPrefab;
    /// <summary>
    /// このフロアの敵のドロップ表
    /// </summary>
    public ItemDropController itemDropper = new ItemDropController ();
    /// <summary>
    /// 移動先マーカーなどを置く場所
    /// </summary>
    public Transform markerTray;

    private void Awake () {
      _instance = this;
      itemDropper.init ();
    }

    public static Transform MarkerTray {
      get {
        return _instance.markerTray;
      }
    }

    /// <summary>
    /// 子のPlayerEntry（並び順）
    /// </summary>
    public static PlayerEntry getPlayerEntry (int index) {
      // Searches the whole hierarchy, inactive children included, in hierarchy order on every
      // call. An index past the count throws.
      return _instance.GetComponentsInChildren<PlayerEntry> (true)[index];
    }

    /// <summary>
    /// 画面座標からステージ座標へ
    /// </summary>
    public static Vector3 screenPointToStagePosition (Vector2 screenPos) {
      var pos = Camera.main.ScreenToWorldPoint (screenPos);
      // z is reset to 0 so the point sits on the stage plane rather than at the camera's depth.
      return new Vector3 (pos.x, pos.y, 0f);
    }
  }
}
