/*
 * Drives one inventory slot: it binds an item id to the stats chosen for the player's class, shows
 * the icon and the equip, use and lock markers, and turns toggle and pointer input into equip,
 * unequip or an info-panel request. Call init once to set up the slot, then load to bind an item;
 * load subscribes to the toggle-button events, and unload or disabling the object unsubscribes
 * them. Equipping applies the item's stat changes to the player through doEquip and keeps each
 * returned handle in a field that unequip later passes back, so the two methods must cover the
 * same stats. Consumable items are marked in use when equipped and unload themselves once their
 * duration has passed.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
    public class ItemController : MonoBehaviour {
        /// <summary>
        /// doPlayEquipSound picks one of these three clip names by item type: puppet first, then
        /// potion, else the general one.
        /// </summary>
        public string equipAudioClipName, equipAudioClipNameForPuppet, equipAudioClipNameForPotion;
        /// <summary>
        /// Set by init; doPlayEquipSound stays silent until it is true.
        /// </summary>
        public bool initialized;
        public string itemID;
        public int slotIndex;
        public Image iconImage, equipImage;
        public GameObject selectedImage;
        /// <summary>
        /// Both this and itemSellPrice read through itemStats, so an empty or unloaded slot gives
        /// an empty name and a price of -1.
        /// </summary>
        public string itemName { get { return itemStats == null ? string.Empty : itemStats.name; } }
        public int itemSellPrice { get { return itemStats == null ? -1 : itemStats.sellPrice; } }
        [HideInInspector]
        public event System.Action m_onUnload;
        /// <summary>
        /// The stats variant picked for the player's class during load, and null again after
        /// unload; the isEquip setter does nothing while it is null.
        /// </summary>
        private ItemStatsDataSet itemStats;
        public Image useImage, lockedImage;
        /// <summary>
        /// In seconds from the press: hold mode starts after 0.45, the hold pointer then fills over
        /// 0.3 more, so the info panel opens 0.75 s after the press.
        /// </summary>
        const float singleTouchTime = 0.45f, holdDownThresholdTime = 0.3f;

        void Awake() {
        }
        private void OnEnable() {
        }

        /// <summary>
        /// OnEnable does nothing, so after the object is re-enabled the handlers come back only
        /// through another load.
        /// </summary>
        private void OnDisable() {
            removeEvents();
        }
        void Start() {
        }

        /// <summary>
        /// Needs a UIToggleButtonEvent on the same GameObject; each call adds one more subscription
        /// per event, and removeEvents takes one set off.
        /// </summary>
        void addEvents() {
            var tmbe = GetComponent<UIToggleButtonEvent>();
            tmbe.onToggleChangeEvent += onToggleChange;
            tmbe.onToggleDownEvent += onPointerDown;
            tmbe.onToggleUpEvent += onPointerUp;
            tmbe.onToggleMoveEvent += onPointerMove;
        }

        /// <summary>
        /// Removing a handler that is not subscribed leaves a C# event unchanged, so calling this
        /// on an empty slot is harmless.
        /// </summary>
        void removeEvents() {
            var tmbe = GetComponent<UIToggleButtonEvent>();
            tmbe.onToggleChangeEvent -= onToggleChange;
            tmbe.onToggleDownEvent -= onPointerDown;
            tmbe.onToggleUpEvent -= onPointerUp;
            tmbe.onToggleMoveEvent -= onPointerMove;
        }

        /// <summary>
        /// Puts the slot in its empty look; setActiveUseImage(false) also makes the toggle
        /// interactable again.
        /// </summary>
        public void init(int slotIndex) {
            this.slotIndex = slotIndex;
            iconImage.sprite = UIRoot.instance.emptySprite;
            setActiveEquipImage(false);
            setActiveUseImage(false);
            initialized = true;
        }
        /// <summary>
        /// True only inside load(string, bool, bool); doPlayEquipSound checks it so an equip that
        /// happens while saved state is restored plays no sound.
        /// </summary>
        bool isLoading = false;
        /// <summary>
        /// A null or empty id only stores the id and leaves the rest of the slot unchanged.
        /// Otherwise load() runs first so itemStats exists and handlers are subscribed before the
        /// toggle is set; the lock is applied after the toggle, so any toggle handling reached from
        /// setting isOn still sees the previous lock value.
        /// </summary>
        public void load(string itemID, bool isEquip, bool isLock) {
            isLoading = true;
            this.itemID = itemID;
            if (!string.IsNullOrEmpty(itemID)) {
                load();
                var tmToggle = GetComponent<Toggle>();
                tmToggle.isOn = isEquip;
                this.isLock = isLock;
            }
            isLoading = false;
        }

        public void load() {
            // An id missing from the library leaves itemStats as it was; the icon load below reads
            // it, so the id is expected to be present.
            if (ItemLiblary.instance.items.ContainsKey(itemID)) {
                itemStats = ItemLiblary.instance.items[itemID].getItemStats(PlayerController.instance.playerClass);
            }
            // The icon loads over a coroutine on this component, so the object has to be active
            // when load runs.
            StartCoroutine(UIRoot.loadItemIcon(itemStats.iconName, iconImage));
            addEvents();
        }

        /// <summary>
        /// Equip state is cleared through the isEquip setter while itemStats is still set, because
        /// the setter and unequip read it; itemStats is nulled only afterwards.
        /// </summary>
        public void unload() {
            setSlotSelected(false);
            removeEvents();
            // Setting false here runs unequip, which removes the stat handles and lowers the equip
            // count for the item type.
            if (isEquip) {
                isEquip = false;
            }
            // Going through the properties also hides the lock and use markers, and clearing isUse
            // makes the toggle interactable again.
            isLock = false;
            itemID = string.Empty;
            isUse = false;
            itemStats = null;
            iconImage.sprite = UIRoot.instance.emptySprite;
            if (m_onUnload != null) m_onUnload();
        }
        /// <summary>
        /// Touch state shared between the pointer handlers and checkHoldDownLoop.
        /// </summary>
        bool isToutching = false, isHoldmode = false;
        Vector2 toutchPos, toutchMoveVector;
        /// <summary>
        /// Infinity means no threshold is pending; onPointerDown sets real times and the loop sets
        /// each back to Infinity once it is crossed, so each fires once per press.
        /// </summary>
        float holdDoenStartTime = Mathf.Infinity, holdDoneTime = Mathf.Infinity;
        /// <summary>
        /// Set when a hold completes and cleared once the info panel has been asked to open.
        /// </summary>
        public bool isOpenInfo = false;
        /// <summary>
        /// Started on every press; the isToutching guard makes a second start during an active
        /// touch end at once, so one loop runs per touch. It waits for hold mode, fills the hold
        /// pointer until the hold is done, opens the info panel, then hides the pointer.
        /// </summary>
        IEnumerator checkHoldDownLoop() {
            if (isToutching) { yield break; }
            isToutching = true;
            // wait until the hold-down start time passes, or the touch ends
            while (isToutching) {
                if (Time.time > holdDoenStartTime) {
                    holdDoenStartTime = Mathf.Infinity;
                    isHoldmode = true;
                    break;
                }
                yield return null;
            }
            // hold mode: fill the hold pointer until the hold is done, or the touch ends
            while (isToutching && isHoldmode) {
                // Fill fraction: with a press at t, holdDoneTime is t+0.75, so at t+0.6 it is
                // 1-(0.15/0.3)=0.5, rising from 0 at t+0.45 to 1 at t+0.75.
                UIRoot.updateHoldPointer(transform as RectTransform, toutchPos, true, 1f - (holdDoneTime - Time.time) / holdDownThresholdTime);
                if (Time.time > holdDoneTime) {
                    holdDoneTime = Mathf.Infinity;
                    isOpenInfo = true;
                    break;
                }
                yield return null;
            }

            // open the info panel
            if (isOpenInfo && itemStats != null) {
                UIRoot.updateHoldPointer(transform as RectTransform, toutchPos, true, 1f);
                // Owner is chosen in order: shop if open, else storage if open, else inventory.
                ItemInfoRequestOwer owner = UIShopPanelController.instance.isOpen ? ItemInfoRequestOwer.UIShopPanel
                                        : UIStoragePanelController.instance.isOpen ? ItemInfoRequestOwer.UIStoragePanel : ItemInfoRequestOwer.UIInventoryPanel;
                UIItemInfoPanelController.instance.open(itemStats.id, owner, slotIndex, false, _isLock);
                isOpenInfo = false;
            }
            // One frame passes with the pointer full before it is hidden.
            yield return null;
            UIRoot.updateHoldPointer(transform as RectTransform, toutchPos, false, 1f);


        }
        /// <summary>
        /// Clearing isHoldmode keeps a finished earlier hold from swallowing this press's toggle
        /// change.
        /// </summary>
        public void onPointerDown(Toggle toggle, PointerEventData eventData) {
            isHoldmode = false;
            holdDoenStartTime = Time.time + singleTouchTime;
            holdDoneTime = holdDoenStartTime + holdDownThresholdTime;
            toutchPos = eventData.position;
            StartCoroutine(checkHoldDownLoop());
        }
        /// <summary>
        /// Both loops in checkHoldDownLoop stop at their next check once this is false.
        /// </summary>
        public void onPointerUp(Toggle toggle, PointerEventData eventData) {
            isToutching = false;
        }
        /// <summary>
        /// Keeps the hold pointer's position following the axis move vector during the touch.
        /// </summary>
        public void onPointerMove(Toggle toggle, AxisEventData eventData) {
            toutchMoveVector = eventData.moveVector;
            toutchPos += toutchMoveVector;
        }
        public void onToggleChange(Toggle toggle, bool isOn) {
            // A toggle change arriving in hold mode is reverted, so a long press only opens the
            // info panel and never equips.
            if (isHoldmode) {
                isHoldmode = false;
                toggle.isOn = !isOn;
                return;
            }
            // A locked item ignores the change; the toggle itself is not set back here.
            if (_isLock) return;
            // With the shop or storage open, consumables cannot be used: the toggle is turned back
            // off unless the item is already in use. itemStats is read without a check, which
            // holds because these handlers are only subscribed by load.
            if (UIShopPanelController.instance.isOpen && itemStats.isConsumable) {
                if (!isUse) {
                    toggle.isOn = false;
                }
                return;
            }
            if (UIStoragePanelController.instance.isOpen && itemStats.isConsumable) {
                if (!isUse) {
                    toggle.isOn = false;
                }
                return;
            }
            // A consumable already in use ignores further changes.
            if (isUse) return;
            if (isEquip != isOn) {
                // The setter may refuse, for example when the conflict step fails, and then
                // isEquip stays false.
                isEquip = isOn;
                if (isEquip != isOn) isOn = isEquip;
            }
        }



        public void setToggle(bool isOn) {
            Toggle tmToggle = GetComponent<Toggle>();
            tmToggle.isOn = isOn;
        }
        public void setToggleInteractable(bool interactable) {
            Toggle tmToggle = GetComponent<Toggle>();
            tmToggle.interactable = interactable;
        }
        /// <summary>
        /// Public backing field, read directly by onToggleChange and passed to the info panel;
        /// writing it directly skips the lock-marker update.
        /// </summary>
        public bool _isLock = false;
        public bool isLock {
            get { return _isLock; }
            set {
                _isLock = value;
                setActiveLockedImage(_isLock);
            }
        }
        bool _isUse = false;
        /// <summary>
        /// Through setActiveUseImage, setting true also makes the toggle non-interactable for as
        /// long as the item is in use.
        /// </summary>
        public bool isUse {
            get { return _isUse; }
            set {
                _isUse = value;
                setActiveUseImage(_isUse);
            }
        }
        bool _isEquip = false;
        public bool isEquip {
            get { return _isEquip; }
            set {
                // Nothing happens without loaded stats or when the value is unchanged, which is
                // also why the setToggle(false) inside unequip cannot re-enter here.
                if (itemStats != null && value != _isEquip) {
                    var v = value;
                    if (v) {
                        if (!_isEquip) {
                            // When the limit check passes, conflicting items must be unequipped
                            // first; if that fails, the toggle is turned off and the state stays
                            // false. When the check returns false, the item is equipped without
                            // the conflict step.
                            if (UIInventoryController.instance.checkEquipCountLimit(itemStats.itemType, PlayerController.instance.playerClass)) {
                                if (UIInventoryController.instance.tryConflictUnequip(itemStats.itemType)) {
                                    if (equip()) {
                                        UIInventoryController.instance.incEquipCount(itemStats.itemType);
                                        setActiveEquipImage(v);
                                        setToggle(true);
                                    }
                                } else {
                                    var tmToggle = GetComponent<Toggle>();
                                    if (tmToggle.isOn)
                                        setToggle(false);
                                    v = false;
                                }
                            } else {
                                if (equip()) {
                                    UIInventoryController.instance.incEquipCount(itemStats.itemType);
                                    setActiveEquipImage(v);
                                } else {
                                    setToggle(false);
                                }
                            }
                        }
                        // v is false only when the conflict step failed.
                        _isEquip = v;
                    } else if (_isEquip) {
                        // _isEquip is cleared before unequip, so any nested call to this setter
                        // with false sees no change and returns.
                        _isEquip = v;
                        unequip();
                    }
                }
            }
        }

        public ItemType getItemType() {
            // Returns ItemType.Other for an empty slot or one with no stats.
            return (!string.IsNullOrEmpty(itemID) && itemStats != null) ? itemStats.itemType : ItemType.Other;
        }

        void setActiveEquipImage(bool isActive) {
            if (equipImage != null) {
                equipImage.gameObject.SetActive(isActive);
            }
        }
        void setActiveUseImage(bool isActive) {
            if (useImage != null) {
                useImage.gameObject.SetActive(isActive);
            }
            // An in-use marker and an interactable toggle are kept opposite: showing one turns the
            // other off.
            setToggleInteractable(!isActive);
        }
        void setActiveLockedImage(bool isActive) {
            if (lockedImage != null) {
                lockedImage.gameObject.SetActive(isActive);
            }
        }

        public void setSlotSelected(bool isSelect) {
            if (selectedImage != null) {
                selectedImage.SetActive(isSelect);
            }
        }

        /// <summary>
        /// Returns true on every path shown. Consumables are also recorded, marked in use and
        /// scheduled to end: duration 10 started at time 100 unloads at the first check after 110,
        /// and duration 0 ends after about one frame.
        /// </summary>
        private bool equip() {
            doPlayEquipSound();
            doEquip(PlayerController.instance);
            if (itemStats.isConsumable) {
                checkRecord();
                isUse = true;
                StartCoroutine(doWillConsumedEnd(itemStats.duration != 0f ? Time.time + itemStats.duration : Time.time));
            }

            return true;
        }

        private void checkRecord() {
            // Specific ids are tested before the type checks; the potion ids below also count
            // toward the general potion counter.
            if ("x01_122" == itemID || "x01_123" == itemID) CharacterRecordData.doRecordEatBanana();
            else if ("x01_145" == itemID) CharacterRecordData.doIncUsePoison(); //1회 섭취
            else if (CommonHelper.checkItemType(getItemType(), ItemType.Potion)) {
                CharacterRecordData.doIncUsePotion(); //포션 섭취
                if ("x01_150" == itemID) CharacterRecordData.doIncUseNostrum();
                else if ("x01_153" == itemID) CharacterRecordData.doIncUseElixir();
                else if ("x01_155" == itemID) CharacterRecordData.doIncUseGiogan();
                else if ("x01_156" == itemID) CharacterRecordData.doIncUseNectar();
                else if ("x01_158" == itemID) CharacterRecordData.doIncUseHydrabrew();
            } else if (CommonHelper.checkItemType(getItemType(), ItemType.Puppet)) CharacterRecordData.doIncUsePuppet();
        }

        /// <summary>
        /// Waits one frame before the puppet request, then checks on each fixed update and stops
        /// without unloading if the slot was cleared meanwhile.
        /// </summary>
        IEnumerator doWillConsumedEnd(float willConsumedTime) {
            yield return null;
            if (PlayerController.instance != null) {
                PlayerController.instance.puppetEffectRequest(this);
            }
            while (willConsumedTime > Time.time) {
                yield return new WaitForFixedUpdate();
                if (string.IsNullOrEmpty(itemID)) {
                    yield break;
                }
            }
            // Reached only when the duration has passed with an item still bound; the slot is then
            // unloaded like a manual removal.
            doConsumed();
        }

        void doConsumed() {
            unload();
        }

        private void doPlayEquipSound() {
            // Silent before init and while load restores saved state.
            if (!initialized || isLoading) return;
            var tmUIAudioLibrary = UIAudioLibrary.instance;
            if (tmUIAudioLibrary != null) {
                if (CommonHelper.checkItemType(itemStats.itemType, ItemType.Puppet)) {
                    tmUIAudioLibrary.doPlay(equipAudioClipNameForPuppet);
                } else if(CommonHelper.checkItemType(itemStats.itemType, ItemType.Potion)) {
                    tmUIAudioLibrary.doPlay(equipAudioClipNameForPotion);
                } else {
                    tmUIAudioLibrary.doPlay(equipAudioClipName);
                }
            }
        }

        /// <summary>
        /// Handles returned by the add calls on the player's stats; unequip passes every one to the
        /// matching remove call, and a new equip overwrites them.
        /// </summary>
        int hDamagAddLow = 0, hDamagAddRandom = 0, hDamagReduceLow = 0, hDamagReduceRandom = 0;
        int hStrengthAdd = 0, hStrengthReduce = 0, hStrengthBasedOnExpAdd = 0, hStrengthBasedOnKillAdd = 0;
        int hDefenseAdd = 0, hDefenseReduce = 0, hDefenseAddLow = 0, hDefenseAddRandom = 0, hDefenseBasedOnExpAdd = 0, hDefenseBasedOnKillAdd = 0;
        int hDexterityAdd = 0, hDexterityReduce = 0, hDexterityBasedOnExpAdd = 0, hDexterityBasedOnKillAdd = 0;
        int hVitalityAdd = 0, hVitalityReduce = 0, hVitalityBasedOnExpAdd = 0, hVitalityBasedOnKillAdd = 0;
        int hAttackTimeAdd = 0, hAttackTimeReduce = 0, hAttackTimeBasedOnExpAdd = 0, hAttackTimeBasedOnKillAdd = 0;
        int hRangeAdd = 0, hRangeReduce = 0, hRangeBasedOnExpAdd = 0, hRangeBasedOnKillAdd = 0;
        int hSpeedAdd = 0, hSpeedReduce = 0, hSpeedBasedOnExpAdd = 0, hSpeedBasedOnKillAdd = 0;
        int hSpecialAdd = 0, hSpecialReduce = 0, hSpecialBasedOnExpAdd = 0, hSpecialBasedOnKillAdd = 0;
        int hLeechAdd = 0, hLeechReduce = 0;
        int hReflectAdd = 0, hReflectReduce = 0;
        int hLuckAdd = 0, hLuckReduce = 0;
        private void doEquip(PlayerController pc) {
            // A non-negative index marks a lasting-buff item: its buff is added once per flag and
            // the flag is set, and this path stores no handles.
            int fi = ItemLiblary.instance.lastingBuffItems.checkLastingBuffItem(itemID);
            if (fi >= 0) {
                if (!FlagController.CheckFlag(fi)) {
                    ItemLiblary.instance.lastingBuffItems.addBuff(pc, itemID);
                    FlagController.setByIndex(fi, true);
                }
            } else {
                //atk
                if (itemStats.damageHigh > 0) {
                    // The range is split into a fixed part and a random span: low 3, high 7 adds 3
                    // fixed and 4 random; low -3, high -7 reduces by 3 fixed and by 7-3=4 random.
                    hDamagAddLow = pc.stats.damage.addBaseAdd(itemStats.damageLow);
                    hDamagAddRandom = pc.stats.damage.addBaseAddRandom(itemStats.damageHigh - itemStats.damageLow);
                }
                if (itemStats.damageHigh < 0) {
                    hDamagReduceLow = pc.stats.damage.addBaseReduce(-itemStats.damageLow);
                    hDamagReduceRandom = pc.stats.damage.addBaseReduceRandom(-itemStats.damageHigh - -itemStats.damageLow);
                }

                //strength
                if (itemStats.strength > 0) { hStrengthAdd = pc.stats.strength.addBaseAdd(itemStats.strength); }
                if (itemStats.strength < 0) { hStrengthReduce = pc.stats.strength.addBaseReduce(-itemStats.strength); }
                if (itemStats.strength_expOn != 0) { hStrengthBasedOnExpAdd = pc.stats.strength.addBasedOnExpAdd(itemStats.strength_expOn, itemStats.strength_expOn_expMax); }
                if (itemStats.strength_killOn != 0) { hStrengthBasedOnKillAdd = pc.stats.strength.addBasedOnKillAdd(itemStats.strength_killOn, itemStats.strength_killOn_killMax); }

                //defense
                if (itemStats.defense > 0) { hDefenseAdd = pc.stats.defense.addBaseAdd(itemStats.defense); }
                if (itemStats.defense < 0) { hDefenseReduce = pc.stats.defense.addBaseReduce(-itemStats.defense); }
                // Defense may have both a flat value and a low/high range; both are applied when
                // present.
                if (itemStats.defenseHigh > 0) {
                    hDefenseAddLow = pc.stats.defense.addBaseAdd(itemStats.defenseLow);
                    hDefenseAddRandom = pc.stats.defense.addBaseAddRandom(itemStats.defenseHigh - itemStats.defenseLow);
                }
                if (itemStats.defense_expOn != 0) { hDefenseBasedOnExpAdd = pc.stats.defense.addBasedOnExpAdd(itemStats.defense_expOn, itemStats.defense_expOn_expMax); }
                if (itemStats.defense_killOn != 0) { hDefenseBasedOnKillAdd = pc.stats.defense.addBasedOnKillAdd(itemStats.defense_killOn, itemStats.defense_killOn_killMax); }
                //dexterity
                if (itemStats.dexterity > 0) { hDexterityAdd = pc.stats.dexterity.addBaseAdd(itemStats.dexterity); }
                if (itemStats.dexterity < 0) { hDexterityReduce = pc.stats.dexterity.addBaseReduce(-itemStats.dexterity); }
                if (itemStats.dexterity_expOn != 0) { hDexterityBasedOnExpAdd = pc.stats.dexterity.addBasedOnExpAdd(itemStats.dexterity_expOn, itemStats.dexterity_expOn_expMax); }
                if (itemStats.dexterity_killOn != 0) { hDexterityBasedOnKillAdd = pc.stats.dexterity.addBasedOnKillAdd(itemStats.dexterity_killOn, itemStats.dexterity_killOn_killMax); }
                //vitality
                if (itemStats.vitality > 0) { hVitalityAdd = pc.stats.vitality.addBaseAdd(itemStats.vitality); }
                if (itemStats.vitality < 0) { hVitalityReduce = pc.stats.vitality.addBaseReduce(-itemStats.vitality); }
                if (itemStats.vitality_expOn != 0) { hVitalityBasedOnExpAdd = pc.stats.vitality.addBasedOnExpAdd(itemStats.vitality_expOn, itemStats.vitality_expOn_expMax); }
                if (itemStats.vitality_killOn != 0) { hVitalityBasedOnKillAdd = pc.stats.vitality.addBasedOnKillAdd(itemStats.vitality_killOn, itemStats.vitality_killOn_killMax); }

                //attacktime
                if (itemStats.attackTime > 0) { hAttackTimeAdd = pc.stats.attackTime.addBaseAdd(itemStats.attackTime); }
                if (itemStats.attackTime < 0) { hAttackTimeReduce = pc.stats.attackTime.addBaseReduce(-itemStats.attackTime); }
                if (itemStats.attackTime_expOn != 0) { hAttackTimeBasedOnExpAdd = pc.stats.attackTime.addBasedOnExpAdd(itemStats.attackTime_expOn, itemStats.attackTime_expOn_expMax); }
                if (itemStats.attackTime_killOn != 0) { hAttackTimeBasedOnKillAdd = pc.stats.attackTime.addBasedOnKillAdd(itemStats.attackTime_killOn, itemStats.attackTime_killOn_killMax); }
                //range
                if (itemStats.range > 0) { hRangeAdd = pc.stats.attackDistance.addBaseAdd(itemStats.range); }
                if (itemStats.range < 0) { hRangeReduce = pc.stats.attackDistance.addBaseReduce(-itemStats.range); }
                if (itemStats.range_expOn != 0) { hRangeBasedOnExpAdd = pc.stats.attackDistance.addBasedOnExpAdd(itemStats.range_expOn, itemStats.range_expOn_expMax); }
                if (itemStats.range_killOn != 0) { hRangeBasedOnKillAdd = pc.stats.attackDistance.addBasedOnKillAdd(itemStats.range_killOn, itemStats.range_killOn_killMax); }
                //speed
                if (itemStats.speed > 0) { hSpeedAdd = pc.stats.speed.addBaseAdd(itemStats.speed * CommonStats.dTriglavSpeed); }
                if (itemStats.speed < 0) { hSpeedReduce = pc.stats.speed.addBaseReduce(-itemStats.speed * CommonStats.dTriglavSpeed); }
                if (itemStats.speed_expOn != 0) { hSpeedBasedOnExpAdd = pc.stats.speed.addBasedOnExpAdd(itemStats.speed_expOn * CommonStats.dTriglavSpeed, Mathf.RoundToInt(itemStats.speed_expOn_expMax / CommonStats.dTriglavSpeed)); }
                if (itemStats.speed_killOn != 0) { hSpeedBasedOnKillAdd = pc.stats.speed.addBasedOnKillAdd(itemStats.speed_killOn * CommonStats.dTriglavSpeed, Mathf.RoundToInt(itemStats.speed_killOn_killMax / CommonStats.dTriglavSpeed)); }
                //special
                if (itemStats.special > 0) { hSpecialAdd = pc.stats.special.addBaseAdd(Mathf.Round(itemStats.special * PlayerController.special_originalSamplingTime)); }
                if (itemStats.special < 0) { hSpecialReduce = pc.stats.special.addBaseReduce(-Mathf.Round(itemStats.special * PlayerController.special_originalSamplingTime)); }
                if (itemStats.special_expOn != 0) { hSpecialBasedOnExpAdd = pc.stats.special.addBasedOnExpAdd(Mathf.Round(itemStats.special_expOn * PlayerController.special_originalSamplingTime), itemStats.special_expOn_expMax); }
                if (itemStats.special_killOn != 0) { hSpecialBasedOnKillAdd = pc.stats.special.addBasedOnKillAdd(Mathf.Round(itemStats.special_killOn * PlayerController.special_originalSamplingTime), itemStats.special_killOn_killMax); }
                //leech
                if (itemStats.leech > 0) { hLeechAdd = pc.stats.leech.addBaseAdd(itemStats.leech); }
                if (itemStats.leech < 0) { hLeechReduce = pc.stats.leech.addBaseReduce(-itemStats.leech); }
                //reflect
                if (itemStats.reflect > 0) { hReflectAdd = pc.stats.reflect.addBaseAdd(itemStats.reflect); }
                if (itemStats.reflect < 0) { hReflectReduce = pc.stats.reflect.addBaseReduce(-itemStats.reflect); }
                //luck
                if (itemStats.luck > 0) { hLuckAdd = pc.stats.luck.addBaseAdd(itemStats.luck); }
                if (itemStats.luck < 0) { hLuckReduce = pc.stats.luck.addBaseReduce(-itemStats.luck); }
                //special action
                if (itemStats.sa_vitality_charge != 0f) {
                    pc.stats.vitality.diffCharged(itemStats.sa_vitality_charge);
                }
                if (itemStats.sa_experience > 0) {
                    pc.stats.experience.add(itemStats.sa_experience);
                }

                if (itemStats.sa_gold > 0) {
                    pc.stats.gold.add(itemStats.sa_gold);
                }
            }
            // The equip marker is shown on both the lasting-buff and the normal path.
            setActiveEquipImage(true);
        }
        /// <summary>
        /// Adds only positive sa_ values and keeps no handles, so these additions are never removed
        /// by unequip.
        /// </summary>
        public static void addLastingBuff(CommonStats stats, ItemStatsDataSet itemStats) {
            if (itemStats.sa_strength > 0) { stats.strength.addBaseAdd(itemStats.sa_strength); }
            if (itemStats.sa_defense > 0) { stats.defense.addBaseAdd(itemStats.sa_defense); }
            if (itemStats.sa_dexterity > 0) { stats.dexterity.addBaseAdd(itemStats.sa_dexterity); }
            if (itemStats.sa_vitality > 0) { stats.vitality.addBaseAdd(itemStats.sa_vitality); }
        }
        /// <summary>
        /// Reads itemStats for the equip count, so it must run before unload clears it; handles
        /// left at zero are passed to the remove calls too.
        /// </summary>
        private void unequip() {
            PlayerController.instance.stats.damage.removeBaseAdd(hDamagAddLow);
            PlayerController.instance.stats.damage.removeBaseAddRandom(hDamagAddRandom);
            PlayerController.instance.stats.damage.removeBaseReduce(hDamagReduceLow);
            PlayerController.instance.stats.damage.removeBaseReduceRandom(hDamagReduceRandom);
            PlayerController.instance.stats.strength.removeBaseAdd(hStrengthAdd);
            PlayerController.instance.stats.strength.removeBaseReduce(hStrengthReduce);
            PlayerController.instance.stats.strength.removeBasedOnExpAdd(hStrengthBasedOnExpAdd);
            PlayerController.instance.stats.strength.removeBasedOnKillAdd(hStrengthBasedOnKillAdd);
            PlayerController.instance.stats.defense.removeBaseAdd(hDefenseAdd);
            PlayerController.instance.stats.defense.removeBaseReduce(hDefenseReduce);
            PlayerController.instance.stats.defense.removeBaseAdd(hDefenseAddLow);
            PlayerController.instance.stats.defense.removeBaseAddRandom(hDefenseAddRandom);
            PlayerController.instance.stats.defense.removeBasedOnExpAdd(hDefenseBasedOnExpAdd);
            PlayerController.instance.stats.defense.removeBasedOnKillAdd(hDefenseBasedOnKillAdd);
            PlayerController.instance.stats.dexterity.removeBaseAdd(hDexterityAdd);
            PlayerController.instance.stats.dexterity.removeBaseReduce(hDexterityReduce);
            PlayerController.instance.stats.dexterity.removeBasedOnExpAdd(hDexterityBasedOnExpAdd);
            PlayerController.instance.stats.dexterity.removeBasedOnKillAdd(hDexterityBasedOnKillAdd);
            PlayerController.instance.stats.vitality.removeBaseAdd(hVitalityAdd);
            PlayerController.instance.stats.vitality.removeBaseReduce(hVitalityReduce);
            PlayerController.instance.stats.vitality.removeBasedOnExpAdd(hVitalityBasedOnExpAdd);
            PlayerController.instance.stats.vitality.removeBasedOnKillAdd(hVitalityBasedOnKillAdd);
            PlayerController.instance.stats.attackTime.removeBaseAdd(hAttackTimeAdd);
            PlayerController.instance.stats.attackTime.removeBaseReduce(hAttackTimeReduce);
            PlayerController.instance.stats.attackTime.removeBasedOnExpAdd(hAttackTimeBasedOnExpAdd);
            PlayerController.instance.stats.attackTime.removeBasedOnKillAdd(hAttackTimeBasedOnKillAdd);
            PlayerController.instance.stats.attackDistance.removeBaseAdd(hRangeAdd);
            PlayerController.instance.stats.attackDistance.removeBaseReduce(hRangeReduce);
            PlayerController.instance.stats.attackDistance.removeBasedOnExpAdd(hRangeBasedOnExpAdd);
            PlayerController.instance.stats.attackDistance.removeBasedOnKillAdd(hRangeBasedOnKillAdd);
            PlayerController.instance.stats.speed.removeBaseAdd(hSpeedAdd);
            PlayerController.instance.stats.speed.removeBaseReduce(hSpeedReduce);
            PlayerController.instance.stats.speed.removeBasedOnExpAdd(hSpeedBasedOnExpAdd);
            PlayerController.instance.stats.speed.removeBasedOnKillAdd(hSpeedBasedOnKillAdd);
            PlayerController.instance.stats.special.removeBaseAdd(hSpecialAdd);
            PlayerController.instance.stats.special.removeBaseReduce(hSpecialReduce);
            PlayerController.instance.stats.special.removeBasedOnExpAdd(hSpecialBasedOnExpAdd);
            PlayerController.instance.stats.special.removeBasedOnKillAdd(hSpecialBasedOnKillAdd);
            PlayerController.instance.stats.leech.removeBaseAdd(hLeechAdd);
            PlayerController.instance.stats.leech.removeBaseReduce(hLeechReduce);
            PlayerController.instance.stats.reflect.removeBaseAdd(hReflectAdd);
            PlayerController.instance.stats.reflect.removeBaseReduce(hReflectReduce);
            PlayerController.instance.stats.luck.removeBaseAdd(hLuckAdd);
            PlayerController.instance.stats.luck.removeBaseReduce(hLuckReduce);

            setToggle(false);
            setActiveEquipImage(false);
            // Pairs with incEquipCount in the isEquip setter.
            UIInventoryController.instance.decEquipCount(itemStats.itemType);
        }
    }
}
