/*
 * Holds the stat block shared by players, enemies, traps and turrets. init turns the inspector's
 * *_init values into FloatParameterSet objects, each linked to this block's experience and kill
 * counters. Experience, gold and kill are kept as EncedLong. Judgement reads the built parameters
 * and the experience value. checkLive combines the dead flag with the remaining vitality charge.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	//--------------------------------
	// キャラクター共通ステータス（プレイヤー・敵・トラップ・タレット）
	// インスペクターの *_init 値から init() で FloatParameterSet を組み立てる
	//----------
	[System.Serializable]
	public class CommonStats
	{
		// 元のTriglavは30fps基準（攻撃時間はフレーム数、速度は1フレームあたりの移動量）
		public static float triglavFixedTime = 1f / 30f;
		/// <summary>
		/// Multiplying per-frame speed by 30 gives per-second speed, e.g. 0.1 per frame becomes 3
		/// units per second.
		/// </summary>
		public static float dTriglavSpeed = 30f;		// 1フレームあたりの量 → 1秒あたりの量

		public string dispName = string.Empty;
		public string dispName_jp = string.Empty;

		[Header("初期値")]
		public float damage_low_init;
		public float damage_high_init;
		public float strength_init;
		public float defense_init;
		public float dexterity_init;
		public float vitality_init = 100f;			// 最大HP
		[Tooltip("攻撃1回の時間（30fpsのフレーム数）")]
		public float attackTime_init = 30f;
		public float attackDistance_init;
		[Tooltip("移動速度（1フレームあたり、dTriglavSpeed倍して使う）")]
		public float speed_init;
		[Tooltip("特技のチャージ時間（秒）")]
		public float special_init;
		public float specialAtkDistAmp_init = 1f;
		[Tooltip("全回復までの秒数、0で自然回復なし、負で減少")]
		public float healSpeed_init;
		public float viewRadius_init;
		[Tooltip("0以下でテリトリー無し")]
		public float territoryRadius_init;
		[Tooltip("与ダメージの吸収率（%）")]
		public float leech_init;
		[Tooltip("被ダメージの反射率（%）")]
		public float reflect_init;
		[Tooltip("クリティカル率（%）")]
		public float luck_init;
		[Tooltip("倒した相手が得る経験値")]
		public long experience_init;

		/// <summary>
		/// Set by init to the GameObject these stats belong to.
		/// </summary>
		[HideInInspector] public GameObject owner;
		[HideInInspector] public bool isDead;
		[HideInInspector] public float playTime;

		public EncedLong experience = new EncedLong(0);
		public EncedLong gold = new EncedLong(0);
		public EncedLong kill = new EncedLong(0);

		[HideInInspector] public FloatParameterSet damage = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet strength = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet defense = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet dexterity = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet vitality = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet attackTime = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet attackDistance = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet speed = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet special = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet specialAtkDistAmp = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet healSpeed = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet viewRadius = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet territoryRadius = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet leech = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet reflect = new FloatParameterSet();
		[HideInInspector] public FloatParameterSet luck = new FloatParameterSet();

		/// <summary>
		/// 初期化、インスペクターの初期値からパラメーターを作る
		/// (クラスごとの値はそれぞれのプレイヤープレハブの初期値が持つ)
		/// </summary>
		public void init(GameObject owner, Universe.PlayerClass playerClass = Universe.PlayerClass.Sword)
		{
			// Re-running init clears isDead and replaces every parameter set with a new object.
			// Any reference held to an old set no longer follows these stats.
			this.owner = owner;
			isDead = false;

			damage = makeParam(damage_low_init);
			// The spread high − low is passed as the random part, e.g. low 5 and high 12 give 7.
			damage.addBaseAddRandom(damage_high_init - damage_low_init);	// 下限～上限の乱数
			strength = makeParam(strength_init);
			defense = makeParam(defense_init);
			dexterity = makeParam(dexterity_init);
			vitality = makeParam(vitality_init);
			attackTime = makeParam(attackTime_init);
			attackDistance = makeParam(attackDistance_init);
			// Only speed is converted here; attackTime stays in 30 fps frames.
			speed = makeParam(speed_init * dTriglavSpeed);
			special = makeParam(special_init);
			specialAtkDistAmp = makeParam(specialAtkDistAmp_init);
			healSpeed = makeParam(healSpeed_init);
			viewRadius = makeParam(viewRadius_init);
			territoryRadius = makeParam(territoryRadius_init);
			leech = makeParam(leech_init);
			reflect = makeParam(reflect_init);
			luck = makeParam(luck_init);

			// Experience is set to the inspector value, which Judgement reports as exp when this
			// character is killed.
			experience.write(experience_init);
		}

		// 経験値・撃破数ベースの加算(addBasedOnExpAdd/addBasedOnKillAdd)のため参照をもたせる
		FloatParameterSet makeParam(float n_)
		{
			var param = new FloatParameterSet(n_);
			param.expInst = experience;
			param.killInst = kill;
			return param;
		}

		/// <summary>
		/// 生きているか
		/// </summary>
		public static bool checkLive(CommonStats stats)
		{
			// Null stats count as dead; otherwise being alive needs the flag clear and a positive
			// vitality charge.
			return stats != null && !stats.isDead && stats.vitality.getCharge() > 0f;
		}
	}
}
