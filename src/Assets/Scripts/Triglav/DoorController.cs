using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;

using SyvoNo;

namespace SyvoNo.Triglav {
	//--------------------------------
	// 扉
	//----------
	public class DoorController : FlagChecker {
		public GameObject		door;
		public string[]			targetTags;
		/// <summary>
		/// Written into FlagController.flags by doOpenDoor, so they are set on both ways of
		/// opening: the trigger path and a flag match.
		/// </summary>
		public FlagController_FlagDataSet[] setFlags;				// true時に発動
		/// <summary>
		/// Written into FlagController.flags_work right after setFlags, in the same doOpenDoor
		/// call.
		/// </summary>
		public FlagController_FlagDataSet[] setWorkFlags;			// true時に発動
		/// <summary>
		/// Played only on the trigger path, before the key is consumed; a door opened by a flag
		/// match is silent.
		/// </summary>
		public AudioClip		clip;
		//
		public string			itemName = string.Empty;
		/// <summary>
		/// Passed unchanged as the second argument to UIInventoryController.removeItem together
		/// with itemName.
		/// </summary>
		public bool				isMultiple = true;					// false時単品消し
		[SerializeField]
		private FlagActionEvent	m_openActions = new FlagActionEvent();
		//
		protected void Start() {
			// Both flag overrides call Start when initialized is still false, so this guard keeps
			// the base setup from running a second time when Unity later calls Start itself.
			if (initialized) return;
			base.Start();
		}

		/// <summary>
		/// Initialization is forced first so doOpenDoor never runs against an uninitialized
		/// FlagChecker.
		/// </summary>
		protected override void sendFlagMatchingMessage() {
			if (!initialized) Start();
			doOpenDoor();
		}
		/// <summary>
		/// Only this flag path closes the door again; the trigger path never does.
		/// </summary>
		protected override void sendFlagUnmatchingMessage() {
			if (!initialized) Start();
			doCloseDoor();
		}
		
		// トリガー
		private void OnTriggerEnter2D(Collider2D col) {
			// The order is a tag match, then the key check, then the sound, then item consumption
			// and last the opening. Without a matching item, nothing happens.
			if (FlagController.CompareTags(col, targetTags)) {
				if (checkKey()) {
					doPlayOpenSE();
					useKey();			// アイテム消費
					doOpenDoor();
				}
			}
		}
		//
		private bool checkKey() {
			// An empty or null itemName means no key is required, so any tagged collider opens the
			// door; otherwise the item must be in the inventory.
			bool isHit = false;
			if (!string.IsNullOrEmpty(itemName)) {
				if (UIInventoryController.checkItem(itemName)) {
					isHit = true;
				}
			} else {
				isHit = true;
			}
			return isHit;
		}
		private void useKey() {
			UIInventoryController.removeItem(itemName, isMultiple);
		}
		private void doPlayOpenSE() {
			// The coroutine is started through Universe rather than on this component.
			Universe.GlobalStartCoroutine(CommonHelper.audioSEPlayOneShot(clip, transform));
		}
		//
		public void doOpenDoor() {
			// フラグコントロール
			FlagController.SetFlags(FlagController.flags, setFlags);
			// The flags are written before the door is hidden and before the enter actions run, so
			// listeners already see the new flag state.
			FlagController.SetFlags(FlagController.flags_work, setWorkFlags);
			// ドアを開く
			door.SetActive(false);
			// アクション実行
			m_openActions.Invoke(FlagControllerActionType.enter);
		}
		/// <summary>
		/// Only the door object is shown again; the flags that doOpenDoor set are left as they are.
		/// </summary>
		public void doCloseDoor() {
			// ドアを閉じる
			door.SetActive(true);
		}
	}
	//--------------------------------
	// 範囲固定オブジェクト
	//----------
	public class FixedObject : MonoBehaviour {
		public float initZ;
		// Use this for initialization
		private void Awake() {
			if (initZ == 0f) {
				initZ = 0f;
			}
		}
		private void OnEnable() {
			// Runs on each enable, not every frame. Local Z becomes initZ plus the world Y divided
			// by the stage height; for example, Y 540 on a stage 1080 high gives initZ + 0.5.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, initZ + (transform.position.y / Universe.instance.stageSize.y));
		}
	}
	//--------------------------------
	// トラップ共通処理
	//----------
	public class TrapBase : MonoBehaviour {
		/// <summary>
		/// When on, doUpdate rewrites Z from the world Y on every physics step.
		/// </summary>
		public bool			is25D = true;								// 自動2.5D Z座標
		/// <summary>
		/// Seconds between damage ticks; 0 or less falls back to CommonStats.triglavFixedTime.
		/// </summary>
		public float		tickTime;
		public float		tickDamage = 12.0f;
		[SerializeField]
		private bool		_isPause;
		/// <summary>
		/// doEnd does nothing unless this is set.
		/// </summary>
		public bool			isSelfDeactive;								// 消滅モード
		public bool			isRewindOnHit;							// プレイヤーヒットでパスコントローラーを巻き戻すモード
		/// <summary>
		/// Passed as the includeDelay argument of DORewind.
		/// </summary>
		public bool			isIncludeDelayOnRewind;					// DOTween/Rewind/URL/includeDelay
		//
		private DOTweenPath	pathCtrl;
		/// <summary>
		/// Optional; when present, updateSprite turns movement into its facing direction.
		/// </summary>
		private CharacterAnimationController cac;
		/// <summary>
		/// The first SpriteAnimation in this object or its children; its pause state mirrors
		/// _isPause.
		/// </summary>
		private SpriteAnimation	anim;
		//
		private float		nextAttackTime;
		private Vector3		oldPosition = Vector3.zero;
		//
		private List<GameObject>	collisions = new List<GameObject>();
		//--------------------
		public bool isPause {
			get { return _isPause;}
			// The setter never writes _isPause directly: doPause and doStart set it and also push
			// the state to the path tween and the animation.
			set {
				if (value) {
					doPause();
				} else {
					doStart();
				}
			}
		}
		//--------------------
		private void Awake() {
			init();
		}
		private void FixedUpdate() {
			doUpdate();
		}
		// HIT
		private void OnTriggerEnter2D(Collider2D col) {
			// Tracks the objects currently overlapping, without duplicates; OnTriggerExit2D takes
			// them out again.
			if (!collisions.Contains(col.gameObject)) {
				collisions.Add(col.gameObject);
			}
		}
		private void OnTriggerStay2D(Collider2D col) {
		}
		private void OnTriggerExit2D(Collider2D col) {
			if (collisions.Contains(col.gameObject)) {
				collisions.Remove(col.gameObject);
			}
		}
		//
		private void doStart() {
			_isPause = false;
			if (pathCtrl != null) pathCtrl.DOPlay();
			if (anim != null) {
				anim.isPause = _isPause;
			}
		}
		private void doPause() {
			_isPause = true;
			if (pathCtrl != null) pathCtrl.DOPause();
			if (anim != null) {
				anim.isPause = _isPause;
			}
		}
		public void doEnd() {
			if (isSelfDeactive) {
				doPause();
				gameObject.SetActive(false);
			}
		}
		//
		private void init() {
			// パスコントローラー取得
			pathCtrl = GetComponent<DOTweenPath>();
			// Brings the inspector pause flag and the DOTweenPath autoPlay setting into agreement
			// at startup.
			if (pathCtrl != null) {
				// 開始設定
				if (!_isPause) {
					// 停止中かつAutoPlayがOFFなら一発再生
					if (!pathCtrl.autoPlay) {
						// _isPause is false here, so autoPlay becomes true and the path starts
						// once at once.
						pathCtrl.autoPlay = !_isPause;
						pathCtrl.DOPlay();
					}
				} else {
					// 開始状態でAutoPlayが設定されていたらポーズ
					if (pathCtrl.autoPlay) {
						// A path set to autoplay is stopped, and autoPlay is turned off to match
						// the paused start.
						pathCtrl.DOPause();
						pathCtrl.autoPlay = !_isPause;
					}
				}
			}
			// アニメコントローラー取得
			anim = GetComponentInChildren<SpriteAnimation>();
			if (anim != null) {
				anim.isPause = _isPause;
			}
			cac = GetComponent<CharacterAnimationController>();

			// Seeded so the first updateSprite compares against the real start position and not
			// the origin.
			oldPosition = transform.position;
		}
		//
		private void doUpdate() {
			// Z is put on the first SpriteRenderer found, which may be this object itself, or on
			// this transform when there is none. For example, Y 270 with a stage height of 1080
			// gives Z 0.25; unlike FixedObject, no base offset is added.
			if (is25D) {
				SpriteRenderer spriteRend = GetComponentInChildren<SpriteRenderer>();
				if (spriteRend != null) {
					spriteRend.transform.localPosition = new Vector3(
						spriteRend.transform.localPosition.x, spriteRend.transform.localPosition.y
						, transform.position.y / Universe.instance.stageSize.y
					);
				} else {
					transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y
						, transform.position.y / Universe.instance.stageSize.y);
				}
			}
			//
			if (collisions.Count > 0) {
				doAttacks(collisions);
			}
			updateSprite();
		}
		//
		private void doAttacks(List<GameObject> cols) {
			// Entries that have become null are dropped before the loop, so doAttack never
			// receives a missing object.
			if (_isPause) return;
			// ラムダ式でのnull点検はバグるっぽいので二度手間だけど妥協
			cols.RemoveAll(item => item == null);

			if (cols.Count > 0) {
				for (int i = 0; i < cols.Count; i++) {
					doAttack(cols[i]);
				}
			}
		}
		private void doAttack(GameObject target) {
			if (_isPause) return;
			// Only objects tagged Player are damaged. With tickTime 0.5 and a hit at time 10, the
			// next damage can happen at 10.5 or later.
			if (FlagController.CompareTags(target, "Player")) {
				if (Time.time >= nextAttackTime) {
					PlayerController param = target.GetComponent<PlayerController>();
					// The target is assumed to carry a PlayerController.
					Judgement.Judge(param.stats, tickDamage);
					nextAttackTime = Time.time + (tickTime <= 0 ? CommonStats.triglavFixedTime : tickTime);
				}
				// The rewind is outside the cooldown check, so the path is rewound on every
				// physics step of contact, not just when damage is dealt.
				if (isRewindOnHit && pathCtrl != null) {
					pathCtrl.DORewind(isIncludeDelayOnRewind);
				}
			}
		}
		//
		private void updateSprite() {
			// The facing changes only when the object has moved, so a trap that stands still keeps
			// its last direction.
			if (cac != null) {
				if (transform.position != oldPosition) {
					cac.directionState = CharacterAnimationController.VectorToDirectionState((transform.position - oldPosition).normalized);
					oldPosition = transform.position;
				}
			}
		}
	}
	//--------------------------------
	// 地雷コントローラ
	// コライダーを検知トリガーにする
	//------
	//----------
	public class MineController : MonoBehaviour {
		/// <summary>
		/// Spawned under this mine's parent, at the mine's local position.
		/// </summary>
		[PropertyTooltip("ヒット発動時エフェクトPrefab")]
		public GameObject				hitEffect;
		[PropertyTooltip("自動2.5D Z座標")]
		public bool						is25D;
		/// <summary>
		/// Colliders stay disabled for this many seconds, and the lifetime countdown starts only
		/// after that.
		/// </summary>
		[PropertyTooltip("スタート時コライダーoff時間")]
		public float					startDelay;
		/// <summary>
		/// With 0 or less, the mine lasts two physics steps, for example 0.04 s at a fixed step of
		/// 0.02.
		/// </summary>
		[PropertyTooltip("接触待ち状態での待機時間")]
		public float					mineTime = 0.0f;
		[PropertyTooltip("ダメージ値")]
		[FormerlySerializedAs("damegeSet")]
		public DamageBase				damageSet = new DamageBase();
		[PropertyTooltip("ダメージ計算にスタッツを使用する")]
		public bool						isUseOwnerStats;
		[PropertyTooltip("チックダメージ値、0以下の時は単発ダメージモード")]
		public float					damageTickTime;							// 0以下で単発ダメージモード
		[HideInInspector]
		public CommonStats				ownerStats;
		/// <summary>
		/// Copied from SpriteAnimation.isSelfDestroy. When true, doDestroy only disables the
		/// colliders and leaves the GameObject in place.
		/// </summary>
		private bool					isDisableDestroy;
		/// <summary>
		/// Starts at 0, so the first contact always passes the time check.
		/// </summary>
		private float					nextHitTime;
		// Use this for initialization
		private void Awake () {
			init ();
		}
		// 初期化
		private void init () {
			SpriteAnimation anim = GetComponent<SpriteAnimation>();
			if (anim != null) {
				isDisableDestroy = anim.isSelfDestroy;	
			}
			if (is25D) {
				CommonHelper.set25D (transform);
			}
			// With a delay, the total life is startDelay plus the wait in suicideWaitProc.
			if (startDelay > 0) {
				setEnableAllCollider2D (false);
				StartCoroutine (startDelayProc ());
			} else {
				StartCoroutine (suicideWaitProc ());
			}
		}
		private IEnumerator startDelayProc () {
			yield return new WaitForSeconds (startDelay);
			setEnableAllCollider2D (true);
			StartCoroutine (suicideWaitProc ());
		}
		private IEnumerator suicideWaitProc () {
			float wait = (mineTime > 0) ? mineTime : Time.fixedDeltaTime * 2;
			yield return new WaitForSeconds (wait);
			// 追加、接触待機中のインパクト
			if (damageTickTime <= 0) doHitEffect ();  
			doDestroy ();
		}
		// すべてのトリガーON/OFF
		private void setEnableAllCollider2D (bool isEnable) {
			// Only colliders on this GameObject are toggled, not those on its children.
			Collider2D[] colliders = GetComponents<Collider2D> ();
			foreach (Collider2D col in colliders) col.enabled = isEnable;
		}
		// ヒットチェック
		private void OnTriggerEnter2D (Collider2D other) {
			// On entering, a single-shot mine hits once and ends at once; a tick mine keeps
			// dealing damage through OnTriggerStay2D.
			if (other.gameObject.layer == LayerMask.NameToLayer ("Player")) {
				doHit (other.gameObject);
				if (damageTickTime <= 0) doDestroy ();
			}
		}
		private void OnTriggerStay2D (Collider2D other) {
			if (other.gameObject.layer == LayerMask.NameToLayer ("Player")) {
				doHit (other.gameObject);
			}
		}
		//
		private void doHit (GameObject target) {
			// Strict comparison. With damageTickTime 0.5 and a hit at 3.0, the next hit needs a
			// time above 3.5; in single-shot mode nextHitTime never advances.
			if (Time.time > nextHitTime) {
				doHitEffect ();
				PlayerController param = target.GetComponent<PlayerController> ();
				if (isUseOwnerStats && ownerStats != null) {
					// The experience output is not used.
					long exp;
					Judgement.Judge (ownerStats, param.stats, false, false, out exp);
				} else {
					Judgement.Judge (param.stats, damageSet);
				}
				if (damageTickTime > 0) {
					nextHitTime = Time.time + damageTickTime;
				}
			}
		}
		//
		private void doHitEffect () {
			if (hitEffect != null) {
				// Instantiated without keeping world position, then given this mine's local
				// position, so it appears at the mine within the same parent.
				GameObject effect = Instantiate (hitEffect, transform.parent, false);
				effect.transform.localPosition = transform.localPosition;
			}
		}
		// コライダ最終が消滅
		private void doDestroy () {
			// Stops the pending delay and lifetime coroutines, so they cannot turn the colliders
			// back on or end the mine a second time.
			StopAllCoroutines ();
			if (!isDisableDestroy) {
				Destroy (gameObject);
			} else {
				setEnableAllCollider2D (false);
			}
		}
	}
	//--------------------------------
	// ミサイルオブジェクト
	// オブジェクトプーラー専用
	//----------
	public class MissileController : DirectionPrefabBase {
		[PropertyTooltip("ダメージ値")]
		[FormerlySerializedAs("damegeSet")]
		public DamageBase			damageSet = new DamageBase();
		/// <summary>
		/// When null and direction is zero, shoot aims at the player instead.
		/// </summary>
		[PropertyTooltip("ターゲット、省略時はプレーヤー")]
		public Transform 			target;
		[PropertyTooltip("速度、定速移動モード用")]
		public float				speed = 8.0f;
		[HideInInspector]
		[PropertyTooltip("移動方向")]
		public Vector2				direction;
		[PropertyTooltip("最大移動距離、この距離を超えると自動消滅")]
		[MinValue (0)]
		public float				distanceMax = 2896;		// HD * 4
		[PropertyTooltip("貫通モード")]
		public bool					isPenetrate;
		[PropertyTooltip("壁ヒットで消滅モード")]
		public bool					isBreakByWall = true;
		[PropertyTooltip("ダメージ計算にスタッツを使用する")]
		public bool					isUseOwnerStats;
		[PropertyTooltip("加速モード/定速モード切り替え")]
		public bool					isAccelerateMode;
		[PropertyTooltip("追尾時間、0だと直進モード、この時間内のみホーミングモード")]
		[MinValue (0)]
		public float				homingLimitTime;
		[PropertyTooltip("追尾モードでの方向転換時間、0で即回頭")]
		[MinValue (0)]
		public float				rotationSmooth;
		[PropertyTooltip("移動中ヒット無し")]
		public bool					isBom;
		//
		// 弓なり計算データ
		//
		private Vector2				bomStartPosition;
		private Vector2				bomImpactPosition;
		private float				bomDistance;
		private bool				isBomImpact;
		[PropertyTooltip("弓なり最大高度")]
		[MinValue (0)]
		public int					bomHighMax;
		private float				bomHigh;
		//
		[PropertyOrder (10)]
		public GameObject			hitEffect;
		//
		[HideInInspector]
		public CommonStats			ownerStats;
		/// <summary>
		/// Set in shoot and never cleared; FixedUpdate does nothing before the first shot.
		/// </summary>
		private bool				isShooted;
		/// <summary>
		/// Reset in each shoot, so a penetrating missile damages once per activation.
		/// </summary>
		private bool				isHited;
		private Vector2				oldPosition;
		/// <summary>
		/// In constant and arc modes this is nominal distance per step; in accelerate mode it is
		/// the real displacement.
		/// </summary>
		private float				moveDistance;
		private float				startTime;
		/// <summary>
		/// Smoothing velocity that SmoothRotateTo updates by reference, carried from step to step.
		/// </summary>
		private float				rotVelocity;
		//--------------------
		private void OnEnable () {
			// Each activation fires again, so a reused object gets fresh state and a new aim.
			base.OnEnable();
			shoot ();
		}
		private void OnDisable () {
			target = null;
			direction = Vector2.zero;
		}
		//
		private void FixedUpdate () {
			if (!isShooted) return;
			move ();
		}
		// 射出処理
		private void shoot () {
			isShooted = true;
			isHited = false;
			oldPosition = transform.position;
			moveDistance = 0f;
			startTime = Time.time;
			//
			if (target == null && direction.sqrMagnitude <= 0) {
				if (PlayerController.instance != null) {
					if (homingLimitTime > 0) {
						target = PlayerController.instance.transform;
						if (direction.sqrMagnitude <= 0) {
							direction = targetDir ();
						}
					} else {
						direction = (PlayerController.instance.transform.position - transform.position).normalized;
						setDirectionMove (direction, speed * CommonStats.dTriglavSpeed);
					}
					// 弓なり計算
					initBom (PlayerController.instance.transform.position);
				}
			} else {
				// target must be non-null whenever direction is zero here, which targetDir relies
				// on; only non-homing shots set a velocity now.
				if (direction.sqrMagnitude <= 0) {
					direction = targetDir ();
				}
				if (homingLimitTime <= 0) {
					setDirectionMove (direction, speed * CommonStats.dTriglavSpeed);
				}
				// 弓なり計算
				initBom (target != null ? (Vector2)target.position : (Vector2)transform.position + direction.normalized * distanceMax);
			}
		}
		// 弓なり初期化
		private void initBom (Vector2 targetPos) {
			// The impact point is the target position, or distanceMax along the direction when
			// there is no target.
			isBomImpact = false;
			bomStartPosition = transform.position;
			bomImpactPosition = targetPos;
			bomDistance = (bomImpactPosition - bomStartPosition).magnitude;
			bomHigh = bomHighMax * bomDistance / distanceMax;
		}
		// 更新
		private void move () {
			// Impact was flagged on the previous step. Waiting one step lets the re-enabled
			// colliders report contact while isBomImpact is already true, before the effect spawns
			// and the missile ends.
			if (isBomImpact) {
				doHitEffect ();
				doDestroy ();
				return;
			} else if (target == null && direction.sqrMagnitude <= 0 || (distanceMax > 0 && moveDistance >= distanceMax)) {
				doDestroy ();
				return;
			}
			// multi is a speed per second and dMove the distance per step; for example, 100 × 0.02
			// gives 2.
			float multi = speed * CommonStats.dTriglavSpeed;
			float dMove = multi * Time.fixedDeltaTime;
			// 弓なりモード
			if (isBom) {
				Vector2 position = transform.position;
				Vector2 dVec = (bomImpactPosition - position);
				// Impact counts once the remaining gap is under two steps, so the missile does not
				// overshoot.
				if (dVec.magnitude < dMove * 2) {
					collider2DForceUpdate ();
					isBomImpact = true;
				} else {
					direction = dVec.normalized;
					setDirectionMove (direction, multi);
					moveDistance += dMove;
				}
				setBomHigh ();
			} else if (!isAccelerateMode) {
				if (homingLimitTime > 0) {
					if (homingLimitTime > (Time.time - startTime)) {
						doHoming (dMove);
					} else {
						setDirectionMove (direction, multi);
					}
				}
				moveDistance += dMove;
			} else {
				if (homingLimitTime > (Time.time - startTime)) {
					setSmoothTargetDirection ();
				}
				doAccelerate (speed);
				moveDistance += (new Vector2 (transform.position.x, transform.position.y) - oldPosition).magnitude;
				oldPosition = transform.position;
			}
		}
		/// <summary>
		/// With a null target, the missile does not move on this step.
		/// </summary>
		private void doHoming (float dMove) {
			if (target != null) {
				setSmoothTargetDirection ();
				doMove (direction * dMove);
			}
		}
		//
		private void setSmoothTargetDirection () {
			if (target != null) {
				Vector2 vec = targetDir ();
				direction = Mathfx.SmoothRotateTo (direction, vec, ref rotVelocity, rotationSmooth, float.PositiveInfinity, Time.fixedDeltaTime);
			}
		}
		//
		private void doMove (Vector2 dir) {
			Rigidbody2D	rig = GetComponent<Rigidbody2D>();
			rig.MovePosition (new Vector2(transform.position.x, transform.position.y) + dir);
		}
		//
		private void setDirectionMove (Vector2 dir, float speed) {
			setVelocity(dir * speed);
		}
		public void setVelocity (Vector2 velocity) {
			Rigidbody2D	rig = GetComponent<Rigidbody2D>();
			rig.velocity = new Vector3 (velocity.x, velocity.y, 0f);
		}
		//
		private void doAccelerate (float acceleration) {
			Rigidbody2D	rig = GetComponent<Rigidbody2D>();
			// The force scales with the fixed step length, so the push per second stays about the
			// same if the step changes.
			rig.AddForce (direction * acceleration * CommonStats.dTriglavSpeed * Time.fixedDeltaTime);
		}
		//
		private Vector2 targetDir () {
			// Requires a non-null target.
			return (target.position - transform.position).normalized;
		}
		// 弓の高さ計算
		private void setBomHigh () {
			// d is the fraction of the shot travelled. With bomHigh 50, the sprite is raised 50 at
			// d 0.5 and about 35.4 at d 0.25; the clamp keeps it on the arc beyond d 1.
			float d = moveDistance / bomDistance;
			float high = bomHigh * Mathf.Sin(Mathf.Clamp01(d) * Mathf.PI);
			spritePrefabOffset = new Vector2(0, high);
			updatePrefabOffset();
		}
		// 壁とヒット
		private void OnTriggerEnter2D (Collider2D other) {
			// Checked before the player test, so a wall hit ends the missile even in arc mode
			// before impact.
			if (isBreakByWall) {
				if (other.gameObject.layer == LayerMask.NameToLayer ("Wall") || other.gameObject.layer == LayerMask.NameToLayer ("DynamicWall")) {
					doDestroy ();
				}
			}
			
			// 弓なりモードはインパクト以前では接触判定無し
			if (!isBom || isBomImpact) {
				if (other.gameObject.layer == LayerMask.NameToLayer ("Player")) {
						// A normal missile hits and ends; a penetrating one deals damage only on
						// its first player contact.
						if (!isPenetrate) {
							doHit (other.gameObject);
							doDestroy ();	// 着弾で消滅
						} else if (!isHited) {
							doHit (other.gameObject);
							isHited = true;
						}
				}
			}
		}
		// ヒット時の処理
		private void doHit (GameObject target) {
			doHitEffect ();
			PlayerController param = target.GetComponent<PlayerController> ();
			if (isUseOwnerStats && ownerStats != null) {
				long exp;
				Judgement.Judge (ownerStats, param.stats, false, false, out exp);
			} else {
				Judgement.Judge (param.stats, damageSet);
			}
		}
		//
		private void doHitEffect () {
			if (hitEffect != null) {
				GameObject effect = Instantiate (hitEffect, transform.parent, false);
				effect.transform.localPosition = transform.localPosition;
			}
		}
		//
		private void doDestroy () {
			Destroy (gameObject);
		}
		//
		private void collider2DForceUpdate() {
			// Turning each collider off and on again makes current overlaps report anew through
			// OnTriggerEnter2D, so a player already under the impact point is detected.
			Collider2D[] colliders = GetComponents<Collider2D> ();
			foreach (Collider2D col in colliders) {
				col.enabled = false;
				col.enabled = true;
			}
		}
	}
	//--------------------------------
	// ミサイル噴散ランチャー
	// マインやまつぼっくり系の射出ユニット
	//----------
	public class MissileSplashLauncher : MonoBehaviour {
		/// <summary>
		/// Reparented to this launcher's parent before activation, so they survive when the
		/// launcher destroys itself.
		/// </summary>
		public MissileController[]		missiles;
		public float					launchForceMin = 4f;
		public float					launchForceMax = 4f;
		public float					massMin = 0.008f;
		public float					massMax = 0.008f;
		public float					speedMin = 9f;
		public float					speedMax = 12f;
		/// <summary>
		/// Copied onto each missile before it is activated.
		/// </summary>
		public bool						isAccelerateMode = true;	// ミサイルのモードを変更（抵抗の強い射出後移動になる
		// Use this for initialization
		private void Awake () {
			// Launches as soon as it is created and then removes itself.
			doLaunch ();
		}
		//--------------------
		//--------------------
		// 射出処理
		private void doLaunch () {
			if (missiles.Length > 0) {
				// 初期方向指定
				Vector2 vec = Vector2.down;
				if (PlayerController.instance != null) {
					vec = (PlayerController.instance.transform.position - transform.position).normalized;
				}
				// Spread evenly: with 4 missiles the step is 90°, so they go toward the player,
				// +90, +180 and +270. Null slots do not advance the angle.
				float degrees = 360f / missiles.Length;
				for (int i = 0; i < missiles.Length; i++) {
					if (missiles[i] != null) {
						// Speed and mode are set before SetActive, because activation runs the
						// missile's OnEnable shot, which reads them.
						missiles[i].transform.SetParent (transform.parent);
						missiles[i].isAccelerateMode = isAccelerateMode;
						missiles[i].speed = UnityEngine.Random.Range (speedMin, speedMax);
						missiles[i].gameObject.SetActive (true);
						Rigidbody2D rig = missiles[i].GetComponent<Rigidbody2D>();
						// The random impulse is added after shoot, on top of any velocity it set.
						// At mass 0.008, an impulse of 4 changes the speed by 500.
						rig.mass = UnityEngine.Random.Range (massMin, massMax);
						rig.AddForce (vec * UnityEngine.Random.Range (launchForceMin, launchForceMax), ForceMode2D.Impulse);
						vec = Mathfx.Rotate (vec, degrees);
					}
				}
			}
			Destroy (gameObject);
		}
	}
	//--------------------------------
	// ミサイルタレット
	//----------
	public class MissileTurret : MonoBehaviour {
		public bool				initialized;						// 初期化済み
		// ミサイル
		public GameObject		missilePrefab;					// ミサイルPrefab
		public GameObject		target;									// ターゲット
		// 状態
		public CommonStats		stats;
		public float			rate = 1f;						// 攻撃投射レート / x 秒毎
		private float			nextDetectTime;
		/// <summary>
		/// Detection is throttled to one try per 0.1 s.
		/// </summary>
		private static float 	detectTimeMin = 0.1f;

		//--------------------
		private void OnEnable()
		{
		}
		/// <summary>
		/// stats.init must run before FixedUpdate reads the stats.
		/// </summary>
		private void Awake () {
			init ();
		}
		private void OnDisable () {
			target = null;
		}
		// 更新
		private void FixedUpdate () {
			doUpdate ();
		}
		//--------------------
		//--------------------
		// 初期化
		private void init () {
			stats.init (gameObject);
			initialized = true;
		}
		// 更新
		private void doUpdate () {
			// Nothing updates while user control is disabled.
			if(! Universe.isUserControllEnabled) return;
			if (CommonStats.checkLive (stats)) {
				targetDetection ();
			} else {
				doDead ();
			}
		}
		// 死亡時
		private void doDead () {
			doReset (false);
		}
		// 初期化/共通リセット
		private void doReset (bool isActive) {
			target = null;
			// Vitality is refilled at death, before deactivation.
			stats.vitality.setCharge (1f);
			gameObject.SetActive (isActive);
		}
		// ターゲット検出
		private void targetDetection () {
			// A new search happens only while no target is held; once found, the target stays
			// until disable or death.
			if (target == null) {
				if (Time.time > nextDetectTime) {
					// Searches within the total view radius, on the player layer only.
					target = CommonHelper.detectTarget (transform.position, stats.viewRadius.mathTotal (), CommonHelper.getPlayerLayerMask ());
					nextDetectTime = Time.time + detectTimeMin;
				}
			}
		}
	}
	//--------------------------------
	// カメラ振動コントローラー
	// サーチ振動周囲められる
	//----------
	public class CameraVibrationController : MonoBehaviour {
		[HideInInspector]
		public Vector3						defaultLocalPosition;			// デフォルト位置
		// 揺れ値
		private List<VibrationForceBase>	vibratiors;
		private const float					UpdateIntervalTime = 0.2f;		// 更新間隔
		//--------------------
		// シングルトン
		private static CameraVibrationController _instance;
		/// <summary>
		/// Whichever instance ran Awake last.
		/// </summary>
		public static CameraVibrationController instance {
			get {
				return _instance;
			}
		}
		//--------------------
		// 制御
		private void OnEnable() {
			doStart ();
		}
		private void OnDisable() {
			resetStop ();
		}
		//--------------------
		// Use this for initialization
		private void Awake () {
			// Awake runs before OnEnable, so the list exists before the shake loop starts.
			_instance = this;
			init ();
		}
		//--------------------
		//
		public void doImpact (float power, int vibrato, float duration) {
			// A one-off shake with randomness 90 and no snapping, separate from the periodic loop.
			transform.DOShakePosition (duration, power, vibrato, 90f, false);
		}
		//--------------------
		// 初期化
		private void init () {
			vibratiors = new List<VibrationForceBase> ();
			defaultLocalPosition = transform.localPosition;
		}
		// 開始制御
		private void doStart () {
			shakeUpdate ();
		}
		//
		private void mathShakePower (out float strength, out int vibrato) {
			// Strength is the average power of the non-null vibrators; vibrato is their
			// power-weighted average. For powers 2 and 6 with vibratos 10 and 20, div is 140,
			// vibrato rounds 17.5 to 18, and strength is 8 / 2 = 4.
			strength = 0f;
			vibrato = 0;
			if (vibratiors.Count > 0) {
				// 振動値再計算
				float div = 0f;
				int divCnt = 0;
				for (int i = 0; i < vibratiors.Count; i++) {
					if (vibratiors[i] != null) {
						float power;
						// An infinite radius gives full power at any distance.
						if (!float.IsInfinity (vibratiors[i].radius)) {
							power = mathStrength (vibratiors[i].transform.position, vibratiors[i].powerMax, vibratiors[i].radius);
						} else {
							power = vibratiors[i].powerMax;
						}
						strength += power;
						div += vibratiors[i].vibrato * power;
						divCnt++;
					}
				}
				vibrato = Mathf.RoundToInt (div / strength);
				// Out-of-range vibrators add 0 power but still count in divCnt, so they lower the
				// average.
				strength = strength / divCnt;		// power計算
				// nullを事前処理
				vibratiors.RemoveAll (item => item == null);
			}
		}
		// 揺れ更新
		private void shakeUpdate () {
			// Each round shakes for UpdateIntervalTime, or just waits that long when there is no
			// strength, and then onShakeComplete starts the next round.
			float strength;
			int vibrato;
			mathShakePower (out strength, out vibrato);
			if (strength > 0f) {
				transform.DOShakePosition (UpdateIntervalTime, strength, vibrato, 90f, false, false).OnComplete (onShakeComplete);
			} else {
				Invoke ("onShakeComplete", UpdateIntervalTime);
			}
		}
		//
		private void onShakeComplete () {
			// 何故か生きてる
			if (gameObject.activeInHierarchy) {
				resetPosition ();
				shakeUpdate ();
			}
		}
		// リセット
		private void resetStop () {
			// Running tweens are killed before the reset, so none move the camera afterwards.
			transform.DOKill ();
			resetPosition ();
		}
		//
		private void resetPosition () {
			transform.localPosition = defaultLocalPosition;
		}
		//
		private float mathStrength (Vector2 position, float powerMax, float radius) {
			float distance = distance2D (position);
			// Linear falloff from the camera: with radius 10 and distance 4, t is 0.6, giving 60%
			// of powerMax, and 0 beyond the radius.
			float t = (distance <= radius) ? 1f - (distance / radius) : 0f;
			return Mathf.Lerp (0f, powerMax, t);
		}
		//
		private float distance2D (Vector2 target) {
			// Z is ignored.
			return (target - new Vector2 (transform.position.x, transform.position.y)).magnitude;
		}
		//--------------------
		// デリゲート制御
		//--------------------
		// バイブレーター登録
		public void addVibratior (VibrationForceBase vibratior) {
			// Duplicates are ignored, so registering twice does not double the weight.
			if (!vibratiors.Contains (vibratior)) {
				vibratiors.Add (vibratior);
			}
		}
		// バイブレーター削除
		public void removeVibratior (VibrationForceBase vibratior) {
			if (vibratiors.Contains (vibratior)) {
				vibratiors.Remove (vibratior);
			}
		}
	}
}
