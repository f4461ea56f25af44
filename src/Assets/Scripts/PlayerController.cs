/*
 * Drives the player character: each Update turns touches into a move destination or a selected
 * target, and each FixedUpdate moves the body, approaches the target, starts attacks, opens shops,
 * storage or treasure boxes, and runs healing. Update and FixedUpdate share state through flags
 * such as isMove, isAttack, isWeaponSwing, target and moveTo, which the input and movement steps
 * set and clear for each other. Awake publishes the static instance, and Start runs init, which
 * waits for the inventory, loads the current save data and only then subscribes to animation,
 * judgement and UI toggle events. A vitality change callback handles death: it revives through a
 * puppet scapegoat or records a final death, saves, and shows the dead cover. Special attacks
 * depend on an internal charge gauge and on the player class (Sword, Axe or Dagger).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Only one of these may sit on a GameObject; Awake writes the static instance, so the
    /// component that awoke last is the one the static accessors use.
    /// </summary>
    [DisallowMultipleComponent]
    /// <summary>
    /// プレイヤーコントローラー
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        #region const
        public const string playerTag = "Player";
        public const float special_originalSamplingTime = 0.0416f;//1/24
        /// <summary>
        /// Multiplies the allowed distance in checkTargetAttackDistance when isSeek is true, so the
        /// seek check passes only inside 80% of the normal range.
        /// </summary>
        private const float seekDistAmp = .8f;
        /// <summary>
        /// Radius of the overlap circle in touchOnCaracterDetector, in stage units, used both when
        /// a touch begins and when it ends.
        /// </summary>
        private const float characterSelectFingerRadius = 16f;
        /// <summary>
        /// Idle time healProc waits before switching the heal toggle on by itself; any movement,
        /// attack or detection during the wait pushes the start out again by this amount.
        /// </summary>
        private const float autoHealStartDelayTime = 1f;
        /// <summary>
        /// Added to Time.time when healing is switched on; doHeal does nothing until that moment
        /// has passed.
        /// </summary>
        private const float tapHealStartDelayTime = 0.4f;//回復開始ディレイは予想以上に受けるので修正
        #endregion
        #region static
        /// <summary>
        /// Static, so it is shared by every instance; healProc arms the automatic heal only while
        /// it is true.
        /// </summary>
        public static bool isAutoHeal = true;
        /// <summary>
        /// Static switch read by OnJudgementJudgeEvent to decide whether an attacker that hits the
        /// player becomes the target.
        /// </summary>
        public static bool isAutoTarget = true;
        #endregion

        #region properties
        /// <summary>
        /// Returns the instance set in Awake, or null before any Awake; mathSpecialUnterLimitTime
        /// reads the backing field directly and needs it set.
        /// </summary>
        public static PlayerController instance
        {
            get { return _instance; }
        }
        #endregion

        #region public
        /// <summary>
        /// Becomes true at the end of init; enableDispatchs refuses to subscribe until then, and
        /// setInventory filters items only while it is still false.
        /// </summary>
        public bool initialized;
        /// <summary>
        /// Filled by stats.init in the init coroutine and then overwritten from the save data in
        /// initSaveData.
        /// </summary>
        public CommonStats stats = new CommonStats();
        /// <summary>
        /// The inspector value is used only for stats.init; initSaveData replaces it with the class
        /// stored in the save data.
        /// </summary>
        public Universe.PlayerClass playerClass;//変更用
        /// <summary>
        /// Current selection (enemy, NPC or treasure box); doMove chases it, doAttack hits it, and
        /// several paths set it to null to end the selection.
        /// </summary>
        private GameObject target;

        /// <summary>
        /// Instantiated as needed; the special, heal and puppet effects become children of the
        /// player or its parent, the death effect a sibling of the player.
        /// </summary>
        public GameObject specialEffectPrefab;
        public GameObject healEffectPrefab;
        public GameObject puppetEffectPrefab;
        public GameObject deadEffectPrefab;

        /// <summary>
        /// Added to the attack distance stat for normal hits and for the stop distance when
        /// approaching a target; special range checks leave it out.
        /// </summary>
        public float attackBaseRange = 0.24f;//攻撃処理基礎定数
        public AudioClipDataSet[] attackSE;
        #endregion
        /// <summary>
        /// Remembers the colliders that lay under a finger when its touch began, so the end of the
        /// touch can tell a tap on a character from a drag across the floor.
        /// </summary>
        public class TouchDataSet
        {
            public Collider2D[] targetCharacters;
            public TouchDataSet(Collider2D[] targetCharacters)
            {
                this.targetCharacters = targetCharacters;
            }
        }
        #region private
        /// <summary>
        /// Time.time of the last playTime accumulation; updateSaveData and playTimeNow measure
        /// elapsed play from it.
        /// </summary>
        private float lastUpdateSaveDataTime = 0f;

        private bool isMove = false;
        private bool isMoveAbort = false;
        /// <summary>
        /// Set by the wall collision callbacks and cleared at the end of each doMove, so it
        /// reflects contact since the previous movement step.
        /// </summary>
        private bool isWallHit = false;
        private bool isAttack = false;
        private bool isWeaponSwing = false;
        private bool isHealing = false;
        private bool beDetected = false;

        private GameObject charactorSelectorInst;
        private GameObject healEffectInst;
        private GameObject puppetEffectInst;

        /// <summary>
        /// Arrival distance for moves to a touched point, set in init to speed / 60 * 2; a speed of
        /// 120 gives 4 units.
        /// </summary>
        private float moveMarkerDistLimitMin;
        /// <summary>
        /// Starting z, captured in init; LateUpdate adds localPosition.y / stageSize.y to it every
        /// frame to order rendering by height on the stage.
        /// </summary>
        private float defaultZ;
        private float startHealingTime;

        /// <summary>
        /// Destination for doMove; overwritten with the target's position each step while a target
        /// is active.
        /// </summary>
        private Vector3 moveTo = Vector3.zero;

        private Toggle healButton;
        private Toggle specialButton;
        /// <summary>
        /// Set when a Dagger special should fire at specialRangedPoint; specialModeLoop consumes
        /// and clears it.
        /// </summary>
        private bool isSpecialRangedRequest = false;
        private Vector2 specialRangedPoint;
        /// <summary>
        /// Keeps enableDispatchs from subscribing the same handlers twice when OnEnable runs again.
        /// </summary>
        private bool isDispatchEnabled = false;
        private static PlayerController _instance;
        /// <summary>
        /// Working copy of the save data records; updateSaveData copies it back with doClone, so
        /// saveData.records changes only when saved.
        /// </summary>
        private CharacterRecordData records;
        private CharacterSaveData saveData;
        private bool isTouching = false;
        /// <summary>
        /// One-step request to move, set by input and cleared at the end of doMove.
        /// </summary>
        private bool isMoveUpdate = false;
        /// <summary>
        /// Makes resetControll run once per stretch in which control is disabled or the player is
        /// dead, not every frame.
        /// </summary>
        private bool reseted = false;
        /// <summary>
        /// Keyed by the touch's index in InputController.touches, not by a finger id; an entry
        /// exists only for touches that began inside the main window and not on floor UI.
        /// </summary>
        private Dictionary<int, TouchDataSet> touchLives = new Dictionary<int, TouchDataSet>();
        /// <summary>
        /// Set by unselectTarget and cleared in every FixedUpdate, so for the rest of that step an
        /// attack by this object will not re-select it automatically.
        /// </summary>
        private GameObject lastUnselectRequestTarget = null;
        /// <summary>
        /// Non-null while an addSelector coroutine is loading, so only one load runs at a time.
        /// </summary>
        private Coroutine hAddSelector = null;
        /// <summary>
        /// Weak reference to the loaded selector prefab; addSelector reloads it through Resources
        /// when the reference has been collected.
        /// </summary>
        private System.WeakReference _selector_weak = null;
        /// <summary>
        /// The box opened by treasuryBoxProc; checkTreasuryBoxProc clears it and closes the view
        /// when the selection moves away.
        /// </summary>
        private TreasuryBoxController selectedTreasuryBoxCtrl = null;
        private RectTransform toMarker = null;
        /// <summary>
        /// True from doSpecial until the swing animation's last frame; it stops normal attack
        /// keyframes and makes doMove play the attack animation without moving.
        /// </summary>
        private bool isSpecialAttacking = false;
        /// <summary>
        /// True while an Axe or Dagger special waits in specialModeLoop for a target or a release
        /// point.
        /// </summary>
        private bool isWillSpecial = false;
        /// <summary>
        /// Keeps puppetEffectLoop to a single running instance.
        /// </summary>
        private bool isPuppetEffecting = false;
        /// <summary>
        /// Puppet items that requested the effect; isUsingPuppet prunes those no longer equipped or
        /// emptied.
        /// </summary>
        private List<ItemController> usedPuppets = new List<ItemController>();
        /// <summary>
        /// Special gauge as a fraction from 0 to 1; it starts full, doSpecial empties it, and
        /// mathInternalSpecialCharge refills it.
        /// </summary>
        private float internalSpecialCharge = 1f;
        /// <summary>
        /// Together with the next field, the armed state of the automatic heal: healProc switches
        /// the heal toggle on once Time.time passes the start time.
        /// </summary>
        private bool willAutoHealing = false;
        private float willAutoHealingStartTime = Mathf.Infinity;
        #endregion

        #region override_functions
        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            // Last writer wins if several instances awake.
            _instance = this;
        }
        /// <summary>
        /// OnEnable
        /// </summary>
        private void OnEnable()
        {
            // Does nothing until init has finished; init subscribes itself, so enabling before
            // then is harmless.
            enableDispatchs();
        }
        /// <summary>
        /// OnDisable
        /// </summary>
        private void OnDisable()
        {
            // Unsubscribes without checking isDispatchEnabled; removing a handler that was never
            // added to a C# event has no effect.
            disableDispatchs();
            // Also cancels a waiting Axe or Dagger special so it cannot fire after re-enabling.
            stopWillSpecialAttack();
        }
        /// <summary>
        /// Start
        /// </summary>
        void Start()
        {
            // Runs as a coroutine because init must wait for the inventory to finish initializing.
            StartCoroutine(init());
        }   //Start
        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {
            // Input and special charging run only while the game grants control and the player is
            // alive.
            if(Universe.isUserControllEnabled && !stats.isDead)
            {
                // Cleared so that the next loss of control runs resetControll again.
                reseted = false;

                // Runs before input so the special button's interactable state is up to date for
                // this frame's touches.
                doUpdateSpecial();

                doInputProc();

                //unselect target
                if (!CommonHelper.checkActiveTarget(target))
                {
                    // The helper decides whether the target still counts as active; if not, it is
                    // dropped and its selector removed below.
                    target = null;
                }
                if(target == null)
                {
                    removeSelector();
                }
            }
            else if(!reseted)
            {
                // Runs once after control is lost or the player dies, stopping touches, movement
                // and the move marker.
                resetControll();
            }
        }   //Update
        /// <summary>
        /// LateUpdate
        /// </summary>
        void LateUpdate()
        {
            //レンダリング優先度調整
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, defaultZ + this.transform.localPosition.y / Universe.instance.stageSize.y);
        }
        /// <summary>
        /// FixedUpdate
        /// </summary>
        void FixedUpdate()
        {
            // Movement and healing run at the physics rate because they use
            // Rigidbody2D.MovePosition and fixedDeltaTime.
            doUpdatePorc();
        }
        /// <summary>
        /// OnCollisionEnter2D
        /// </summary>
        /// <param name="col"></param>
        private void OnCollisionEnter2D(Collision2D col)
        {
            //壁検知
            if (col.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                // Wall contact makes doMove stop a point move unless a finger is still down.
                isWallHit = true;
            }
        }
        /// <summary>
        /// OnCollisionStay2D
        /// </summary>
        /// <param name="col"></param>
        private void OnCollisionStay2D(Collision2D col)
        {
            //壁検知
            if (col.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                isWallHit = true;
            }
        }
        #endregion

        #region private_functions
        /// <summary>
        /// dispatchイベント接続
        /// </summary>
        private void enableDispatchs()
        {
            // Subscribes only once and only after init, because the UI buttons and stats are
            // prepared there.
            if(!isDispatchEnabled && initialized)
            {
                var anim = GetComponent<CharacterAnimationController>();
                anim.attackKeyFrame += onAttackKeyFrame;
                anim.attackLastFrame += onAttackLastFrame;
                // Registered under this object's instance id so disableDispatchs can remove the
                // same callback by that id.
                stats.vitality.chargeOnChangeDispatcher.addCallbackWithSenddata(GetInstanceID(), onChangeVitalityCharge);
                Judgement.OnReflectKillingEvent += OnReflectKillingEvent;
                Judgement.OnJudgeEvent += OnJudgementJudgeEvent;
                var healB = UIRoot.instance.HealButton;
                // The Toggle components are kept for healProc and the special code, which read and
                // set isOn and interactable.
                healButton = healB.GetComponent<Toggle>();
                healB.onToggleDownEvent += onHealToggleDownEvent;
                healB.onToggleChangeEvent += onHealToggleChangeEvent;
                var specialB = UIRoot.instance.SpecialButton;
                specialButton = specialB.GetComponent<Toggle>();
                specialB.onToggleDownEvent += onSpecialToggleDownEvent;
                specialB.onToggleChangeEvent += onSpecialToggleChangeEvent;
                // Registers for flag changes; onChangeFlags is the callback and currently does
                // nothing.
                FlagController.flagCheckerList.addListener(this);

                isDispatchEnabled = true;
            }
        }
        /// <summary>
        /// dispatchイベント開放
        /// </summary>
        private void disableDispatchs()
        {
            // Mirrors enableDispatchs handler for handler, so the two must be kept in step when a
            // subscription is added.
            var anim = GetComponent<CharacterAnimationController>();
            anim.attackKeyFrame -= onAttackKeyFrame;
            anim.attackLastFrame -= onAttackLastFrame;
            stats.vitality.chargeOnChangeDispatcher.removeCallbackWithSenddata(GetInstanceID());
            Judgement.OnReflectKillingEvent -= OnReflectKillingEvent;
            Judgement.OnJudgeEvent -= OnJudgementJudgeEvent;
            var healB = UIRoot.instance.HealButton;
            healB.onToggleDownEvent -= onHealToggleDownEvent;
            healB.onToggleChangeEvent -= onHealToggleChangeEvent;
            var specialB = UIRoot.instance.SpecialButton;
            specialB.onToggleDownEvent -= onSpecialToggleDownEvent;
            specialB.onToggleChangeEvent -= onSpecialToggleChangeEvent;
            FlagController.flagCheckerList.removeListener(this);
            isDispatchEnabled = false;
        }
        /// <summary>
        /// ダメージアラートするかしないか
        /// </summary>
        private void damageAlert()
        {
            // The alert is raised only while the UI is in a state other than Normal.
            if(UIRoot.getUIState() != UIRoot.UIState.Normal)
            {
                DamageAlertController.doAlert();
            }
        }
        /// <summary>
        /// ONHPChagedEvent
        /// </summary>
        /// <param name="paramSet"></param>
        public void onChangeVitalityCharge(object paramSet)
        {
            // Ignores changes after death so the death sequence cannot run twice.
            if(stats.isDead == false)
            {
                // The change record is read only in the damage branch, to compare old and new
                // values.
                var set = paramSet as FloatParameterSetOnChangeDataSet;
                var param = stats.vitality.getCharge();
                //ui update
                UIPlayerLifeBarController.quantity = param;
                // A charge of zero or less is death; anything above it only raises a damage alert.
                if (param <= 0)
                {
                    // The puppet effect is removed at once rather than left to puppetEffectLoop.
                    removePuppetEffect();
                    //penaltyProc
                    var scapegoatIndex = UIInventoryController.getPuppetScapegoat();
                    // A puppet scapegoat in the inventory (index 0 or higher) turns the death into
                    // a revive.
                    var isRevive = (scapegoatIndex >= 0);
                    // Both penalties stay 0 without a revive, and the dead cover receives them as
                    // 0.
                    long goldPenalty = 0;
                    long experiencePenalty = 0;
                    //scapegoat reviveproc
                    if (isRevive)
                    {
                        // The effect reads the slot's position, so it must run before removeItem
                        // empties that slot.
                        doPuppetScapegoatEffect(scapegoatIndex);
                        UIInventoryController.removeItem(scapegoatIndex);
                        // Only revives cost gold and experience; a final death applies no penalty
                        // here.
                        doDeathPenalty(out goldPenalty, out experiencePenalty);
                        records.reviveByPuppet++;
                    }
                    // Every death is counted, revived or not.
                    records.death++;
                    // The RIP flag passed to the save is true only when no scapegoat saved the
                    // character.
                    updateSaveData(!isRevive);
                    Gatekeeper.saveCharacterData(saveData);
                    // Set after saving; from here Update, FixedUpdate and this callback skip their
                    // work.
                    stats.isDead = true;
                    StartCoroutine(doDeadProc(isRevive, goldPenalty, experiencePenalty));
                }
                else
                {
                    // Only a drop in vitality raises the alert; healing does not.
                    if (set.oldParam > set.newParam)
                    {
                        damageAlert();
                    }
                }
            }
        }
        /// <summary>
        /// Removes 10% of gold and experience, rounded to the nearest whole; for example gold 1234
        /// gives a penalty of 123 and leaves 1111.
        /// </summary>
        private void doDeathPenalty(out long goldPenalty, out long experiencePenalty)
        {
            long gold = stats.gold.read();
            long exp = stats.experience.read();
            goldPenalty = (long)System.Math.Round(gold * 0.1f);
            stats.gold.write(gold - goldPenalty);
            experiencePenalty = (long)System.Math.Round(exp * 0.1f);
            stats.experience.write(exp - experiencePenalty);
        }
        /// <summary>
        /// Blanks the animation and opens the dead cover at once, then yields a frame before
        /// spawning the death effect at the player's position under the player's parent.
        /// </summary>
        private IEnumerator doDeadProc(bool isRevive, long goldPenalty, long experiencePenalty)
        {
            updateAnimationState(CharacterAnimationController.State.Blank);
            UIRoot.openDeadCover(isRevive, goldPenalty, experiencePenalty);
            yield return new WaitForSeconds(0f);
            if(deadEffectPrefab != null)
            {
                Instantiate(deadEffectPrefab, transform.position, Quaternion.identity, transform.parent);
            }
        }
        /// <summary>
        /// Shows the scapegoat effect over the inventory slot that holds the puppet, inside the
        /// dead cover's parent; without a prefab or a slot controller nothing is shown.
        /// </summary>
        private void doPuppetScapegoatEffect(int slotIndex)
        {
            if(UIRoot.instance.puppetScapegoatEffectPrefab != null)
            {
                var itemCtrl = UIInventoryController.getSlot(slotIndex);
                if(itemCtrl != null)
                {
                    var effectInst = Instantiate(UIRoot.instance.puppetScapegoatEffectPrefab, UIRoot.instance.deadCoverRip.transform.parent);
                    effectInst.transform.position = itemCtrl.transform.position;
                }
            }
        }
        /// <summary>
        /// フラグ反映
        /// </summary>
        public void onChangeFlags()
        {

        }
        /// <summary>
        /// ゲームスタートフレーム、インスペクターで変更された値の反映などを行う
        /// </summary>
        private IEnumerator init()
        {
            // Shows a full life bar until the save data is loaded.
            UIPlayerLifeBarController.quantity = 1f;

            // Prepares stats with the inspector class; initSaveData overwrites the values
            // afterwards.
            stats.init(gameObject, playerClass);

            lastUpdateSaveDataTime = Time.time;

            // setInventory writes into inventory slots, so loading must wait until the inventory
            // is ready.
            while (!UIInventoryController.initialized)
            {
                yield return null;
            }

            defaultZ = this.transform.localPosition.z;
            // Based on the speed from stats.init, before save data is applied; e.g. speed 90 gives
            // 3 units.
            moveMarkerDistLimitMin = stats.speed.mathTotal() / 60f * 2f;
            linkUI();
            initSaveData();
            // Set after loading the save data, so setInventory in initSaveData still sees false
            // and skips items checkNosave marks.
            initialized = true;

            // The OnEnable call came before init finished, so subscribing happens here.
            enableDispatchs();
        }
        /// <summary>
        /// セーブデータから初期化
        /// </summary>
        private void initSaveData()
        {
            // Takes the pending save data from Universe and clears it below, so it is consumed
            // once.
            saveData = Universe.currentCharacterSaveData;
            saveData.loadToStats(stats);
            playerClass = saveData.playerClass;
            // A clone, so play can change records without touching the save data until
            // updateSaveData.
            records = saveData.records.doClone();
            setInventory(saveData.items, saveData.equips, saveData.locks);
            // Flags are restored before the lasting buffs are re-applied, because those buffs are
            // granted by flag.
            FlagController.convertFromStr(saveData.flagData);
            //lastingBuffをフラグで条件判定して付随付与
            ItemLiblary.instance.lastingBuffItems.doAddBuffByFlag(this);
            Universe.currentCharacterSaveData = null;
        }
        /// <summary>
        /// 現在のデータをセーブデータに登録
        /// </summary>
        private void updateSaveData(bool isRIP)
        {
            // Flags, inventory and play time are written back into the same saveData object that
            // was loaded.
            FlagController.convertToStr(ref saveData.flagData);
            UIInventoryController.getInventoryItems(true, ref saveData.items, ref saveData.equips, ref saveData.locks);
            var now = Time.time;
            // Adds the time since the last save; saving at 300 s after one at 240 s adds 60 s and
            // moves the mark to 300.
            stats.playTime += now - lastUpdateSaveDataTime;
            lastUpdateSaveDataTime = now;
            saveData.update(stats.experience.read(), stats.gold.read(), stats.kill.read(), stats.playTime, isRIP, saveData.items, saveData.equips, saveData.locks);
            // Saves a copy so later record changes don't alter the saved data.
            saveData.records = records.doClone();
        }
        /// <summary>
        /// 現在どれだけプレイーしたか
        /// </summary>
        /// <returns></returns>
        public float playTimeNow()
        {
            // Same sum as updateSaveData but without moving the mark, so it can be called any
            // time.
            return stats.playTime + (Time.time - lastUpdateSaveDataTime);
        }
        /// <summary>
        /// セーブデータ
        /// </summary>
        /// <returns></returns>
        public CharacterSaveData getSaveData()
        {
            // Returns the data as last saved, without bringing it up to date.
            return saveData;
        }
        /// <summary>
        /// 保存データを更新してから返す
        /// </summary>
        /// <returns></returns>
        public CharacterSaveData getUpdatedSaveData()
        {
            // Brings the data up to date with the RIP flag false before returning it.
            updateSaveData(false);
            return saveData;
        }
        /// <summary>
        /// 記録データを返す
        /// </summary>
        /// <returns></returns>
        public static CharacterRecordData getRecord()
        {
            CharacterRecordData data = null;
            // Returns null when no player exists or records have not been loaded yet.
            if(instance != null && instance.records != null)
            {
                data = instance.records;
            }
            return data;
        }
        /// <summary>
        /// UI接続
        /// </summary>
        private void linkUI()
        {
            // The stats panel reads the same stats object, so it shows changes without further
            // calls.
            UIStatsPanelController.stats = stats;
        }
        /// <summary>
        /// インベントリーにアイテム反映用ファンクション
        /// </summary>
        /// <param name="itemNames"></param>
        /// <param name="equiped"></param>
        /// <param name="locks"></param>
        private void setInventory(string[] itemNames, bool[] equiped, bool[] locks)
        {
            //ロードして格納
            for (int i = 0; i < UIInventoryController.instance.slotItems.Length; i++)
            {
                // Before init completes, items that checkNosave flags for this class are not
                // loaded; later calls load everything. The three arrays must be at least as long
                // as the slot list.
                if (initialized ? true : !ItemLiblary.checkNosave(itemNames[i], playerClass))
                {
                    var itemCtrl = UIInventoryController.instance.slotItems[i];
                    // Each slot gets its item name, equipped state and lock state from the same
                    // index.
                    itemCtrl.load(itemNames[i], equiped[i], locks[i]);
                }
            }
        }
        /// <summary>
        /// specialボタンが有効かどうかのチェックとか
        /// </summary>
        private void doUpdateSpecial()
        {
            // Advances the special stat's own charge by the frame time.
            stats.special.diffCharged(Time.deltaTime);
            // The button's interactable state serves as the stored ready flag.
            var isSpecialReady = specialButton.interactable;
            // Reading the gauge also advances it by one frame's deltaTime.
            var newIsSpecialReady = mathInternalSpecialCharge() >= 1f;
            if(isSpecialReady != newIsSpecialReady)
            {
                // Flips the button only when readiness changed; losing readiness also cancels a
                // waiting special.
                specialButton.interactable = !isSpecialReady;
                if (!specialButton.interactable)
                {
                    stopWillSpecialAttack();
                }
            }
        }
        /// <summary>
        /// 内部チャージゲージを充填率を返す
        /// </summary>
        /// <returns></returns>
        private float mathInternalSpecialCharge()
        {
            // The gauge can never refill faster than one attack swing time.
            var unterLimit = mathSpecialUnterLimitTime();
            var totalTime = stats.special.mathTotal();
            if (totalTime < unterLimit) totalTime = unterLimit;
            // Converts the fraction into elapsed seconds, adds this frame and converts back; with
            // a total of 3 s, a charge of 0.5 and a 0.016 s frame, it becomes 1.516 / 3 = 0.5053,
            // so a full refill takes the total time.
            var deltaTime = totalTime * internalSpecialCharge + Time.deltaTime;
            internalSpecialCharge = Mathf.Clamp01(deltaTime / totalTime);
            return internalSpecialCharge;
        }
        /// <summary>
        /// 内部チャージゲージを充填率をリセットする
        /// </summary>
        private void clearInternalSpecialCharge()
        {
            // Called by doSpecial after a special fires.
            internalSpecialCharge = 0f;
        }
        /// <summary>
        /// 強制移動先設定
        /// </summary>
        /// <param name="to"></param>
        public void forceSetMoveTo(Vector3 to)
        {
            // Only sets the destination; doMove acts on it only when a move is requested or
            // running, and an active target overrides it.
            moveTo = to;
        }
        /// <summary>
        /// タッチによるプレイヤーキャラクター操作全般
        /// </summary>
        private void doInputProc()
        {
            // プレイヤー死んでるときはインプットは行わない
            // タッチ情報設定
            if (!stats.isDead && InputController.touches != null)
            {
                // Touches are processed only while the UI state is ItemSelect or lower; otherwise
                // all touch records are dropped.
                if (UIRoot.getUIState() <= UIRoot.UIState.ItemSelect)
                {
                    for (int i = 0; i < InputController.touches.Length; i++)
                    {
                        var touch = InputController.touches[i];
                        // Touch position converted to stage coordinates, used for the destination
                        // and for overlap tests.
                        Vector3 touchPos = StageRoot.screenPointToStagePosition(touch.position);
                        if (touch.phase == TouchPhase.Began)
                        {
                            // Touches that begin outside the main window are forgotten so their
                            // later phases do nothing.
                            if (UIRoot.mainWindowContainsScreenPoint(touch.position))
                            {
                                // Clears any stale record left under this index before a new one
                                // is made.
                                removeTouchLives(i);
                                isTouching = true;
                                Collider2D[] targetsRC = touchOnCaracterDetector(touchPos);
                                // A touch on floor UI is handed to that floor and gets no record,
                                // so its later phases are ignored and the target is cleared.
                                if (!detectFloorUI(targetsRC))
                                {
                                    addTouchLives(i, targetsRC);
                                    // Beginning a touch on empty ground starts moving at once;
                                    // beginning it on a character waits for the release to decide.
                                    if (!checkTouchedLivesCharacterTouched(i))
                                    {
                                        isMoveUpdate = true;
                                        moveTo = touchPos;
                                        target = null;
                                    }
                                }
                                else
                                {
                                    target = null;
                                }
                            }
                            else
                            {
                                removeTouchLives(i);
                            }
                        }
                        else if (touch.phase == TouchPhase.Moved)
                        {
                            // Dragging updates the destination only for touches that began on
                            // empty ground.
                            if (checkTouchedLives(i) && !checkTouchedLivesCharacterTouched(i))
                            {
                                isTouching = true;
                                isMoveUpdate = true;
                                moveTo = touchPos;
                                target = null;
                            }
                        }
                        else if (touch.phase == TouchPhase.Stationary)
                        {
                            // A held finger keeps refreshing the destination, so the player keeps
                            // walking towards it.
                            if (checkTouchedLives(i) && !checkTouchedLivesCharacterTouched(i))
                            {
                                isTouching = true;
                                isMoveUpdate = true;
                                moveTo = touchPos;
                                target = null;
                            }
                        }
                        else if (touch.phase == TouchPhase.Ended)
                        {
                            if (touchLives.ContainsKey(i))
                            {
                                // A tap on a character selects it only if touchCharacterSelected
                                // finds a collider under the finger at both start and end.
                                if (checkTouchedLivesCharacterTouched(i))
                                {
                                    var characterSelected = touchCharacterSelected(i, touchPos);
                                    if (characterSelected != null && characterSelected.gameObject.activeInHierarchy && characterSelected.tag != "NoTarget")
                                    {
                                        // While a Dagger special is waiting, the release becomes
                                        // the special's target point instead of changing the
                                        // selection.
                                        if (!(playerClass == Universe.PlayerClass.Dagger && isWillSpecial))
                                        {
                                            target = characterSelected.gameObject;
                                            startAddSelector();
                                            // Selecting cancels the pending point move; doMove
                                            // then chases the target.
                                            isMoveUpdate = false;
                                        }
                                    }
                                }
                                if (isWillSpecial)
                                {
                                    // specialModeLoop picks this request up on its next fixed
                                    // step.
                                    isSpecialRangedRequest = true;
                                    specialRangedPoint = touchPos;
                                    isMoveAbort = true;
                                }
                            }
                            // Any ended touch clears isTouching, even with other fingers still
                            // down.
                            isTouching = false;
                            removeTouchLives(i);
                        }
                        else if (touch.phase == TouchPhase.Canceled)
                        {
                            isTouching = false;
                            removeTouchLives(i);
                        }
                        // Reset for every touch in the list, so any touch this frame ends the
                        // weapon swing flag.
                        isWeaponSwing = false;
                    }   //for
                }
                else
                {
                    isTouching = false;
                    removeAllTouchLives();
                }
            }
        }
        /// <summary>
        /// libery_touches_addlnstance
        /// </summary>
        /// <param name="index"></param>
        /// <param name="targetsRC"></param>
        private void addTouchLives(int index, Collider2D[] targetsRC)
        {
            // An existing record under the index is kept, not replaced.
            if (!touchLives.ContainsKey(index))
            {
                touchLives.Add(index, new TouchDataSet(targetsRC));
            }
        }
        /// <summary>
        /// libery_touches_check
        /// </summary>
        /// <param name="index"></param>
        /// <returns>is_included</returns>
        private bool checkTouchedLives(int index)
        {
            return touchLives.ContainsKey(index);
        }
        /// <summary>
        /// libery_touches_check
        /// </summary>
        /// <param name="index"></param>
        /// <returns>is_included</returns>
        private bool checkTouchedLivesCharacterTouched(int index)
        {
            bool iret = false;
            // True when the touch's record holds at least one non-null collider; false for unknown
            // indices or empty arrays.
            if (touchLives.ContainsKey(index))
            {
                if (touchLives[index].targetCharacters != null && touchLives[index].targetCharacters.Length > 0)
                {
                    for (int i = 0; i < touchLives[index].targetCharacters.Length; i++)
                    {
                        if (touchLives[index].targetCharacters[i] != null)
                        {
                            iret = true;
                            break;
                        }
                    }
                }
            }
            return iret;
        }
        /// <summary>
        /// remove_touch_instance
        /// </summary>
        /// <param name="index"></param>
        private void removeTouchLives(int index)
        {
            if (touchLives.ContainsKey(index))
            {
                touchLives.Remove(index);
            }
        }
        /// <summary>
        /// remove_all_touch_instances
        /// </summary>
        private void removeAllTouchLives()
        {
            // Empties all records, e.g. when the UI leaves the playable states or control is
            // reset.
            if(touchLives != null)
            {
                touchLives.Clear();
            }
        }
        /// <summary>
        /// リセットコントロール　リセットしたら変数をすべて安全にリセットする
        /// </summary>
        private void resetControll()
        {
            // Also aborts movement and removes the move marker, so nothing continues after control
            // returns.
            reseted = true;
            removeAllTouchLives();
            isTouching = false;
            isMoveUpdate = false;
            isMoveAbort = true;
            isAttack = false;
            isWeaponSwing = false;
            // With moveTo at zero and move flags cleared, doMove does not walk anywhere until new
            // input.
            moveTo = Vector3.zero;
            destroyMoveToMarker();
        }
        /// <summary>
        /// プレイヤーキャラクター動作に関する、各種処理
        /// </summary>
        private void doUpdatePorc()
        {
            // Movement first, so healProc sees this step's isMove and isAttack.
            if (!stats.isDead)
            {
                doMove();
                healProc();
                // The unselect guard lasts only until the end of this physics step.
                lastUnselectRequestTarget = null;
            }
        }
        /// <summary>
        /// check_floor_ui
        /// </summary>
        /// <param name="detects"></param>
        /// <returns>is_detected_floor</returns>
        private bool detectFloorUI(Collider2D[] detects)
        {
            bool isDetectFloor = false;
            // The first collider on the UI layer counts as floor; its receiver gets onTouch if
            // present, and the touch counts as floor even without one.
            foreach (Collider2D ro in detects)
            {
                if (ro.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    isDetectFloor = true;
                    FloorInteractionReceiver floor = ro.gameObject.GetComponent<FloorInteractionReceiver>();
                    if (floor != null)
                    {
                        floor.onTouch();
                    }
                    break;
                }
            }
            return isDetectFloor;
        }
        /// <summary>
        /// touch_on_chara_detector
        /// </summary>
        /// <param name="stagePos"></param>
        /// <returns>reg</returns>
        private Collider2D[] touchOnCaracterDetector(Vector2 stagePos)
        {
            // The mask joins the character, treasury box and UI layers, so one query finds targets
            // and floor UI together.
            int mask = CommonHelper.getCharacterLayerMask(0);
            mask = CommonHelper.getTreasuryBoxLayerMask(mask);
            mask = CommonHelper.getUILayerMask(mask);
            return Physics2D.OverlapCircleAll(stagePos, characterSelectFingerRadius, mask);
        }
        /// <summary>
        /// touch_chara_selected
        /// </summary>
        /// <param name="index"></param>
        /// <param name="stagePos"></param>
        /// <returns>selected_target_obj</returns>
        private Collider2D touchCharacterSelected(int index, Vector2 stagePos)
        {
            Collider2D iRC = null;
            // Keeps only colliders present both at touch start and at release; a character-layer
            // match replaces any earlier pick, so the last character-layer match in start order
            // wins, while a non-character match is kept only if nothing was picked yet.
            if (touchLives.ContainsKey(index))
            {
                var hitTargets = touchLives[index].targetCharacters;
                Collider2D[] tmpTargets = touchOnCaracterDetector(stagePos);
                for (int i = 0; i < hitTargets.Length; i++)
                {
                    if (hitTargets[i] != null)
                    {
                        for (int j = 0; j < tmpTargets.Length; j++)
                        {
                            if (hitTargets[i] == tmpTargets[j])
                            {
                                if (tmpTargets[j].gameObject.layer == CommonHelper.getCharacterLayer())
                                {
                                    iRC = tmpTargets[j];
                                    break;
                                }
                                else if(iRC == null)
                                {
                                    iRC = tmpTargets[j];
                                }
                            }
                        }
                    }
                }
            }
            // Null when the record is missing or nothing matched.
            return iRC;
        }
        /// <summary>
        /// 外部から主人公のターゲット解除する（動的に破壊するときにになる等用）
        /// </summary>
        public void unselectTarget()
        {
            // The selector goes before the target is cleared, so nothing is left on the old
            // object.
            removeSelector();
            target = null;
        }
        /// <summary>
        /// 外部から主人公のターゲット解除する（動的に破壊するときにになる等用）
        /// </summary>
        public void unselectTarget(GameObject unselectRequestTarget)
        {
            // Recorded even when it is not the current target, so OnJudgementJudgeEvent won't
            // auto-select it this step.
            lastUnselectRequestTarget = unselectRequestTarget;
            if(target == unselectRequestTarget)
            {
                unselectTarget();
            }
        }
        /// <summary>
        /// 内部処理用コルーチンハンドル管理
        /// </summary>
        private void startAddSelector()
        {
            // Any selector is removed first; if a load is already pending, no new one starts and
            // the pending one uses whatever target exists when it finishes.
            removeSelector();
            if (hAddSelector == null)
            {
                hAddSelector = StartCoroutine(addSelector());
            }
        }
        /// <summary>
        /// セレクターを追加（直接使用しない、開始にはstartAddSelectorを使用）
        /// </summary>
        /// <returns></returns>
        private IEnumerator addSelector()
        {
            // The prefab is loaded asynchronously the first time and kept only through a weak
            // reference.
            if(_selector_weak == null)
            {
                //IDが初期化されていなければ作る（リソースロードが必要）
                var hLoad = startLoadSelector();
                // Yields one frame at a time until the resource request finishes.
                while (!hLoad.isDone)
                {
                    yield return null;
                }
                _selector_weak = new System.WeakReference(hLoad.asset);
            }
            else if (_selector_weak.Target == null)
            {
                //もしWeakReferenceが開放されていたら再度ロード
                var hLoad = startLoadSelector();
                // Reload after the prefab reference was collected.
                while (!hLoad.isDone)
                {
                    yield return null;
                }
                _selector_weak.Target = hLoad.asset;
            }
            // Handle cleared before instantiating so startAddSelector can start another load
            // afterwards.
            hAddSelector = null;
            // If the target vanished during loading, no selector is made.
            if (target != null)
            {
                //ターゲットが存在する限り、セレクターを生成
                charactorSelectorInst = Instantiate(_selector_weak.Target as GameObject);
                // Parented with worldPositionStays false, so the prefab's local offsets apply
                // relative to the target.
                charactorSelectorInst.transform.SetParent(target.transform, false);
            }
        }
        /// <summary>
        /// Resourcesからロード
        /// </summary>
        /// <returns></returns>
        private ResourceRequest startLoadSelector()
        {
            // Loads the Selector prefab from Resources asynchronously.
            return Resources.LoadAsync<GameObject>("Selector");
        }
        /// <summary>
        /// セレクター削除
        /// </summary>
        private void removeSelector()
        {
            if (charactorSelectorInst != null)
            {
                Destroy(charactorSelectorInst);
            }
        }
        /// <summary>
        /// 経験値追加
        /// </summary>
        /// <param name="exp"></param>
        private void addExperience(long exp)
        {
            // Also used for experience from reflect kills.
            stats.experience.add(exp);
        }
        /// <summary>
        /// 攻撃キーフレームイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onAttackKeyFrame(object sender, System.EventArgs e)
        {
            // During a special, keyframes do not hit; the Axe special strikes through its own
            // coroutine.
            if (!isSpecialAttacking)
            {
                doAttack(false);
            }
        }
        /// <summary>
        /// attack
        /// </summary>
        private void doAttack(bool isSpecial)
        {
            // Hits only if the target is an enemy with stats.
            if (target != null && CommonHelper.checkEnemy(target))
            {
                var enemyState = CommonHelper.getCommonStats(target);
                if (enemyState != null)
                {
                    //先に武器振りの途中でターゲットがいなくなるケースを考慮すること
                    if(!isSpecial) doPlayAttackSound();
                    // When Judge returns true, the returned experience is added and the kill count
                    // goes up.
                    long exp;
                    if(Judgement.Judge(stats, enemyState, isSpecial, out exp))
                    {
                        addExperience(exp);
                        stats.kill.inc();
                    }
                }
            }
            // Once the target no longer counts as live (killed or gone), it is dropped and the
            // character returns to idle.
            if(!CommonHelper.checkTargetLive(target))
            {
                target = null;
                isAttack = false;
                updateAnimationState(CharacterAnimationController.State.Idle);
            }
        }
        private void doPlayAttackSound()
        {
            if(attackSE != null && attackSE.Length > 0)
            {
                // Integer Random.Range excludes the upper bound, so any clip in the array can be
                // picked.
                var indx = UnityEngine.Random.Range(0, attackSE.Length);
                StartCoroutine(CommonHelper.audioSEPlayOneShot(attackSE[indx], transform));
            }
        }
        private void doAreaAttack(Vector2 center, float radius, bool isSpecial)
        {
            // Each live enemy in the circle becomes the target in turn so doAttack can hit it;
            // afterwards the earlier target is restored if still live, else cleared.
            var oldTarget = target;
            var mask = CommonHelper.getCharacterLayerMask(0);
            // Only the character layer is queried; treasure boxes and UI are ignored.
            var targets = Physics2D.OverlapCircleAll(center, radius, mask);
            foreach (var target in targets)
            {
                if (CommonHelper.checkTargetLive(target.gameObject) && CommonHelper.checkEnemy(target.gameObject))
                {
                    // The loop variable hides the field, so the field is set through this.
                    this.target = target.gameObject;
                    doAttack(isSpecial);
                }
            }
            if (oldTarget != null && CommonHelper.checkTargetLive(oldTarget))
            {
                target = oldTarget;
            }
            else
            {
                target = null;
            }
        }
        /// <summary>
        /// 武器振りのアニメーションの最終キーフレームに到達した時に最初に動くメソッド
        /// 武器振りアニメーションの処理を終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onAttackLastFrame(object sender, System.EventArgs e)
        {
            // Ends the swing state; after a special it also returns the animation to idle.
            doWeaponSwingEnd();
        }
        private void doWeaponSwingEnd()
        {
            isWeaponSwing = false;
            if (isSpecialAttacking)
            {
                isSpecialAttacking = false;
                updateAnimationState(CharacterAnimationController.State.Idle);
            }
        }
        /// <summary>
        /// 対象がnullでないことを確かめる感じのメソッド
        /// </summary>
        /// <returns></returns>
        private bool checkActiveTarget()
        {
            // Unlike the helper used in Update, this checks only non-null and activeInHierarchy.
            return target != null && target.activeInHierarchy;
        }
        /// <summary>
        /// キャラクター移動
        /// </summary>
        private void doMove()
        {
            var isActiveTarget = checkActiveTarget();
            // Closes the treasure box view before moving when the selection has changed.
            checkTreasuryBoxProc();  //put_off_box_check
            // Nothing runs while idle: no move request, no current movement, no abort to apply, no
            // target and no special.
            if (isMoveUpdate || isMove || isMoveAbort || isActiveTarget || isSpecialAttacking)
            {
                Vector2 position = transform.localPosition;
                if (isActiveTarget)
                {
                    // A live target turns its position into the destination every step.
                    moveTo = target.transform.position;
                }
                Vector2 moveToVect = moveTo;
                Vector2 directVect;
                Vector2 direction = moveToVect - position;
                directVect = direction.normalized;
                // During a special the player stays put and only faces the destination.
                if (!isSpecialAttacking)
                {
                    // Step length is speed times the fixed step; speed 120 at 0.02 s moves 2.4
                    // units.
                    var goVec = position + (directVect * stats.speed.mathTotal() * Time.fixedDeltaTime);
                    // Uses isMove from the previous step, so a new move starts one step after the
                    // request that set it.
                    if (isMove && !isWeaponSwing)
                    {
                        var rb2D = GetComponent<Rigidbody2D>();
                        rb2D.MovePosition(goVec);
                    }
                    position = transform.localPosition;
                    var distance = (moveToVect - position).magnitude;
                    // Movement continues unless aborted, and a wall stops it only when no finger
                    // is down; the stop distance is moveMarkerDistLimitMin for a point, or (attack
                    // distance + 0.24) * 0.76 for a target, e.g. 0.9424 for attack distance 1.
                    isMove = (!isMoveAbort) && (isTouching || !isWallHit) 
                        && distance > (!isActiveTarget ? moveMarkerDistLimitMin : (stats.attackDistance.mathTotal() + attackBaseRange) * .76f);
                    // Once stopped beside a target inside the seek range, (attack distance + 0.24)
                    // * 0.8, e.g. 0.992, the target is attacked, talked to or opened according to
                    // its type.
                    if (!isMove && isActiveTarget && checkTargetAttackDistance(false, true))
                    {
                        //相手を取り巻いているときに、主人公が相手の攻撃圏内にはいったらそれを起こさないようにするため追加
                        if (CommonHelper.checkEnemy(target))
                        {
                            isAttack = true;
                            isWeaponSwing = true;
                            // Sets the destination to the current position so the player does not
                            // step further into the enemy.
                            moveTo = transform.position;
                        }
                        else if (CommonHelper.checkNPC(target))
                        {
                            npcProc();
                        }
                        else
                        {
                            // Neither enemy nor NPC: treated as a treasure box.
                            treasuryBoxProc();
                        }
                    }
                    else if (isMove || !isActiveTarget)
                    {
                        // Walking or having no target ends any attack.
                        isAttack = false;
                    }
                    if (isMove && !isActiveTarget)
                    {
                        // The destination marker shows only for point moves.
                        updateMoveToMarker(moveToVect);
                    }
                    else
                    {
                        destroyMoveToMarker();
                    }
                    // These one-step flags are consumed here, so input must set them again each
                    // frame.
                    isWallHit = false;
                    isMoveAbort = false;
                    isMoveUpdate = false;
                    doUpdateAnimation(isMove, isAttack, directVect);
                }
                else
                {
                    // Shows the attack pose towards the destination while the special plays.
                    doUpdateAnimation(false, true, directVect);
                }
            }
        }
        /// <summary>
        /// キャラクター移動をしないと行けないとき、特定の施設開く感じ
        /// </summary>
        private void npcProc()
        {
            // Opens the shop and the storage independently, each only if its panel is closed and
            // the target has the matching component.
            if (!UIShopPanelController.instance.isOpen)
            {
                var shopper = target.GetComponent<ShopperController>();
                if (shopper != null)
                {
                    shopper.doOpenShop();
                }
            }
            if (!UIStoragePanelController.instance.isOpen)
            {
                var storage = target.GetComponent<StorageController>();
                if (storage != null)
                {
                    storage.doOpenStorage();
                }
            }
        }
        /// <summary>
        /// キャラクター移動をしないと行けないとき、宝箱開く感じ
        /// </summary>
        private void treasuryBoxProc()
        {
            // A box opens only once per selection; checkTreasuryBoxProc clears the stored box when
            // the selection moves away.
            if (selectedTreasuryBoxCtrl == null)
            {
                selectedTreasuryBoxCtrl = target.GetComponent<TreasuryBoxController>();
                if (selectedTreasuryBoxCtrl != null)
                {
                    selectedTreasuryBoxCtrl.open();
                    UITreasuryBoxViewController.instance.open(selectedTreasuryBoxCtrl);
                }
            }
        }
        /// <summary>
        /// 宝箱の後処理、宝箱消えたか単に違うオブジェクトならリセット
        /// </summary>
        private void checkTreasuryBoxProc()
        {
            if (selectedTreasuryBoxCtrl != null)
            {
                bool isReset = false;
                // Reset when the target is gone or is a different object than the opened box.
                if (checkActiveTarget())
                {
                    if (selectedTreasuryBoxCtrl.gameObject != target)
                    {
                        isReset = true;
                    }
                }
                else
                {
                    isReset = true;
                }
                if (isReset)
                {
                    selectedTreasuryBoxCtrl = null;
                    UITreasuryBoxViewController.instance.close();
                }
            }
        }
        /// <summary>
        /// 移動マーカー処理
        /// </summary>
        /// <param name="to"></param>
        private void updateMoveToMarker(Vector2 to)
        {
            // The marker prefab is loaded and instantiated on first use under the stage's marker
            // tray and reused until destroyed.
            if(toMarker == null)
            {
                var tray = StageRoot.MarkerTray;
                var prefab = Resources.Load<GameObject>("MoveTo");
                var rinst = Instantiate(prefab);
                toMarker = rinst.transform as RectTransform;
                toMarker.SetParent(tray);
            }
            // Placed at the destination in the tray's local space.
            toMarker.localPosition = new Vector3(to.x, to.y);
        }
        /// <summary>
        /// 移動マーカーを削除
        /// </summary>
        private void destroyMoveToMarker()
        {
            if(toMarker != null)
            {
                // Also cleared so the next move creates a fresh marker.
                Destroy(toMarker.gameObject);
                toMarker = null;
            }
        }
        /// <summary>
        /// キャラクタームーブ系の処理の総合
        /// </summary>
        /// <param name="isMove"></param>
        /// <param name="isAttack"></param>
        /// <param name="moveDir"></param>
        private void doUpdateAnimation(bool isMove, bool isAttack, Vector2 moveDir)
        {
            var anim = GetComponent<CharacterAnimationController>();

            // Priority: swinging shows Idle, walking shows Walk, attacking shows Idle, and
            // anything else Blank.
            updateAnimationState(anim, isWeaponSwing ? CharacterAnimationController.State.Idle : isMove ? CharacterAnimationController.State.Walk : isAttack ? CharacterAnimationController.State.Idle : CharacterAnimationController.State.Blank);
            // Direction follows the movement vector, with the current direction passed in for the
            // helper to fall back on.
            anim.directionState = CharacterAnimationController.VectorToDirectionState(moveDir, anim.directionState);
            // Animations with two or more attack keyframes get double the swing time.
            float magVal = (anim.getAttackKeyFrameCount() < 2 ? 1f : 2f);
            anim.attackTime = mathAttackSwingTime() * magVal;
        }
        /// <summary>
        /// アニメーション　プレイヤーキャラクター用
        /// </summary>
        /// <param name="state"></param>
        private void updateAnimationState(CharacterAnimationController.State state)
        {
            var anim = GetComponent<CharacterAnimationController>();
            updateAnimationState(anim, state);
        }
        private void updateAnimationState(CharacterAnimationController anim, CharacterAnimationController.State state)
        {
            anim.state = state;
        }
        /// <summary>
        /// 計算後の攻撃動作時間を計算して返す
        /// </summary>
        /// <returns></returns>
        public float mathAttackSwingTime()
        {
            // Converts the attack time stat into seconds; a stat of 15 gives 0.5 s.
            return stats.attackTime.mathTotal() / 30f;
        }
        /// <summary>
        /// アニメーションステートをリセット
        /// </summary>
        private void resetSwingAnimation()
        {
            var anim = GetComponent<CharacterAnimationController>();
            updateAnimationState(anim, CharacterAnimationController.State.Idle);
        }
        /// <summary>
        /// special_time_calculation
        /// </summary>
        /// <param name="stats"></param>
        /// <returns>time</returns>
        public static float mathSpecialTime(CommonStats stats)
        {
            // Rounds the special stat's total to the nearest whole value.
            return Mathf.Round(stats.special.mathTotal());
        }
        /// <summary>
        /// スペシャル時間の下限を返す
        /// </summary>
        /// <returns></returns>
        public static float mathSpecialUnterLimitTime()
        {
            // Needs a live instance; the special gauge's refill time never drops below one attack
            // swing.
            return _instance.mathAttackSwingTime();
        }
        /// <summary>
        /// 特技発動
        /// </summary>
        private void doSpecial()
        {
            // Fires only with a prefab set and a full gauge; the check also adds one more frame of
            // charge.
            if (specialEffectPrefab != null && mathInternalSpecialCharge() >= 1f)
            {
                isSpecialAttacking = true;
                // Clears the swing animation state before the special's own animation.
                resetSwingAnimation();
                var effectInst = Instantiate(specialEffectPrefab);
                effectInst.name = "~SpecialEfect";
                float specialAtkDist;
                float amp;
                switch (playerClass)
                {
                    // Sword: the effect follows the player and every live enemy within attack
                    // distance times the amplifier around the player is hit.
                    case Universe.PlayerClass.Sword:
                        effectInst.transform.SetParent(transform);
                        effectInst.transform.localPosition = new Vector3(0f, 0f, .01f);
                        specialAtkDist = stats.attackDistance.mathTotal();
                        amp = stats.specialAtkDistAmp.mathTotal();
                        specialEffectScaling(effectInst, specialAtkDist, amp);
                        doAreaAttack(transform.position, specialAtkDist * amp, true);
                        break;
                    // Axe: the single-target hit is delayed to the attack keyframe by
                    // axeMasterSpecialAttackProc.
                    case Universe.PlayerClass.Axe:
                        effectInst.transform.SetParent(transform);
                        effectInst.transform.localPosition = new Vector3(0f, 0f, .01f);
                        StartCoroutine(axeMasterSpecialAttackProc());
                        break;
                    // Dagger: the area centres on the target if one exists, else on the point from
                    // the touch release, and the effect is placed in the parent's space there.
                    case Universe.PlayerClass.Dagger:
                        if(target != null)
                        {
                            specialRangedPoint = target.transform.position;
                        }
                        effectInst.transform.SetParent(transform.parent);
                        effectInst.transform.localPosition = specialRangedPoint;
                        specialAtkDist = stats.attackDistance.mathTotal();
                        amp = stats.specialAtkDistAmp.mathTotal();
                        doAreaAttack(specialRangedPoint, specialAtkDist * amp, true);
                        specialEffectScaling(effectInst, specialAtkDist, amp);
                        break;
                }
                // Counted for records and the gauge emptied only when the special actually fired.
                records.specialAttacks++;
                clearInternalSpecialCharge();
            }
        }
        /// <summary>
        /// スペシャルによるエフェクト
        /// </summary>
        /// <param name="effectInst"></param>
        /// <param name="dist"></param>
        /// <param name="amp"></param>
        private void specialEffectScaling(GameObject effectInst, float dist, float amp)
        {
            // The amplifier cancels out, so the effect scales by current attack distance over the
            // initial one; 1.5 against 1 enlarges it 1.5 times. The Vector2 cast keeps only x and
            // y, and converting back sets z to 0.
            var origScale = stats.attackDistance_init * amp;
            var scale = dist * amp;
            effectInst.transform.localScale = (Vector2)(effectInst.transform.localScale * (scale / origScale));
        }
        /// <summary>
        /// アクスマスター特技用 前処理をしてから再描画後にキープレートをきめてGetComponent
        /// </summary>
        /// <returns></returns>
        private IEnumerator axeMasterSpecialAttackProc()
        {
            //1呼吸
            yield return new WaitForFixedUpdate();
            // Waits one fixed step so the animation holds the new attack timing, then waits until
            // one fixed step before the attack keyframe.
            var anim = GetComponent<CharacterAnimationController>();
            //最後キープレートの直前で武器振り判定
            var delay = anim.getAttackKeyFrameTime() - Time.fixedDeltaTime;
            yield return new WaitForSeconds(delay);
            // Hits only if the player is alive and the target is still within special range at
            // that moment.
            if(!stats.isDead && target != null && checkTargetAttackDistance(true, false)){//これがないと、武器振り攻撃範囲中にターゲットが移動した場合に攻撃判定が起こる
                doAttack(true);
            }
        }
        /// <summary>
        /// 特技モードループ
        /// </summary>
        /// <returns></returns>
        private IEnumerator specialModeLoop()
        {
            // A second call while one loop is waiting exits at once.
            if(isWillSpecial)
            {
                yield break;
            }
            isWillSpecial = true;
            // Checked each fixed step until it fires or isWillSpecial is cleared by the toggle, a
            // lost charge or OnDisable; the Sword class never starts it.
            while (isWillSpecial)
            {
                switch (playerClass)
                {
                    case Universe.PlayerClass.Axe:
                        // Axe waits until an enemy target is in special range, then fires and
                        // aborts movement.
                        if (target != null && CommonHelper.checkEnemy(target) && checkTargetAttackDistance(true, false))
                        {
                            doSpecial();
                            isMoveAbort = true;
                            isWillSpecial = false;
                        }
                        break;
                    case Universe.PlayerClass.Dagger:
                        // Dagger fires at an enemy target as soon as one is selected, or at the
                        // point from a touch release.
                        if(target != null && CommonHelper.checkEnemy(target))
                        {
                            specialRangedPoint = target.transform.position;
                            isSpecialRangedRequest = true;
                            isMoveAbort = true;
                        }
                        if (isSpecialRangedRequest)
                        {
                            isSpecialRangedRequest = false;
                            doSpecial();
                            isWillSpecial = false;
                        }
                        break;
                }
                yield return new WaitForFixedUpdate();
            }
        }
        /// <summary>
        /// パペットモードエフェクトをリクエスト
        /// </summary>
        /// <param name="itemCtrl"></param>
        public void puppetEffectRequest(ItemController itemCtrl)
        {
            // Each request is listed; a second loop exits at once if one is running, and the
            // running loop sees the new entry.
            usedPuppets.Add(itemCtrl);
            StartCoroutine(puppetEffectLoop());
        }
        /// <summary>
        /// パペットモードエフェクトの起動判定と開始
        /// </summary>
        /// <returns></returns>
        private IEnumerator puppetEffectLoop()
        {
            if(isPuppetEffecting)
            {
                yield break;
            }
            // The effect lasts as long as any listed puppet is still in use.
            isPuppetEffecting = true;
            createPuppetEffect();
            while(isUsingPuppet())
            {
                yield return new WaitForFixedUpdate();
            }
            removePuppetEffect();
            isPuppetEffecting = false;
        }
        /// <summary>
        /// エフェクト生成
        /// </summary>
        private void createPuppetEffect()
        {
            // Parented to the player at its local origin so it follows movement.
            puppetEffectInst = Instantiate(puppetEffectPrefab, transform);
            puppetEffectInst.transform.localPosition = Vector3.zero;
            puppetEffectInst.name = "~PuppetEffect";
        }
        /// <summary>
        /// エフェクト削除
        /// </summary>
        private void removePuppetEffect()
        {
            // Called when the loop ends or at death.
            if (puppetEffectInst != null)
            {
                Destroy(puppetEffectInst);
            }
        }
        /// <summary>
        /// uiLockされている装備無いのパペと判定を終えているパペの検査とリストの除外
        /// </summary>
        /// <returns></returns>
        private bool isUsingPuppet()
        {
            bool iRC = false;
            // Runs backwards so RemoveAt doesn't skip the next entry; keeps equipped puppets that
            // still have an item id.
            for(int i = usedPuppets.Count - 1; i >= 0; i--)
            {
                if(usedPuppets[i].isEquip && !string.IsNullOrEmpty(usedPuppets[i].itemID))
                {
                    iRC = true;
                }
                else
                {
                    usedPuppets.RemoveAt(i);
                }
            }
            return iRC;
        }
        #endregion

        #region event_dispatchers
        /// <summary>
        /// リフレクティングで倒したときのイベント
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="defander"></param>
        private void OnReflectKillingEvent(CommonStats attacker, CommonStats defander)
        {
            // When the player is the defender and the attacker died from reflection, the player
            // receives the attacker's experience value.
            if (defander == stats && attacker != null)
            {
                addExperience(attacker.experience.read());
            }
        }
        /// <summary>
        /// ジャッジ完了後のイベント
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="defander"></param>
        private void OnJudgementJudgeEvent(CommonStats attacker, CommonStats defander)
        {
            // Any judgement involving the player, as attacker or defender, stops healing.
            if (isHealing)
            {
                if(attacker == stats || defander == stats)
                {
                    stopHealing();
                }
            }
            // With auto targeting on and no target, an enemy that damages the player becomes the
            // target, unless it was just unselected this step.
            if (isAutoTarget && target == null && defander == stats && attacker != null && attacker.owner != null && attacker.owner.GetComponent<EnemyController>() != null 
                && attacker.owner != lastUnselectRequestTarget)//ターゲット解除要求直後の対象は攻撃対象に指定しない
            {
                target = attacker.owner;//リフレクティングとか視界外攻撃された時用に自動ターゲッティング
                // Clears attack and swing so doMove starts the approach fresh.
                isAttack = false;
                isWeaponSwing = false;
                startAddSelector();
            }
        }
        #endregion

        #region healing
        /// <summary>
        /// タップによる回復開始
        /// </summary>
        /// <param name="toggle"></param>
        /// <param name="eventData"></param>
        private void onHealToggleDownEvent(Toggle toggle, PointerEventData eventData)
        {

        }
        /// <summary>
        /// トグルによる回復の制御
        /// </summary>
        /// <param name="toggle"></param>
        /// <param name="isOn"></param>
        private void onHealToggleChangeEvent(Toggle toggle, bool isOn)
        {
            // Turning the toggle on starts healing only while standing idle and below full
            // vitality, with the start delayed by the tap delay.
            if (isOn)
            {
                if (!isMove && !isAttack && stats.vitality.getCharge() < 1f)
                {
                    isHealing = true;
                    startHealingTime = Time.time + tapHealStartDelayTime;
                }
            }
            else
            {
                // Turning it off, by the player or by code, ends healing and its effect.
                stopHealing();
            }
        }
        /// <summary>
        /// purlはタップヒール専用
        /// </summary>
        private void createHealEffect()
        {
            // Parented to the player at its origin; healProc makes it once per healing stretch.
            healEffectInst = Instantiate(healEffectPrefab, transform);
            healEffectInst.transform.localPosition = Vector3.zero;
            healEffectInst.name = "~HealEffect";
        }
        /// <summary>
        /// エフェクト削除
        /// </summary>
        private void removeHealEffect()
        {
            Destroy(healEffectInst);
        }
        /// <summary>
        /// 回復停止をよぶ
        /// </summary>
        private void stopHealing()
        {
            // Also turns the button off, so UI and state agree whichever side stopped healing.
            healButton.isOn = false;
            removeHealEffect();
            isHealing = false;
        }
        /// <summary>
        /// 回復プロセス
        /// </summary>
        private void healProc()
        {
            if (isHealing)
            {
                // Healing stops on movement, attack, death or full vitality; otherwise its effect
                // is created once.
                if (isMove || isAttack || stats.isDead || stats.vitality.getCharge() >= 1f)
                {
                    stopHealing();
                }
                else if (healEffectInst == null)
                {
                    createHealEffect();
                }
                if (isHealing)
                {
                    doHeal(stats);
                }
                // Active healing cancels any pending automatic start.
                willAutoHealing = false;
            }
            else if (willAutoHealing)
            {
                //待ち状態
                if (Time.time > willAutoHealingStartTime)
                {
                    //回復開始をトグルへリクエスト
                    willAutoHealing = false;
                    willAutoHealingStartTime = Mathf.Infinity;
                    healButton.isOn = true;
                }
                else if (beDetected || isMove || isAttack)
                {
                    // Activity during the wait restarts the full one-second delay.
                    willAutoHealingStartTime = Time.time + autoHealStartDelayTime;
                }
                else if(stats.vitality.getCharge() >= 1f)
                {
                    willAutoHealing = false;
                }
            }
            else if (isAutoHeal && !beDetected && !isMove && !isAttack && !stats.isDead && stats.vitality.getCharge() < 1f)
            {
                willAutoHealing = true;
                willAutoHealingStartTime = Time.time + autoHealStartDelayTime;
            }
            // A toggle left on without active healing, e.g. because the idle check refused, is
            // switched back off.
            if(!isHealing && healButton != null && healButton.isOn)
            {
                stopHealing();
            }
        }
        /// <summary>
        /// 回復動作
        /// </summary>
        /// <param name="stats"></param>
        private void doHeal(CommonStats stats)
        {
            // Waits out the start delay set when the toggle turned on.
            if (Time.time < startHealingTime)
            {
                return;
            }
            var healSpeed = stats.healSpeed.mathTotal();
            // Adds fixedDeltaTime / healSpeed per step; heal speed 10 at 0.02 s adds 0.002, a full
            // refill in 10 s.
            var changeamp = (1f / healSpeed) * Time.fixedDeltaTime;
            stats.vitality.diffCharge(changeamp);
        }
        #endregion

        #region special
        /// <summary>
        /// 特技、コマンドはここから呼び出す
        /// </summary>
        /// <param name="toggle"></param>
        /// <param name="eventData"></param>
        private void onSpecialToggleDownEvent(Toggle toggle, PointerEventData eventData)
        {
            // Acts only on the press of an enabled, unchecked button: Sword fires at once, Axe
            // fires at once if an enemy is in range and waits otherwise, Dagger always waits for a
            // target or a tap.
            if (toggle.interactable && !toggle.isOn)
            {
                switch (playerClass)
                {
                    case Universe.PlayerClass.Sword:
                        doSpecial();
                        break;
                    case Universe.PlayerClass.Axe:
                        if (target != null && CommonHelper.checkEnemy(target) && checkTargetAttackDistance(true, false))
                        {
                            doSpecial();
                        }
                        else
                        {
                            StartCoroutine(specialModeLoop());
                        }
                        break;
                    case Universe.PlayerClass.Dagger:
                        StartCoroutine(specialModeLoop());
                        break;
                }
            }
        }
        private void onSpecialToggleChangeEvent(Toggle toggle, bool isOn)
        {
            // Unchecking the button ends any waiting special.
            if(!isOn)
            {
                isWillSpecial = false;
            }
        }
        /// <summary>
        /// ターゲットなしで近距離攻撃のスペシャルを使用した時にスペシャルを起動待ち受け状態になる時に、解除する処理
        /// </summary>
        private void stopWillSpecialAttack()
        {
            // Clears the button, which in turn clears the waiting flag through
            // onSpecialToggleChangeEvent; the flag is also cleared directly.
            if (specialButton != null)
            {
                specialButton.isOn = false;
            }
            isWillSpecial = false;
        }
        /// <summary>
        /// ターゲットとの距離が攻撃距離内にあるかをチェック
        /// </summary>
        /// <param name="isSpecialAmp"></param>
        /// <returns></returns>
        private bool checkTargetAttackDistance(bool isSpecialAmp, bool isSeek)
        {
            // Needs a non-null target.
            return checkTargetAttackDistance(target.transform.position, isSpecialAmp, isSeek);
        }
        /// <summary>
        /// 任意座標との距離
        /// </summary>
        /// <param name="targetPos"></param>
        /// <param name="isSpecialAmp"></param>
        /// <param name="isSeek"></param>
        /// <returns></returns>
        private bool checkTargetAttackDistance(Vector2 targetPos, bool isSpecialAmp, bool isSeek)
        {
            var dist = Vector2.Distance(transform.position, targetPos);
            // Normal range is attack distance + 0.24; special range is attack distance times the
            // amplifier with no base; seek multiplies either by 0.8. For distance 1 and amplifier
            // 2, normal is 1.24 and special seek is 1.6.
            return dist < (stats.attackDistance.mathTotal() + (isSpecialAmp ? 0 : attackBaseRange)) * (!isSpecialAmp ? 1f : stats.specialAtkDistAmp.mathTotal()) * (!isSeek ? 1f : seekDistAmp);
        }
        #endregion
    }   //SyvoNo.Triglav.PlayerController
}   //SyvoNo.Triglav
