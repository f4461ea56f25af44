/*
 * Field UI root that publishes itself through a static instance and serves static helpers to the
 * rest of the game. getUIState ranks open panels from most to least blocking: death cover, exit
 * dialog, storage, shop, item info, then treasure box. Opening the death cover fills in the
 * penalty texts and shows the cover. After a wait it either reloads the system scene from saved
 * data for a revive, or opens the resurrect-or-delete panel. initialized goes true in Awake and
 * false on destroy, so other code can tell whether a root exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Systemシーン（フィールド）のUIルート
    /// </summary>
    [DisallowMultipleComponent]
    public class UIRoot : MonoBehaviour
    {
        /// <summary>
        /// ItemSelect以下はステージのタッチ操作ができる状態
        /// </summary>
        public enum UIState
        {
            Normal,
            ItemSelect,     // 宝箱ビュー
            ItemInfo,
            Shop,
            Storage,
            ExitDialog,
            DeadCover,
        }

        /// <summary>
        /// Static, so it stays false between a root's destruction and the next root waking.
        /// </summary>
        public static bool initialized = false;

        private static UIRoot _instance;
        public static UIRoot instance
        {
            get { return _instance; }
        }

        public UIToggleButtonEvent HealButton;
        public UIToggleButtonEvent SpecialButton;
        public Sprite emptySprite;
        public Image holdPointer;
        /// <summary>
        /// ステージのタッチを受け付ける領域
        /// </summary>
        public RectTransform mainWindow;
        /// <summary>
        /// ロード中のカバー
        /// </summary>
        public CanvasGroup cover;

        [Header("死亡")]
        public CanvasGroup deadCover;
        public GameObject deadCoverRip;
        public GameObject deadCoverRevive;
        public Text deadCoverGoldPenaltyText;
        public Text deadCoverExperiencePenaltyText;
        public float deadCoverWaitTime = 3f;        // カバー表示から次の処理（復活/復活パネル）まで
        public GameObject puppetScapegoatEffectPrefab;

        /// <summary>
        /// Set when the death cover opens and not cleared in this class, so getUIState keeps
        /// reporting DeadCover for the life of this root.
        /// </summary>
        private bool isDeadCoverOpen = false;

        private void Awake()
        {
            _instance = this;
            // Hidden at start so the death cover blocks nothing until openDeadCover.
            CommonHelper.setEnableCanvasGroup(deadCover, false);
            initialized = true;
        }

        private void OnDestroy()
        {
            initialized = false;
        }

        public static UIState getUIState()
        {
            // Checks run from the most blocking state down, so with both the shop and item info
            // open the result is Shop.
            if (_instance.isDeadCoverOpen)
                return UIState.DeadCover;
            if (UIExitDialogController.instance != null && UIExitDialogController.instance.isOpen)
                return UIState.ExitDialog;
            if (UIStoragePanelController.instance != null && UIStoragePanelController.instance.isOpen)
                return UIState.Storage;
            if (UIShopPanelController.instance != null && UIShopPanelController.instance.isOpen)
                return UIState.Shop;
            if (UIItemInfoPanelController.instance != null && UIItemInfoPanelController.instance.isOpen)
                return UIState.ItemInfo;
            if (UITreasuryBoxViewController.instance != null && UITreasuryBoxViewController.instance.isOpen)
                return UIState.ItemSelect;
            return UIState.Normal;
        }

        /// <summary>
        /// ステージ（メインウインドウ）内のタッチか（オーバーレイのCanvas：画面座標＝ワールド座標）
        /// </summary>
        public static bool mainWindowContainsScreenPoint(Vector2 screenPos)
        {
            var window = _instance.mainWindow;
            // Converting into the window's local space accounts for its position, pivot and scale,
            // so the test matches the rect as drawn.
            return window.rect.Contains(window.InverseTransformPoint(screenPos));
        }

        /// <summary>
        /// アイテムアイコンをImageに設定して表示する
        /// </summary>
        public static IEnumerator loadItemIcon(string iconName, Image target)
        {
            // Waits frame by frame until the picture table exists, so icons requested during
            // loading fill in later instead of failing.
            while (ItemLiblary.pictures == null)
            {
                yield return null;
            }
            Sprite icon;
            // A null, empty or unknown name falls back to the empty sprite, so the slot still
            // shows a placeholder.
            if (!string.IsNullOrEmpty(iconName) && ItemLiblary.pictures.TryGetValue(iconName, out icon))
            {
                target.sprite = icon;
            }
            else
            {
                target.sprite = _instance.emptySprite;
            }
            // Color is reset so an earlier tint on the image does not carry over.
            target.color = Color.white;
        }

        /// <summary>
        /// 長押しポインターの更新
        /// </summary>
        public static void updateHoldPointer(RectTransform rectTransform, Vector2 pos, bool visible, float progress)
        {
            CommonHelper.updateHoldPointer(_instance.holdPointer, rectTransform, pos, visible, progress);
        }

        /// <summary>
        /// ロード中カバー
        /// </summary>
        public static void setCover(bool visible)
        {
            CommonHelper.setEnableCanvasGroup(_instance.cover, visible);
        }

        /// <summary>
        /// 開いているパネルを強制的に閉じる
        /// </summary>
        public static void resetForceClosePanels()
        {
            // The exit dialog and death cover are left as they are.
            if (UIItemInfoPanelController.instance != null && UIItemInfoPanelController.instance.isOpen)
                UIItemInfoPanelController.instance.doClose();
            if (UIShopPanelController.instance != null && UIShopPanelController.instance.isOpen)
                UIShopPanelController.instance.doClose();
            if (UIStoragePanelController.instance != null && UIStoragePanelController.instance.isOpen)
                UIStoragePanelController.instance.doClose();
            if (UITreasuryBoxViewController.instance != null && UITreasuryBoxViewController.instance.isOpen)
                UITreasuryBoxViewController.instance.close();
        }

        /// <summary>
        /// 死亡カバーを開く
        /// isRevive: パペットで復活（ペナルティあり）、false: 死亡（RIP）
        /// </summary>
        public static void openDeadCover(bool isRevive, long goldPenalty, long experiencePenalty)
        {
            // Set first, so getUIState reports DeadCover from this call on.
            _instance.isDeadCoverOpen = true;
            _instance.deadCoverRip.SetActive(!isRevive);
            _instance.deadCoverRevive.SetActive(isRevive);
            // Thousands separators follow the current culture, e.g. 12345 becomes 12,345.
            _instance.deadCoverGoldPenaltyText.text = goldPenalty.ToString("#,0");
            _instance.deadCoverExperiencePenaltyText.text = experiencePenalty.ToString("#,0");
            CommonHelper.setEnableCanvasGroup(_instance.deadCover, true);
            // The coroutine runs on the root, so it stops if the root is destroyed during the
            // wait.
            _instance.StartCoroutine(_instance.deadCoverProc(isRevive));
        }

        private IEnumerator deadCoverProc(bool isRevive)
        {
            yield return new WaitForSeconds(deadCoverWaitTime);
            // Read after the wait, so the save data reflects the state at that moment.
            var saveData = PlayerController.instance.getSaveData();
            if (isRevive)
            {
                // 保存済みのデータ（ペナルティ後）で再開する
                Universe.currentCharacterSaveData = saveData;
                // The loading cover goes up before the system scene reloads.
                setCover(true);
                yield return Universe.loadSystemScene();
            }
            else
            {
                // 復活（課金）か終了かを選ぶ
                UICharacterDeleteResurrectController.instance.doOpen(saveData.name);
            }
        }
    }
}
