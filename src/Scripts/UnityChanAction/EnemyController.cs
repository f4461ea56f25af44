/*
 * Runs one enemy's AI in a Unity 2D game: finding targets, chasing or attacking them, retreating,
 * healing a linked enemy, and dying. It moves with A* pathfinding (AIPath/Seeker) or, when pathing
 * is off, by moving its own transform. Start launches the init coroutine; until it sets
 * initialized, FixedUpdate does nothing and no events are hooked. Each physics step, doUpdate runs
 * regeneration, healing, dash, detection, mine, overheat and wander steps, then the target or
 * return-home logic, direct movement and animation, all sharing flags such as isAttack and
 * _target. Animation key frames call doAttack, and a vitality-change callback can trigger death or
 * retreat.
 */
using UnityEngine;
using System;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace SyvoNo.Triglav
{
	public class EnemyController : MonoBehaviour
	{
		/// <summary>
		/// Registry of heal-parent enemies, filled in OnEnable and emptied in OnDisable; healers
		/// search it by GameObject name to find the enemy they heal.
		/// </summary>
		private static List<EnemyController> allEnemys;
		
		/// <summary>
		/// Minimum time in seconds between two target scans in targetDetection.
		/// </summary>
		private static float detectTimeMin = 0.1f;
		/// <summary>
		/// Distance hysteresis: an idle enemy starts attacking only within 65% of its attack
		/// distance, and an attacking one keeps going out to 100%. With attack distance 100, it
		/// starts at 65 and stops beyond 100.
		/// </summary>
		private static float seekDistAmp = 0.65f;

		private const int inspectorSpace = 10;

		public bool initialized;
		
		[Space(inspectorSpace)]public bool isBoss;
		[Space(inspectorSpace)]public bool isFixedMode;
		[Space(inspectorSpace)]public bool isSuicideAttack;
		[Space(inspectorSpace)]public bool isForceTargetingForNPC;
		[Space(inspectorSpace)] public bool isFixedDrop;
		public string fixedDropItemID = string.Empty;
		public bool isForceDisableDrop = false;
		[Space(inspectorSpace)]public bool isWander;
		/// <summary>
		/// Passed to RandomPath.Construct as the score at which a random wander path stops.
		/// </summary>
		public int wanderTheGScoreToStopAt = 500000;
		/// <summary>
		/// Exclusive upper bound of the random spread chosen for each wander path.
		/// </summary>
		private int wanderSpread = 500000;
		[Space(inspectorSpace)]public bool isChicken;
		/// <summary>
		/// A fleeing enemy must be farther from home than viewRadius times this factor before it
		/// turns back.
		/// </summary>
		private float chickenDistAmp = 0.8f;
		/// <summary>
		/// Vitality fraction (vitality is held as 0..1) below which a damaged enemy may flee home.
		/// </summary>
		private float chickenVitalityRato = 0.6f;
		[Space(inspectorSpace)]
		public bool isUseLeapAttack;
		public float leapAttackStartWait;
		public float leapAttackCooldownTime;
		public MinMaxFloat leapAttackDistance;
		public float leapAttackSeppd;
		public float leapAttackHighMax;
		public float leapAttackEndPointOffsetDistance;
		public float leapAttackImpactRadius;
		public GameObject leapAttackImpactPrefab;
		[Space(inspectorSpace)]public bool isWallThrough;//経路無視の貫通
		[Indent(1)]public bool isRunawayOnHit;
		[Indent(1)]public float runawayDistance = 320f;
		[Space(inspectorSpace)]
		public bool isAttackAsyncAnimation;//攻撃モーションと実際の攻撃タイミングを同期しない
		public bool isAttackPriorityOverMove;//攻撃モーション用アニメが移動モーション用アニメよりも優先されます
		public bool isAttackVibrato;
		[Serializable]
		public struct VibrationForceDataSet
		{
			public float power;
			public int vibrato;
			public float duration;
		}
		public VibrationForceDataSet attackVibratoSet;

		[Space(inspectorSpace)]public GameObject missilePrefab;//攻撃全般をこの弾を撃つようにする
		public bool isBoomerang;//弾をブーメラン化
		public float boomerangInitialPower = 512f;
		public int missileOverheat;//zero:ヒートなし
		public float missileCooldownTime;//オーバーヒートの冷却までの時間
		public float missileOverheatedMeleeAttackDistance;//オーバーヒート時の攻撃距離
		public int teleportingMissileCount;//テレポートする発射する間隔、zero:テレポート無し
		public float teleportDistance;//テレポート時の最大移動距離
		
		[Space(inspectorSpace)]public GameObject minePrefab;
		public float mineShootDistance;
		public float mineStartDelay;
		public float mineCooldownTime;
		public bool isMineResetEachOnBattle;
		public bool isMineBeforeAttack;
		public enum MineSetPosition { Target,Me, }
		public EnemyController.MineSetPosition mineSetPosition = EnemyController.MineSetPosition.Me;
		
		[Space(inspectorSpace)]
		public bool isDashAttack;
		public float dashAttackMoveSpeed;
		public float dashAttackDistance;
		public float dashAttackRestTime;
		public float dashAttackTickTime;
		public float dashAttackRange;

		[Space(inspectorSpace)]
		public bool isHealParent;
		public bool isHealer;//回復する

		public bool isUseHealerAttack;
		public EnemyController healTarget;
		public GameObject healEffect;
		
		public bool isDieByParentDead;
		
		public float healerFixedMaxTargetDistance;
		
		public float healRange;
		public float healPower;
		public float healStartDelay;
		/// <summary>
		/// A healer named "X-Y" heals the registered heal parent named "Y" and is renamed "X".
		/// </summary>
		private const char healerParentSeparator = '-';

		[Space(inspectorSpace)]public string attackSEName;
		[Space(inspectorSpace)]public GameObject[] spawnOnDead;
		[Space(inspectorSpace)]public GameObject deadEffectPrefab;

		[Space(inspectorSpace)]
		public bool isDisableRegenerateInCombat;
		
		[SerializeField]
		public FlagActionEvent m_onWillDeadActions = new FlagActionEvent();
		
		[SerializeField]
		public FlagActionEvent m_onDeadActions = new FlagActionEvent();

		public CommonStats stats = new CommonStats();

		public GameObject targetGameObject
		{
			get
			{
				return _target;
			}
		}

		/// <summary>
		/// Resource paths that loadLifeGauge loads through Resources.LoadAsync.
		/// </summary>
		private const string EnemyLifeGaugeName = "EnemyLifeGauge";
		private const string EnemyBossLifeGaugeName = "EnemyBossLifeGauge";

		private AIPath aiPath;
		private GameObject _target;
		private Vector2 homePosition;
		private Vector2 oldPosition;
		private bool isSelfMove;
		private Vector2 runawayTo = Vector2.zero;
		private bool isAttack;
		private bool isDashAttacking;
		private bool isRetreated;
		private bool isWeaponSwing;
		/// <summary>
		/// Positive infinity means no asynchronous attack is scheduled yet.
		/// </summary>
		private float nextAsyncAttackTime = float.PositiveInfinity;
		
		private float defaultZ;

		private bool isDispatchEnabled;

		//ヒートによる攻撃距離調整
		private int missileShootedCount;
		private float missileNextShootTime;
		/// <summary>
		/// Holds the normal attack distance set while the overheated melee set is swapped into
		/// stats.attackDistance.
		/// </summary>
		private FloatParameterSet defaultAttackDistance;
		private FloatParameterSet missileMeleeAttackDistance;

		/// <summary>
		/// Sprite offset that leap and dash animations apply; z is 1 while the sprite is airborne.
		/// </summary>
		private Vector2 specialAttackSpriteOffset;
		
		//地雷
		private float mineNextSootTime;
		private bool isMineShooting;

		private bool isRunawaying;

		//ヒール
		private GameObject healEffectInstance;
		private bool isMoveingToHealTarget;
		private Vector2 currentHealTargetPosition = Vector2.zero;
		private float healStartTime;
		private bool isHealWarmUp;

		private bool isLeapAttacking;
		private float leapAttackStartEnableTime; //戦闘開始後これが来るまで特殊攻撃禁止
		private float leapAttackNextCooldownTime;
		private Vector2 leapAttackTargetPosition;
		/// <summary>
		/// Arc height of the current leap, scaled by jump length.
		/// </summary>
		private float leapAttackHigh;
		private float leapAttackMoveDistance;
		/// <summary>
		/// Straight distance to the target when the leap started; the divisor for arc progress.
		/// </summary>
		private float leapAttackEndDistance;
		
		/// <summary>
		/// Also the arrival distance for direct movement in selfMoveProc.
		/// </summary>
		private const float spawnRadius = 32f;
		/// <summary>
		/// Also the arrival distance for leap landing and wander end points.
		/// </summary>
		private const float spawnSpaceRadius = 32f;

		//ダッシュ攻撃
		private float dashAttackNextTickTime;
		private float dashAttackMovedDistance;
		private bool isDashAttackResting;
		private Vector2 dashAttackDir = Vector2.zero;
		/// <summary>
		/// End time of the rest that follows a dash attack.
		/// </summary>
		private float sashAttackRestEndTime;
		private float dashAttackMySize;

		//うろうろ
		private bool isWandering;
		private Vector2 wanderingEndPosition;
		
		//体力バー
		private bool isLifeBarLoading;
		private BarGaugeController lifeBar;
		
		private bool isMissileOverheated;
		private int teleportMissileCount;

		//標的ゲームオブジェクト名
		private const string homeTargetName = "~HomeTarget";
		private bool isBackToHome;
		
		/// <summary>
		/// A returning enemy moves 10% faster than the player's current speed.
		/// </summary>
		private const float retreatSpeedAmp = 1.1f;
		
		private float nextDetectTime;


		void Awake()
		{
			aiPath = GetComponent<AIPath>();
		}

		// Use this for initialization
		void Start()
		{
			StartCoroutine(init());
		}

		/// <summary>
		/// Derives z from y so objects higher on the stage get a larger z. With stageSize.y 1000
		/// and y 500, z becomes defaultZ + 0.5.
		/// </summary>
		void LateUpdate()
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, defaultZ + transform.position.y / Universe.instance.stageSize.y);
		}

		/// <summary>
		/// All AI runs on the physics step, so the movement and regeneration math uses
		/// Time.fixedDeltaTime.
		/// </summary>
		void FixedUpdate()
		{
			doUpdate();
		}

		/// <summary>
		/// enableDispatchs does nothing before init finishes; init calls it again at its end.
		/// </summary>
		void OnEnable()
		{
			if(isHealParent) addEnemy(this);
			enableDispatchs();
		}

		/// <summary>
		/// Unhooks even if hooking never happened; removing a handler that was never added from a
		/// C# event has no effect.
		/// </summary>
		void OnDisable()
		{
			disableDispatchs();
			if(isHealParent) removeEnemy(this);
		}
		
		private static void addEnemy(EnemyController ec)
		{
			if(allEnemys == null) allEnemys = new List<EnemyController>();
			allEnemys.Add(ec);
		}
		
		private static void removeEnemy(EnemyController ec)
		{
			if(allEnemys != null)
				allEnemys.Remove(ec);
		}
		
		/// <summary>
		/// Returns the first registered heal parent whose GameObject name matches, or null for an
		/// empty name or an empty registry.
		/// </summary>
		private static EnemyController getEnemyByName(string name)
		{
			EnemyController result = null;
			if(allEnemys != null && !string.IsNullOrEmpty(name))
			{
				foreach(EnemyController ec in allEnemys)
				{
					if(ec.name == name)
					{
						result = ec;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Order matters here: stat boosts are applied before initMissileOverheat stores the attack
		/// distance, and the home position is taken before anything can move the enemy.
		/// </summary>
		private System.Collections.IEnumerator init()
		{
			stats.init(gameObject);
			initSeeker();
			initChaosStats();
			initUnGenuineBerserker();
			
			defaultZ = transform.position.z;
			homePosition = (Vector2)transform.position;
			oldPosition = (Vector2)transform.position;
			
			initMissileOverheat();
			resetMine();
			
			// A healer waits here, possibly for several frames, until its heal target is
			// registered.
			if(isHealer) yield return initHealer();

			initialized = true;
			enableDispatchs();
		}

		/// <summary>
		/// Derives the heal target's name from this object's name when no target was assigned.
		/// </summary>
		private System.Collections.IEnumerator initHealer()
		{
			if(healTarget == null)
			{
				// For "Healer-Boss", LastIndexOf gives 6 and idx becomes 7; the target name is
				// "Boss" and this object is renamed "Healer". Without '-', idx becomes 0, and with
				// a trailing '-', nothing follows it; both cases skip the lookup.
				int idx = name.LastIndexOf(healerParentSeparator);
				idx++;
				if(idx > 0 && name.Length > idx)
				{
					string targetName = name.Substring(idx);
					name = name.Substring(0, idx - 1);
					// Polls once per frame until an enemy with that name is registered, with no
					// time limit.
					while(healTarget == null)
					{
						healTarget = getEnemyByName(targetName);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Adds a random boost to attack time, attack distance and speed, so enemies made from one
		/// prefab differ slightly.
		/// </summary>
		private void initChaosStats()
		{
			stats.attackTime.addBoost(UnityEngine.Random.Range(98f, 102f));
			stats.attackDistance.addBoost(UnityEngine.Random.Range(85f, 115f));
			stats.speed.addBoost(UnityEngine.Random.Range(85f, 115f));
		}

		private void initUnGenuineBerserker()
		{
			if(!Universe.isGenuine)
			{
				stats.attackTime.addBoost(0.8f);//撃つの早い
				stats.speed.addBoost(300f);//めっちゃ速い
			}
		}
		
		/// <summary>
		/// Only overheating missile users need the two distance sets that
		/// missileOverheatedAttackDistanceSwap exchanges.
		/// </summary>
		private void initMissileOverheat()
		{
			if(missileOverheat > 0)
			{
				missileMeleeAttackDistance = new FloatParameterSet(missileOverheatedMeleeAttackDistance);
				defaultAttackDistance = stats.attackDistance;
			}
		}
		
		private void initSeeker()
		{
			Seeker seeker = GetComponent<Seeker>();
			if(seeker != null)
			{
				seeker.startEndModifier.addPoints = true;
				seeker.startEndModifier.exactStartPoint = StartEndModifier.Exactness.Original;
				seeker.startEndModifier.exactEndPoint = StartEndModifier.Exactness.Original;
				seeker.startEndModifier.useRaycasting = false;
				seeker.startEndModifier.useGraphRaycasting = false;//GridGraph関連の新設モード(RaycastHit2Dの挙動と違う為)
				// Adds the Character layer to the path modifier mask so paths account for other
				// characters.
				seeker.startEndModifier.mask |= 1 << LayerMask.NameToLayer("Character");//キャラ間の経路
			}
		}

		/// <summary>
		/// Guarded by two flags so handlers are added at most once and only after init.
		/// </summary>
		private void enableDispatchs()
		{
			if(!isDispatchEnabled && initialized)
			{
				Seeker seeker = GetComponent<Seeker>();
				if(seeker)
				{
					seeker.pathCallback += OnPathUpdate;
				}

				CharacterAnimationController anim = GetComponent<CharacterAnimationController>();
				anim.attackStartFrame += onAttackStartFrame;
				anim.attackKeyFrame += onAttackKeyFrame;
				anim.attackLastFrame += onAttackLastFrame;
				
				if(isChicken || isHealParent)
				{
					// The vitality callback is keyed by instance ID, which disableDispatchs uses
					// to remove it.
					stats.vitality.chargeOnChangeDispatcher.addCallbackWithSenddata(GetInstanceID(), onChangeVitalityCharge);
				}
				if(isRunawayOnHit)
				{
					Judgement.OnJudgeEvent += this.OnJudgementJudgeEvent;
				}
				
				isDispatchEnabled = true;
			}
		}
		
		private void disableDispatchs()
		{
			Seeker seeker = GetComponent<Seeker>();
			if(seeker)
			{
				seeker.pathCallback -= OnPathUpdate;
			}

			CharacterAnimationController anim = GetComponent<CharacterAnimationController>();
			anim.attackStartFrame -= onAttackStartFrame;
			anim.attackKeyFrame -= onAttackKeyFrame;
			anim.attackLastFrame -= onAttackLastFrame;

			stats.vitality.chargeOnChangeDispatcher.removeCallbackWithSenddata(GetInstanceID());
			if(isRunawayOnHit)
			{
				Judgement.OnJudgeEvent -= this.OnJudgementJudgeEvent;
			}
			
			isDispatchEnabled = false;
		}

		/// <summary>
		/// Called on every vitality change; checks for death first, then whether a chicken should
		/// flee.
		/// </summary>
		void onChangeVitalityCharge(System.Object paramSet)
		{
			if(!CommonStats.checkLive(stats))
			{
				doDead();
			}
			if(isChicken)
			{
				FloatParameterSetOnChangeDataSet fpSet = paramSet as FloatParameterSetOnChangeDataSet;
				checkChicken(fpSet);
			}
		}

		/// <summary>
		/// Judgement raises this event for every hit in the game; only hits this enemy makes as
		/// attacker start a runaway.
		/// </summary>
		private void OnJudgementJudgeEvent(CommonStats attacker, CommonStats defander)
		{
			if(isRunawayOnHit && attacker == stats)
			{
				doRunaway();
			}
		}
		
		private void doRunaway()
		{
			if(_target != null)
			{
				PlayerController.instance.unselectTarget(gameObject);
				Vector2 me = (Vector2)transform.position;
				Vector2 targetPos = (Vector2)_target.transform.position;
				Vector2 dir = (me - targetPos).normalized;
				// Flees directly away from the target. At (0,0) with the target at (100,0), dir is
				// (-1,0) and runawayTo is (-320,0) with the default distance.
				runawayTo = dir * runawayDistance + me;
				isAttack = false;
				_target = null;
				// selfMoveProc moves toward runawayTo while this flag is set, and targetDetection
				// stays paused until it clears.
				isRunawaying = true;
			}
		}

		/// <summary>
		/// Sends a wounded enemy home at most once per life; doReset clears isRetreated.
		/// </summary>
		void checkChicken(FloatParameterSetOnChangeDataSet fpSet)
		{
			if(!stats.isDead && isChicken && !isRetreated)
			{
				// Fires only when vitality just dropped and is below the threshold.
				if(fpSet.oldParam > fpSet.newParam && stats.vitality.charge.read() < chickenVitalityRato)
				{
					float dist = stats.viewRadius.mathTotal();
					// With viewRadius 500, the enemy must be over 400 from home, and
					// checkAroundMob must find another enemy in combat nearby.
					if(Vector2.Distance(homePosition, (Vector2)transform.position) > dist * chickenDistAmp)
					{
						if(checkAroundMob(dist))
						{
							PlayerController.instance.unselectTarget(gameObject);
							doBackToHome();
							isRetreated = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// True when another living enemy within radius is in combat; colliders on this object are
		/// skipped.
		/// </summary>
		private bool checkAroundMob(float radius)
		{
			int mask = CommonHelper.getCharacterLayerMask();
			Collider2D[] hit = Physics2D.OverlapCircleAll((Vector2)transform.position, radius, mask);
			bool result = false;
			foreach(Collider2D hit2d in hit)
			{
				if(hit2d.gameObject != gameObject)
				{
					if(CommonHelper.checkEnemy(hit2d.gameObject) && CommonHelper.checkTargetLive(hit2d.gameObject))
					{
						EnemyController ec = hit2d.GetComponent<EnemyController>();
						if(CommonHelper.checkTargetInCombat(ec))
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		void onAttackStartFrame(object sender,System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Synchronized attacks land on the animation's key frame, not when the attack state
		/// starts.
		/// </summary>
		void onAttackKeyFrame(object sender,System.EventArgs e)
		{
			doAttack();
		}

		/// <summary>
		/// Ends the swing lock that stops targetUpdate from interrupting an attack in progress.
		/// </summary>
		void onAttackLastFrame(object sender,System.EventArgs e)
		{
			isWeaponSwing = false;
		}

		void OnPathUpdate(Path _p)
		{
		}
		
		/// <summary>
		/// アニメーションと攻撃タイミングの同期が取れない時の処理
		/// </summary>
		void asyncAttackProc()
		{
			// The first call only schedules; the hit comes after one attack interval. With
			// getAttackTime 1.5, hits land every 1.5 s.
			if(isAttack && isAttackAsyncAnimation)
			{
				bool isAttackImpact = false;
				if(Time.time >= nextAsyncAttackTime)
				{
					onAttackKeyFrame(this,new System.EventArgs());
					isAttackImpact = true;
				}
				if(isAttackImpact || float.IsPositiveInfinity(nextAsyncAttackTime))
				{
					nextAsyncAttackTime = Time.time + getAttackTime();
				}
			}
		}

		/// <summary>
		/// Runs when targetDetection acquires a target; it restarts the mine delay and the leap
		/// warm-up so neither fires at once.
		/// </summary>
		private void onStartBattle()
		{
			if(isMineResetEachOnBattle && minePrefab != null)
			{
				resetMine();
			}
			if(isUseLeapAttack)
			{
				resetLeapAttack();
			}
		}

		/// <summary>
		/// A healer with a living heal target skips detection, dash, mine, overheat and wander, and
		/// does not run targetUpdate.
		/// </summary>
		void doUpdate()
		{
			if(!Universe.isUserControllEnabled)
				return;
			
			if(stats.isDead || !initialized)
				return;
			
			if(CommonStats.checkLive(stats))
			{
				regenerateProc();
				if(!isFixedMode)
				{
					bool isHealProc = healerProc();
					if(!isHealProc)
					{
						dashAttackProc();
						targetDetection();
						updateMineProc();
						updateMissileOverheat();
						wanderProc();
					}

					// Runs even while healing, so a healer that attacks keeps its timed hits.
					asyncAttackProc();
					if(!isHealProc)
					{
						if(!isBackToHome)
						{
							if(isUseLeapAttack)
							{
								// While a leap is active or starts this step, the normal chase and
								// attack logic is skipped.
								if(!leapAttackProc()) targetUpdate();
							}
							else targetUpdate();
						}
						else backToHomeUpdate();
					}
					selfMoveProc();
				}

				updateAnimation();
			}
			else
			{
				doDead();
			}
		}

		/// <summary>
		/// Suicide attacks die without dropping items or raising flag events.
		/// </summary>
		void doSuicide()
		{
			doDead(false,false);
		}

		void doDead()
		{
			doDead(true);
		}

		public void doDead(bool isDrop)
		{
			doDead(isDrop,true);
		}

		/// <summary>
		/// The order is effect, will-dead actions, spawns, drop, dead flag, dead actions, then
		/// doReset(false), which moves the enemy home and deactivates it.
		/// </summary>
		void doDead(bool isDrop,bool isEvent)
		{
			doDeadEffect();

			if(isEvent && m_onWillDeadActions != null)
			{
				m_onWillDeadActions.Invoke(FlagControllerActionType.match);
			}

			doSpawns();//倒したら何か出る処理

			if(isDrop && !isForceDisableDrop) doDrop();

			stats.isDead = true;

			if(isEvent && m_onDeadActions != null)
			{
				m_onDeadActions.Invoke(FlagControllerActionType.match);
			}
			
			doReset(false);
		}

		/// <summary>
		/// Returns true while the heal target lives, which tells doUpdate to skip normal combat.
		/// </summary>
		bool healerProc()
		{
			bool result = false;
			if(isHealer)
			{
				if(isHealTargetLive)
				{
					if(checkOtherDistance(healTarget,healRange))
					{
						if(isMoveingToHealTarget)
						{
							setEnableHealerMove(false);
						}
						healParentProc();
					}
					else
					{
						if(!isMoveingToHealTarget)
						{
							setEnableHealerMove(true);
							isAttack = false;
						}
					}
					// In leash mode (positive max distance) the healer is dragged along instead of
					// pathing.
					result = true;
					if(healerFixedMaxTargetDistance > 0f)
					{
						healerMoveProc();
					}
				}
				else
				{
					if(isMoveingToHealTarget)
					{
						setEnableHealerMove(false);
					}

					if(isDieByParentDead)
					{
						doDead(false,true);
					}
					
					// Once its target dies, this enemy stops being a healer and uses normal AI
					// from then on.
					isHealer = false;
				}
			}
			return result;
		}


		/// <summary>
		/// Heals only a damaged target, after an optional warm-up; at full health it clears the
		/// effect and may attack players in view.
		/// </summary>
		void healParentProc()
		{
			float power = healTarget.stats.vitality.getCharge();
			if(power < 1f)//最大HPでヒールしようとしない
			{
				// The warm-up start time is set once, on the first damaged step, and resetHealing
				// clears it.
				if((isHealWarmUp && Time.time > healStartTime) || healStartDelay <= 0)
				{
					doVitalityCharge(healTarget.stats, healPower);
					if(healEffect != null && healEffectInstance == null)
					{
						healEffectInstance = Instantiate(healEffect, healTarget.transform);
					}
				}
				else
				{
					if(!isHealWarmUp)
					{
						healStartTime = Time.time + healStartDelay;
						isHealWarmUp = true;
					}
				}
			}
			else
			{
				if(healEffectInstance != null)
				{
					resetHealing();
				}
				if(isUseHealerAttack)
				{
					_target =  CommonHelper.detectTarget((Vector2)transform.position, stats.viewRadius.mathTotal(),CommonHelper.getPlayerLayerMask());
					// Attacks only a player already within attack range; otherwise the detected
					// player is dropped again.
					if(checkTargetDistance() > 0)
					{
						isAttack = true;
					}
					else
					{
						_target = null;
						isAttack = false;
					}
				}
			}
		}

		/// <summary>
		/// Paths toward the heal target only outside leash mode; in all other cases pathing is
		/// turned off.
		/// </summary>
		void setEnableHealerMove(bool isEnable)
		{
			AIPathFindingEnable((isEnable && isHealTargetLive && healerFixedMaxTargetDistance <= 0f) ? healTarget.gameObject : null);
			isMoveingToHealTarget = isEnable;
		}

		bool isHealing
		{
			get
			{
				return isHealer && healTarget != null && healEffectInstance != null;
			}
		}

		bool isHealTargetLive
		{
			get
			{
				return healTarget != null && !healTarget.stats.isDead;
			}
		}

		/// <summary>
		/// Leash: if the healer is farther than healerFixedMaxTargetDistance, it is placed on that
		/// radius around the target. At 150 with a maximum of 100, it moves to 100 along the same
		/// line.
		/// </summary>
		void healerMoveProc()
		{
			if(isHealTargetLive)
			{
				Vector2 healerPos = healTarget.transform.position;
				if(currentHealTargetPosition != healerPos)
				{
					Vector2 sub = ((Vector2)transform.position) - healerPos;
					float mag = sub.magnitude;
					if(mag > healerFixedMaxTargetDistance)
					{
						sub.Normalize();
						transform.position = healerPos + sub * healerFixedMaxTargetDistance;
					}
				}
			}
		}

		void resetHealing()
		{
			isHealWarmUp = false;
			healStartTime = 0;
			if(healEffectInstance != null)
			{
				Destroy(healEffectInstance);
			}
		}

		/// <summary>
		/// A negative healSpeed passes the first check even at full vitality and drains each step,
		/// because doVitalityCharge gets a negative rate.
		/// </summary>
		void regenerateProc()
		{
			float power = stats.healSpeed.mathTotal();
			if(stats.vitality.getCharge() < 1f || power < 0)
			{
				bool isHeal = false;
				if(isDisableRegenerateInCombat)
				{
					if((_target == null && !isBackToHome)) isHeal = true;
				}
				else
				{
					isHeal = true;
				}
				if(isHeal)
					if(power != 0f) doVitalityCharge(stats, power);
			}
		}

		/// <summary>
		/// chargePower is the seconds needed to fill the whole 0..1 bar. With 10 and a 0.02 step,
		/// each step adds 0.002, or 0.1 per second.
		/// </summary>
		static void doVitalityCharge(CommonStats stats,float chargePower)
		{
			float diff = (1f / chargePower) * Time.fixedDeltaTime;
			stats.vitality.diffCharge(diff);
		}

		/// <summary>
		/// Returns true while a leap runs or has just started, so doUpdate skips targetUpdate.
		/// </summary>
		bool leapAttackProc()
		{
			bool isResult = false;
			// No new leap before the post-battle warm-up or the cooldown has passed.
			if(!isLeapAttacking && Time.time < Mathf.Max(leapAttackStartEnableTime,leapAttackNextCooldownTime))
			{
				return isResult;
			}

			if(!isLeapAttacking)
			{
				if(_target != null && checkTargetDistance(leapAttackDistance))
				{
					AIPathFindingEnable(null);
					// Solid colliders are off during the jump so the enemy passes over obstacles;
					// endLeapAttack turns them back on.
					setEnableCollider2D(false);

					leapAttackTargetPosition = (Vector2)_target.transform.position;
					Vector2 mypos = (Vector2)transform.position;
					Vector2 diff = leapAttackTargetPosition - mypos;
					// Lands short of the target by the offset distance, on the line from this
					// enemy.
					leapAttackTargetPosition -= diff.normalized * leapAttackEndPointOffsetDistance;
					leapAttackEndDistance = diff.magnitude;
					// The arc scales with jump length: with a maximum height of 64 and a 300 jump
					// out of a 400 maximum, the height is 48.
					leapAttackHigh = leapAttackHighMax * (leapAttackEndDistance / leapAttackDistance.max);
					leapAttackMoveDistance = 0f;
					isResult = doLeapAttackMove();
					// Cooldown starts at take-off, not at landing.
					leapAttackNextCooldownTime = Time.time + leapAttackCooldownTime;
				}
			}
			else
			{
				isResult = doLeapAttackMove();
			}
			return isResult;
		}

		void resetLeapAttack()
		{
			leapAttackStartEnableTime = Time.time + leapAttackStartWait;
			leapAttackNextCooldownTime = 0;
		}

		/// <summary>
		/// Moves one step toward the landing point, snapping onto it when closer than a step, and
		/// updates the arc offset.
		/// </summary>
		bool doLeapAttackMove()
		{
			Vector2 pos = (Vector2)transform.position;
			Vector2 dir = leapAttackTargetPosition - pos;
			float dist = dir.magnitude;
			dir = dir.normalized;

			float attackAmount = leapAttackSeppd * CommonStats.dTriglavSpeed * Time.fixedDeltaTime;
			
			if(dist <= attackAmount)
			{
				transform.position = leapAttackTargetPosition;
				attackAmount = dist;
			}
			else
			{
				Vector2 to = pos + dir * attackAmount;
				transform.position = to;
			}

			leapAttackMoveDistance += attackAmount;

			float progress = leapAttackMoveDistance / leapAttackEndDistance;
			// Half a sine wave: height is 0 at take-off, peaks halfway, and returns to 0; the
			// clamp keeps it from going negative after progress passes 1.
			float sin = Mathf.Sin(Mathf.Clamp01(progress) * Mathf.PI);
			float high = leapAttackHigh * sin;
			specialAttackSpriteOffset = new Vector3(0f,high,high > 0f ? 1f : 0f);
			dist = (leapAttackTargetPosition - (Vector2)transform.position).magnitude;
			// Landing counts once within 32 of the landing point, so the impact fires before the
			// exact point is reached.
			if(dist < spawnSpaceRadius)
			{
				endLeapAttack();
			}
			else
			{
				isLeapAttacking = true;
			}
			return true;
		}

		void endLeapAttack()
		{
			doLeapAttackImpact();
			isLeapAttacking = false;
			AIPathFindingEnable(_target);
			setEnableCollider2D(true);
		}

		/// <summary>
		/// Damages the target only if it is within impactRadius of the landing spot; the impact
		/// prefab spawns either way.
		/// </summary>
		void doLeapAttackImpact()
		{
			if(_target != null && leapAttackImpactRadius > 0f)
			{
				float dist = ((Vector2)_target.transform.position - (Vector2)transform.position).magnitude;
				if(dist <= leapAttackImpactRadius)
				{
					CommonStats target = CommonHelper.getCommonStats(_target);
					if(target != null)
					{
						long exp;
						Judgement.Judge(stats,target,true,out exp);
					}
				}
			}
			if(leapAttackImpactPrefab != null)
			{
				Instantiate(leapAttackImpactPrefab,transform.position,transform.rotation,transform.parent);
			}
		}

		/// <summary>
		/// A CustomItemDropperBase on the object replaces the normal drop; an empty item ID drops
		/// nothing.
		/// </summary>
		void doDrop()
		{
			CustomItemDropperBase customItemDropper = GetComponent<CustomItemDropperBase>();
			if(customItemDropper != null)
			{
				customItemDropper.doCustonDrop();
			}
			else
			{
				string item = isFixedDrop ? fixedDropItemID : StageRoot.instance.itemDropper.dropRoll();
				if(!string.IsNullOrEmpty(item))
				{
					TreasuryBoxController.doInstantiate(item,transform);
				}
			}
		}

		/// <summary>
		/// Each prefab goes to its own free spot near the body, searched away from walls; null
		/// entries are skipped.
		/// </summary>
		void doSpawns()
		{
			if(spawnOnDead != null)
			{
				foreach(GameObject go in spawnOnDead)
				{
					if(go != null)
					{
						Vector2 spawnPos = CommonHelper.findSpaceAround((Vector2)transform.position,spawnRadius,spawnSpaceRadius,CommonHelper.getWallLayerMask());
						Instantiate(go,spawnPos,transform.rotation,transform.parent);
					}
				}
			}
		}
		
		void doDeadEffect()
		{
			if(deadEffectPrefab != null)
			{
				Instantiate(deadEffectPrefab,transform.position,transform.rotation,transform.parent);
			}
		}

		/// <summary>
		/// Direct movement without pathfinding, used for runaway and for wall-through chasing; it
		/// stops once within 32 units of the goal.
		/// </summary>
		void selfMoveProc()
		{
			if(isRunawaying || (isSelfMove && _target != null))
			{
				Vector2 targetPos = isRunawaying ? runawayTo : (Vector2)_target.transform.position;
				Vector2 mypos = (Vector2)transform.position;
				Vector2 sub = targetPos - mypos;
				float dist = sub.magnitude;
				sub = sub.normalized;
				if(dist > spawnRadius)
				{
					Vector2 to = mypos + sub * (stats.speed.mathTotal() * Time.fixedDeltaTime);
					transform.position = to;
				}
				else
				{
					if(isRunawaying)
					{
						isRunawaying = false;
					}
					else
					{
						isSelfMove = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns false for enemies that do not dash, so targetUpdate falls back to a normal
		/// attack.
		/// </summary>
		bool doStartDashAttack()
		{
			bool isResult = false;
			if(isDashAttack)
			{
				isDashAttacking = true;
				isAttack = false;
				AIPathFindingEnable(null);
				
				specialAttackSpriteOffset = Vector2.zero;
				dashAttackMovedDistance = 0f;
				dashAttackNextTickTime = 0f;
				dashAttackDir = _target.transform.position - transform.position;
				// A target at the exact same position gives a zero vector; a random direction is
				// used instead.
				if(dashAttackDir.sqrMagnitude == 0)
				{
					dashAttackDir = Mathfx.RandomOnUnitCircle2D(1f);
				}
				// Takes the radius of the first non-trigger circle collider for wall casts during
				// the dash.
				CircleCollider2D col = getCircleCollider2D();
				dashAttackMySize = col.radius;
				dashAttackDir.Normalize();

				setEnableVibrationForce(true);
				
				isResult = true;
			}
			return isResult;
		}

		void dashAttackProc()
		{
			if(isDashAttack && isDashAttacking)
			{
				if(!isDashAttackResting)
				{
					dashAttackAttack();
					dashAttackMove();
				}
				else
				{
					dashAttackRestProc();
				}
			}
		}

		/// <summary>
		/// Splits this step's travel into at most 5 segments, bouncing off walls. With 20 to travel
		/// and a wall at 8, the enemy moves 8, reflects, and spends the remaining 12 on the new
		/// heading.
		/// </summary>
		void dashAttackMove()
		{
			float step = 0f;
			float distance = dashAttackMoveSpeed * CommonStats.dTriglavSpeed * Time.fixedDeltaTime;
			for(int i = 0; distance > 0 && i < 5; i++)
			{
				Vector2 move = dashAttackDir * distance;
				Vector2 mypos = (Vector2)transform.position;
				Vector2 to = mypos + move;
				
				RaycastHit2D hit = Physics2D.CircleCast(mypos,dashAttackMySize,dashAttackDir,distance,CommonHelper.getWallLayerMask());
				if(hit.collider != null)
				{
					to = mypos + (dashAttackDir * hit.distance);
					// Reflects the move vector off the wall normal to bounce.
					dashAttackDir = Vector2.Reflect(move,hit.normal);
					dashAttackDir.Normalize();
				}
				float moved = (to - mypos).magnitude;
				step += moved;
				distance -= moved;
				transform.position = to;
			}
			dashAttackMovedDistance += step;
			// After the total dash length, the enemy rests and drops its target.
			if(dashAttackMovedDistance >= dashAttackDistance)
			{
				doStartDashAttackRest();
			}
		}

		/// <summary>
		/// While dashing, damage repeats every dashAttackTickTime when the target is strictly
		/// inside (0, dashAttackRange).
		/// </summary>
		void dashAttackAttack()
		{
			if(Time.time > dashAttackNextTickTime && _target != null && checkTargetDistance(new MinMaxFloat(0f,dashAttackRange)))
			{
				if(_target != null)
				{
					CommonStats target = CommonHelper.getCommonStats(_target);
					if(target != null)
					{
						long exp;
						Judgement.Judge(stats,target,false,false,out exp);
					}
				}
				dashAttackNextTickTime = Time.time + dashAttackTickTime;
			}
		}

		void doStartDashAttackRest()
		{
			sashAttackRestEndTime = Time.time + dashAttackRestTime;
			setEnableVibrationForce(false);
			isDashAttackResting = true;
			isAttack = false;
			// Clearing the target makes the enemy look for a new one after the rest;
			// targetDetection waits while isDashAttacking stays set.
			_target = null;
		}

		void dashAttackRestProc()
		{
			if(Time.time > sashAttackRestEndTime)
			{
				isDashAttackResting = false;
				isDashAttacking = false;
			}
		}
		
		/// <summary>
		/// Ends the walk on reaching its end point; the next step requests a new random path. A
		/// target or return home cancels wandering.
		/// </summary>
		void wanderProc()
		{
			if(isBackToHome || _target != null)
			{
				isWandering = false;
			}
			else if(isWander)
			{
				if(isWandering)
				{
					float mag = (wanderingEndPosition - (Vector2)transform.position).magnitude;
					if(mag <= spawnSpaceRadius)
					{
						isWandering = false;
						if(aiPath != null) aiPath.canMove = false;
					}
				}
				else
				{
					// isWandering is set before the path returns; movement starts only in
					// onWanderComplete.
					RandomPath path = RandomPath.Construct(transform.position,wanderTheGScoreToStopAt);
					path.spread = UnityEngine.Random.Range(1,wanderSpread);
					Seeker seeker = GetComponent<Seeker>();
					if(seeker)
					{
						seeker.StartPath(path,onWanderComplete);
						if(aiPath != null) aiPath.speed = stats.speed.mathTotal();
					}
					isWandering = true;
				}
			}
		}

		/// <summary>
		/// Uses the last point of the path as the arrival point for wanderProc.
		/// </summary>
		void onWanderComplete(Path p)
		{
			wanderingEndPosition = (Vector2)p.vectorPath[p.vectorPath.Count - 1];
			if(aiPath != null) aiPath.canMove = true;
		}

		/// <summary>
		/// Divides by 30 to get seconds between attacks: an attack time of 60 gives 2 s.
		/// </summary>
		float getAttackTime()
		{
			return stats.attackTime.mathTotal()/30f;
		}

		//初期状態に戻す処理
		void doReset(bool isActive)
		{
			// Returns the enemy to its starting state; vitality is refilled only when it is
			// reactivated.
			isAttack = false;
			isDashAttacking = false;
			isRetreated = false;
			// Also tells a pending loadLifeGauge coroutine to stop.
			isLifeBarLoading = false;

			missileShootedCount = 0;
			missileOverheatedAttackDistanceSwap(false);

			teleportMissileCount = 0;

			resetHealing();

			// The return-home marker is a runtime object, so it is destroyed, not just released.
			if(_target != null && _target.name == homeTargetName)
				Destroy(_target);
			_target = null;
			AIPathFindingEnable(null);

			oldPosition = homePosition;
			transform.position = new Vector3(homePosition.x,homePosition.y);
			if(isActive)
			{
				stats.vitality.setCharge(1f);
			}
			gameObject.SetActive(isActive);
		}

		/// <summary>
		/// Infers movement from the change in position since the last step, then picks the
		/// animation state and keeps the life bar up to date.
		/// </summary>
		void updateAnimation()
		{
			Vector2 velosity;
			velosity = new Vector2(transform.position.x,transform.position.y) - oldPosition;
			velosity = velosity.normalized;

			CharacterAnimationController anim = GetComponent<CharacterAnimationController>();
			if(velosity.sqrMagnitude > 0f)
			{
				anim.directionState = CharacterAnimationController.VectorToDirectionState(velosity,anim.directionState);
				if(isAttackPriorityOverMove && isAttack)
				{
					setAttackAnimationState(anim);
				}
				else if((isLeapAttacking || isDashAttacking && !isDashAttackResting))
				{
					// Reached when leap attacking, or dash attacking but not resting; && binds
					// tighter than ||.
					anim.state = CharacterAnimationController.State.SpecialMove;
					anim.spriteOffset = specialAttackSpriteOffset;
				}
				else
				{
					anim.state = CharacterAnimationController.State.Move;
					anim.spriteOffset = Vector2.zero;
				}
			}
			else
			{
				if(isAttack)
				{
					// With isMineBeforeAttack, the armed mine is placed here when the attack pose
					// starts, not on the key frame.
					if(isMineBeforeAttack && isMineShooting)
					{
						doMineShoot();
					}
					setAttackAnimationState(anim);
					if(_target != null)anim.directionState = CharacterAnimationController.VectorToDirectionState((Vector2)(_target.transform.position - transform.position).normalized,CharacterAnimationController.DirectionState.Down);
				}
				else if(healTarget != null)
				{
					anim.directionState = CharacterAnimationController.VectorToDirectionState((Vector2)(healTarget.transform.position - transform.position).normalized,CharacterAnimationController.DirectionState.Down);
					// A standing healer faces its target and shows the Special state only while
					// the heal effect exists.
					anim.state = isHealing ? CharacterAnimationController.State.Special : CharacterAnimationController.State.Idle;
				}
				else
				{
					anim.state = CharacterAnimationController.State.Idle;
				}
			}

			oldPosition = (Vector2)transform.position;

			// Started every step; the coroutine ends at once when a load is in progress, and it
			// refreshes the bar without waiting once the bar exists.
			if(!isFixedMode && gameObject.activeSelf)
			{
				StartCoroutine(loadLifeGauge(anim,isBoss));
			}
		}

		/// <summary>
		/// isWeaponSwing stays set until the animation's last frame, so targetUpdate cannot cancel
		/// a synchronized swing midway.
		/// </summary>
		void setAttackAnimationState(CharacterAnimationController anim)
		{
			if(!isAttackAsyncAnimation && !isWeaponSwing)
			{
				isWeaponSwing = true;
			}

			anim.state = CharacterAnimationController.State.Attack;
			if(!isAttackAsyncAnimation) anim.attackTime = getAttackTime();
		}

		/// <summary>
		/// Shows the bar only while vitality is below full; the prefab is loaded once and destroyed
		/// again at full health, so a later injury loads it anew.
		/// </summary>
		IEnumerator loadLifeGauge(CharacterAnimationController anim,bool isBoss)
		{
			if(isLifeBarLoading)
			{
				yield break;
			}

			float life = stats.vitality.getCharge();
			if(life < 1f)
			{
				Rect size;
				Vector2 offset;
				anim.getSizeAndOffset(out size,out offset);
				if(lifeBar == null)
				{
					isLifeBarLoading = true;
					ResourceRequest rr = startLoadLifeGaugeAsync(isBoss);
					while(!rr.isDone)
					{
						yield return null;
						// doReset clears isLifeBarLoading, which ends the load without creating a
						// bar.
						if(!isLifeBarLoading)
						{
							yield break;
						}
					}
					isLifeBarLoading = false;
					GameObject barSet = rr.asset as GameObject;
					barSet = Instantiate(barSet);
					barSet.name = "LifeBar";
					barSet.transform.SetParent(transform);
					lifeBar = barSet.GetComponent<BarGaugeController>();
					BarGaugeController bgc = lifeBar.GetComponent<BarGaugeController>();
					bgc.barSize = new Vector2(size.width,bgc.barSize.y);
				}
				lifeBar.barSize = new Vector2(size.width,lifeBar.barSize.y);
				// Puts the bar's left edge at the left of the sprite bounds and its position at
				// the top edge.
				lifeBar.transform.localPosition = new Vector3(offset.x - size.width / 2f,offset.y + size.height / 2f);
				lifeBar.quantity = life;
			}
			else
			{
				if(lifeBar != null)
				{
					Destroy(lifeBar.gameObject);
				}
			}
		}
		
		ResourceRequest startLoadLifeGaugeAsync(bool isBoss)
		{
			return isBoss ? Resources.LoadAsync<GameObject>(EnemyBossLifeGaugeName) : Resources.LoadAsync<GameObject>(EnemyLifeGaugeName);
		}

		//追う相手がいるとき処理の実行先
		public void targetUpdate()
		{
			// Dash attacks drive themselves until the rest, so target logic pauses while one runs.
			if(_target != null && !isDashAttacking)
			{
				if(!checkTerritory())
				{
					PlayerController.instance.unselectTarget(gameObject);
					doBackToHome();
				}
				else
				{
					int distState = checkTargetDistance();
					// -1 means out of view or a dead player: drop the target and stop pathing.
					if(distState == -1)
					{
						_target = null;
						isAttack = false;
						AIPathFindingEnable(_target);
					}
					else if(distState > 0 || isMineShooting)
					{
						// In range, or a mine is armed: stop moving and start a dash or a normal
						// attack.
						if(!doStartDashAttack())
						{
							isAttack = true;
						}
						AIPathFindingEnable(null);
					}
					else
					{
						// Out of range: chase again, but not during an unfinished synchronized
						// swing.
						if(!isWeaponSwing)
						{
							isAttack = false;
							AIPathFindingEnable(_target);
						}
					}
				}
			}
		}

		/// <summary>
		/// A territory radius of zero or less means no limit; otherwise the enemy must stay within
		/// it of home.
		/// </summary>
		bool checkTerritory()
		{
			return stats.territoryRadius.mathTotal() <= 0f ? true : Vector2.Distance((Vector2)transform.position,homePosition) < stats.territoryRadius.mathTotal();
		}

		/// <summary>
		/// Returns -2 with no target, or else the result of the float overload using the current
		/// attack distance.
		/// </summary>
		int checkTargetDistance()
		{
			int result = -2;
			if(_target != null)
			{
				result = checkTargetDistance(stats.attackDistance.mathTotal());
			}
			return result;
		}
		
		/// <summary>
		/// Returns -1 to give up, 1 when close enough to attack (full distance while attacking, 65%
		/// otherwise), or 0 to keep chasing.
		/// </summary>
		int checkTargetDistance(float attackDistance)
		{
			int result = 0;
			float dist = Vector2.Distance((Vector2)transform.position,(Vector2)_target.transform.position);
			if(dist > stats.viewRadius.mathTotal() || (PlayerController.instance != null && _target == PlayerController.instance.gameObject && !checkPlayerLive()))
			{
				result = -1;//追跡拒否
			}
			else if(dist <= attackDistance * (isAttack ? 1f : seekDistAmp))
			{
				result = 1;//攻撃可能距離内
			}
			return result;
		}

		/// <summary>
		/// Both range bounds are exclusive, and the target must also be within view radius.
		/// </summary>
		bool checkTargetDistance(MinMaxFloat range)
		{
			bool result = false;
			float dist = Vector2.Distance((Vector2)transform.position,(Vector2)_target.transform.position);
			if(dist <= stats.viewRadius.mathTotal() && range.min < dist && dist < range.max)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Runs on each attack key frame. Dashers do nothing here; an armed mine replaces the hit
		/// unless it is placed before the attack.
		/// </summary>
		void doAttack()
		{
			if(!isDashAttack)
			{
				if(!isMineShooting)
				{
					int state = checkTargetDistance();
					if(state > 0)
					{
						attackVibratoProc();

						if(_target != null)
						{
							CommonStats targetCS = CommonHelper.getCommonStats(_target);
							if(targetCS != null)
							{
								// Missile users switch to a melee hit while overheated.
								if(missilePrefab == null || isMissileOverheated)
								{
									doPlayAttackSound();
									
									long exp;
									Judgement.Judge(stats,targetCS,false,out exp);
								}
								else
								{
									doFireMissile(_target);
								}
							}
						}
					}
				}
				else
				{
					if(!isMineBeforeAttack)
					{
						doMineShoot();
					}
				}

				// Suicide attackers die after the first key frame, whether or not the attack hit.
				if(isSuicideAttack)
				{
					doSuicide();
				}
			}
		}

		private void doPlayAttackSound()
		{
			if(!string.IsNullOrEmpty(attackSEName))
			{
				SEAudioLibrary.doPlay (attackSEName,transform);
			}
		}

		void attackVibratoProc()
		{
			if(isAttackVibrato && CameraVibrationController.instance != null)
			{
				CameraVibrationController.instance.doImpact(attackVibratoSet.power,attackVibratoSet.vibrato,attackVibratoSet.duration);
			}
		}

		void doFireMissile(GameObject target)
		{
			// Spawned under this enemy so it starts at its position, then moved to the same parent
			// so it no longer follows the enemy.
			GameObject go = Instantiate(missilePrefab,transform,false);
			go.transform.SetParent(transform.parent);
			MissileController mc = go.GetComponent<MissileController>();
			if(mc != null)
			{
				if(mc.isBom && mc.bomHighMax > 0)
				{
					// Bomb missiles reach a little past attack distance: 105%, so 200 gives 210.
					mc.distanceMax = stats.attackDistance.mathTotal() * 1.05f;
				}

				if(mc.isUseOwnerStats)
				{
					mc.ownerStats = stats;
				}
				
				if(_target != null)
				{
					if(isBoomerang)
					{
						mc.target = _target.transform;
						// A boomerang starts with a random direction and a strength between half
						// and all of boomerangInitialPower.
						Vector2 initPower = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(boomerangInitialPower / 2f,boomerangInitialPower);
						mc.setVelocity(initPower);
					}
				}
			}
			teleportProc();
			missileHeatupProc();
		}

		/// <summary>
		/// With missileOverheat 3, the third missile overheats the enemy for missileCooldownTime,
		/// and it fights at melee distance until then.
		/// </summary>
		void missileHeatupProc()
		{
			if(missileOverheat > 0)
			{
				missileShootedCount++;
				if(missileShootedCount >= missileOverheat)
				{
					isMissileOverheated = true;
					missileNextShootTime = Time.time + missileCooldownTime;
					missileShootedCount = 0;
					missileOverheatedAttackDistanceSwap(true);
				}
			}
		}

		/// <summary>
		/// Exchanges whole parameter sets; the normal set is stored again each time an overheat
		/// starts.
		/// </summary>
		void missileOverheatedAttackDistanceSwap(bool isOverheat)
		{
			if(missileOverheat > 0)
			{
				if(isOverheat)
				{
					defaultAttackDistance = stats.attackDistance;
					stats.attackDistance = missileMeleeAttackDistance;
				}
				else
				{
					stats.attackDistance = defaultAttackDistance;
				}
			}
		}

		bool checkMissileCooldown()
		{
			return Time.time > missileNextShootTime;
		}

		/// <summary>
		/// Restores normal range once the cooldown has passed.
		/// </summary>
		void updateMissileOverheat()
		{
			if(missileOverheat > 0 && isMissileOverheated && checkMissileCooldown())
			{
				missileOverheatedAttackDistanceSwap(false);
				isMissileOverheated = false;
			}
		}

		/// <summary>
		/// Every teleportingMissileCount missiles, the enemy teleports near its target.
		/// </summary>
		void teleportProc()
		{
			if(_target != null && teleportingMissileCount > 0 && teleportDistance > 0f)
			{
				teleportMissileCount++;
				if(teleportMissileCount >= teleportingMissileCount)
				{
					teleportMissileCount = 0;
					doRandomTeleport();
				}
			}
		}

		/// <summary>
		/// Teleports to a random offset around the target, sized from half of teleportDistance.
		/// </summary>
		void doRandomTeleport()
		{
			Vector2 amp = Mathfx.RandomOnUnitCircle2D(teleportDistance / 2f);
			Vector2 targetPos = (Vector2)_target.transform.position + amp;
			transform.position = targetPos;
		}

		/// <summary>
		/// A hidden marker at home becomes the target, so pathing and distance checks work the same
		/// as for a real target.
		/// </summary>
		void doBackToHome()
		{
			isBackToHome = true;
			GameObject obj = new GameObject(homeTargetName);
			obj.hideFlags = HideFlags.HideAndDontSave;
			obj.transform.parent = transform.parent;
			obj.transform.position = new Vector3(homePosition.x,homePosition.y);
			_target = obj;
			AIPathFindingEnable(_target);
		}

		void backToHomeUpdate()
		{
			if(_target != null)
			{
				int distState = checkTargetDistance();
				// Arrival means the marker is within attack distance; the marker is destroyed and
				// the mine timer restarts.
				if(distState > 0)
				{
					if(_target.name == homeTargetName)
						Destroy(_target);
					_target = null;
					isAttack = false;
					isBackToHome = false;
					resetMine();
				}
				else if(!isChicken)
				{
					if(aiPath)
					{
						// Non-chickens outrun the player on the way home; chickens keep their own
						// speed.
						aiPath.speed = PlayerController.instance.stats.speed.mathTotal() * retreatSpeedAmp;
					}
				}
			}
			else
			{
				isBackToHome = false;
			}
		}

		void targetDetection()
		{
			if(_target == null)
			{
				// Scans at most every 0.1 s, and never while returning, fleeing or dashing.
				if(!isBackToHome && !isRunawaying && !isDashAttacking && Time.time > nextDetectTime)
				{
					nextDetectTime = Time.time + detectTimeMin;
					// Only objects tagged "Enemy", or those forced to, look for players on their
					// own.
					if(isForceTargetingForNPC || tag == "Enemy")
					{
						_target = CommonHelper.detectTarget((Vector2)transform.position, stats.viewRadius.mathTotal(),CommonHelper.getPlayerLayerMask());
						if(_target != null && PlayerController.instance != null && _target == PlayerController.instance.gameObject && !checkPlayerLive())
						{
							_target = null;
						}

						AIPathFindingEnable(_target);

						if(_target != null)
						{
							// Each new target counts as a new battle.
							onStartBattle();
						}
					}
				}
			}
		}

		/// <summary>
		/// Orange marks view radius; blue marks territory, centered on home during play and on the
		/// current position in the editor.
		/// </summary>
		void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color32(255, 160, 0, 100);
			Gizmos.DrawWireSphere(transform.position, stats.viewRadius.mathTotal());
			if(stats.territoryRadius.mathTotal() > 0f)
			{
				Gizmos.color = new Color32(0, 160, 255, 100);
				Gizmos.DrawWireSphere(!Application.isPlaying ? transform.position: new Vector3(homePosition.x, homePosition.y), stats.territoryRadius.mathTotal());
			}
			Gizmos.color = Color.white;
		}

		/// <summary>
		/// Trigger colliders stay on so trigger checks keep working during a leap.
		/// </summary>
		void setEnableCollider2D(bool isEnable)
		{
			Collider2D[] colliders = GetComponents<Collider2D>();
			foreach(Collider2D col in colliders)
			{
				if(!col.isTrigger)
				{
					col.enabled = isEnable;
				}
			}
		}

		/// <summary>
		/// Returns null when there is no non-trigger circle collider.
		/// </summary>
		CircleCollider2D getCircleCollider2D()
		{
			CircleCollider2D result = null;
			CircleCollider2D[] colliders = GetComponents<CircleCollider2D>();
			foreach(CircleCollider2D col in colliders)
			{
				if(!col.isTrigger)
				{
					result = col;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Passing null stops chasing. Wall-through enemies never use the path agent; they turn on
		/// isSelfMove for selfMoveProc instead.
		/// </summary>
		public void AIPathFindingEnable(GameObject target)
		{
			if(!isWallThrough && aiPath != null)
			{
				if(target != null)
				{
					aiPath.speed = stats.speed.mathTotal();
					aiPath.target = target.transform;
					aiPath.canMove = true;
					aiPath.canSearch = true;
				}
				else
				{
					// The agent is stopped only if it had a target, so a wander walk without one
					// keeps moving.
					if(aiPath.target != null)
					{
						aiPath.canMove = false;
						aiPath.target = null;
					}
					aiPath.canSearch = false;
				}
			}
			else
			{
				isSelfMove = target != null;
				if(aiPath != null)
				{
					aiPath.speed = stats.speed.mathTotal();
					aiPath.target = null;
					aiPath.canSearch = false;
					// An active wander walk keeps moving.
					if(!isWandering)
					{
						aiPath.canMove = false;
					}
				}
			}
		}

		bool checkPlayerLive()
		{
			return PlayerController.instance != null && !PlayerController.instance.stats.isDead;
		}

		/// <summary>
		/// Strict comparison: being exactly at the given distance counts as out of range.
		/// </summary>
		bool checkOtherDistance(EnemyController other,float distance)
		{
			float dist = Vector2.Distance((Vector2)transform.position,(Vector2)other.transform.position);
			return dist < distance;
		}

		void setEnableVibrationForce(bool isEnable)
		{
			VibrationForceForEnemy vibe = GetComponent<VibrationForceForEnemy>();
			if(vibe != null)
			{
				vibe.setEnableVibrationForce(isEnable);
			}
		}
		
		void resetMine()
		{
			mineNextSootTime = Time.time + mineStartDelay;
		}
		
		void setNextMineTime()
		{
			mineNextSootTime = Time.time + mineCooldownTime;
		}

		/// <summary>
		/// Arms a mine when the target is within mineShootDistance (under the same 65% rule) and
		/// the cooldown has passed; targetUpdate then enters the attack state.
		/// </summary>
		void updateMineProc()
		{
			if(minePrefab == null) return;

			if(_target != null && !isBackToHome && !isMineShooting)
			{
				int distState = checkTargetDistance(mineShootDistance);//地雷を出し始める為に距離調べる
				if(distState > 0 && Time.time > mineNextSootTime)
				{
					isMineShooting = true;
				}
			}
		}

		/// <summary>
		/// Clears the armed flag before placing, so each armed mine is placed once, then starts the
		/// cooldown.
		/// </summary>
		void doMineShoot()
		{
			isMineShooting = false;
			switch(mineSetPosition)
			{
				case MineSetPosition.Me:
					doInstantiateMine(transform.position);
					break;
				default:
					if(_target != null)
					{
						doInstantiateMine(_target.transform.position);
					}
					break;
			}

			setNextMineTime();
		}

		/// <summary>
		/// Mines share the enemy's parent and get its stats as owner.
		/// </summary>
		void doInstantiateMine(Vector2 pos)
		{
			attackVibratoProc();
			
			GameObject go = Instantiate(minePrefab,transform.parent);
			go.transform.position = pos;
			MineController mc = go.GetComponent<MineController>();
			mc.ownerStats = stats;
		}
	}
}
