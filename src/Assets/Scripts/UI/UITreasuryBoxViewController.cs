/*
 * A popup that shows a treasure box's item and is reached through a static instance set in Awake.
 * open stores the box, scales the frame in, resolves the item data from the box's id and the
 * player's class, and loads the icon. close clears that state at once, scales the frame out, and
 * hides the canvas group and icon only when the tween ends. Touching the icon either collects gold
 * directly, finishing the box and closing, or opens the item info panel with this box as owner.
 * open switches the stage touch area on, and close switches it off.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SyvoNo.Triglav
{
    public class UITreasuryBoxViewController : MonoBehaviour
    {
        public bool isOpen;

        public GameObject frame;
        public Image icon;

        public float inDuration = 0.3f;
        public Ease inEase = Ease.OutBack;
        public float outDuration = 0.6f;
        public Ease outEase = Ease.InExpo;

        public GameObject goldPopupTemp;

        public TreasuryBoxController treasuryBox;

        private string itemID;
        private ItemStatsDataSetClassSet itemDataSet;
        private ItemStatsDataSet itemData;

        /// <summary>
        /// Holds whichever instance ran Awake last, and stays null until one has run.
        /// </summary>
        private static UITreasuryBoxViewController _instance;
        public static UITreasuryBoxViewController instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;

            inti();
        }

        /// <summary>
        /// Sets the hidden state without tweening, so the popup starts closed whatever the frame's
        /// scale is in the scene.
        /// </summary>
        void inti()
        {
            itemID = string.Empty;
            itemDataSet = null;
            itemData = null;
            treasuryBox = null;

            RectTransform rectTransForm = frame.transform as RectTransform;
            rectTransForm.localScale = Vector2.zero;
            CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);

            icon.sprite = null;
            icon.color = Color.clear;
        }

        public void open(TreasuryBoxController treasuryBox)
        {
            // A null box is ignored, and the view keeps its current state.
            if (treasuryBox != null)
            {
                isOpen = true;
                this.treasuryBox = treasuryBox;

                RectTransform rectTransForm = frame.transform as RectTransform;
                // DOKill stops a running close tween without completing it. Its OnComplete
                // therefore never runs, and so cannot hide the canvas group or clear the icon
                // after this reopen.
                rectTransForm.DOKill();
                rectTransForm.localScale = Vector2.zero;
                CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), true);
                rectTransForm.DOScale(Vector2.one, inDuration).SetEase(inEase);

                this.itemID = treasuryBox.itemID;
                this.itemDataSet = ItemLiblary.instance.items[itemID];
                this.itemData = getItemData(itemDataSet);
                this.setItemIcon(itemData);

                UIFrameFitter.instance.changeStageTouchArea ( true );
            }
        }

        /// <summary>
        /// A common entry wins over class-specific ones. For example, with common null, class Axe
        /// and axe set, the result is axe. With no match the result is null, and setItemIcon then
        /// leaves the icon clear.
        /// </summary>
        private ItemStatsDataSet getItemData(ItemStatsDataSetClassSet itemDataSet)
        {
            ItemStatsDataSet itemData = null;
            if ( itemDataSet.common != null )
            {
                itemData = itemDataSet.common;
            }
            else
            {
                switch ( PlayerController.instance.playerClass )
                {
                case Universe.PlayerClass.Sword:
                    if ( itemDataSet.sword != null )
                    {
                        itemData = itemDataSet.sword;
                    }
                    break;
                case Universe.PlayerClass.Axe:
                    if ( itemDataSet.axe != null )
                    {
                        itemData = itemDataSet.axe;
                    }
                    break;
                case Universe.PlayerClass.Dagger:
                    if ( itemDataSet.dagger != null )
                    {
                        itemData = itemDataSet.dagger;
                    }
                    break;
                }
            }

            return itemData;
        }

        private void setItemIcon ( ItemStatsDataSet itemData )
        {
            if ( itemData != null )
            {
                // The icon is filled in by a coroutine on this component, so it can appear after
                // the scale-in has started.
                StartCoroutine ( UIRoot.loadItemIcon ( itemData.iconName, icon ) );
            }
        }

        public void close()
        {
            isOpen = false;
            
            this.itemID = string.Empty;
            this.itemDataSet = null;
            this.itemData = null;
            this.treasuryBox = null;
            
            RectTransform rectTransForm = frame.transform as RectTransform;
            // State is cleared before the out tween finishes. During the fade, itemID is empty, so
            // onTouch does nothing.
            rectTransForm.DOKill();
            rectTransForm.DOScale(Vector2.zero, outDuration).SetEase(outEase).OnComplete ( delegate(){
                CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);

                icon.sprite = null;
                icon.color = Color.clear;
            });
            
            UIFrameFitter.instance.changeStageTouchArea ( false );
        }

        public void onTouch()
        {
            // アイテムアイコン部タッチ時に呼ばれる
            if (!string.IsNullOrEmpty(this.itemID))
            {
                // goldの場合は専用処理で抜ける
                if ( itemID == "gold" )
                {
                    // 拾った処理
                    int gold = treasuryBox.goldRoll();

                    // Gold is shown, recorded and added to the player before emptyEnd. That must
                    // come before close, because close sets treasuryBox to null.
                    doGoldPopup ( gold );

                    CharacterRecordData.doAddPlayerRecordGold ( gold );

                    PlayerController.instance.stats.gold.add ( gold );

                    treasuryBox.emptyEnd();
                    close();
                }
                else
                {
                    // アイテム情報ウィンドウを表示する
                    bool itemGetButtonInteractable = ( UIInventoryController.getEmptySlotIndex() >= 0 );
                    // The panel's get button is enabled only when the inventory reports an empty
                    // slot, meaning an index of 0 or more.
                    UIItemInfoPanelController.instance.open(
                        itemID, 
                        ItemInfoRequestOwer.TreasuryBox, 
                        treasuryBox, 
                        itemGetButtonInteractable
                    );
                }
            }
        }

        private void doGoldPopup(int gold)
        {
            GameObject goldTemp = Instantiate(goldPopupTemp);
            // Passing false keeps the prefab's local position, rotation and scale under the new
            // parent.
            goldTemp.transform.SetParent(this.transform.parent, false);

            Text goldText = goldTemp.GetComponentInChildren<Text>();
            // "#,0" adds group separators; for example, 12345 becomes "12,345" in cultures that
            // use commas.
            goldText.text = gold.ToString("#,0");
            goldText.transform.DOMoveY(60f, 1.0f).SetRelative().SetLoops(0).SetEase(Ease.OutQuad);
            // The text rises 60 units over 1 second and fades over 1.6 seconds. The popup is
            // destroyed when the longer fade completes.
            goldText.DOFade(0f, 1.6f).SetLoops(0).SetEase(Ease.OutQuad).OnComplete( delegate (){
                Destroy(goldTemp);
            });

            goldTemp.SetActive(true);
        }
    }
}
