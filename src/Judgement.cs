/*
 * Resolves attacks by reducing a defender's vitality charge. The stat-based Judge rolls evasion
 * and critical hits, then subtracts defense. On direct hits it also applies leech to the attacker
 * and reflects damage back onto it. The fixed-damage Judge applies a raw amount. For a living
 * defender, both raise OnJudgeEvent and report whether this call killed it.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
	//--------------------------------
	// 攻撃判定（命中・ダメージ・吸収・反射）
	//----------
	public static class Judgement
	{
		private const float percent = 100f;
		private const float criticalAmp = 2f;		// クリティカル時のダメージ倍率
		private const float minDamage = 1f;			// 命中時の最低ダメージ

		// (attacker, defander) 判定のたびに
		public static event Action<CommonStats, CommonStats> OnJudgeEvent;
		// (attacker, defander) 反射ダメージで攻撃側が倒れたとき
		public static event Action<CommonStats, CommonStats> OnReflectKillingEvent;

		/// <summary>
		/// 直接攻撃（吸収・反射あり）
		/// </summary>
		/// <returns>defenderを倒したか、expは得る経験値</returns>
		public static bool Judge(CommonStats attacker, CommonStats defender, bool isSpecial, out long exp)
		{
			return Judge(attacker, defender, isSpecial, true, out exp);
		}

		/// <summary>
		/// ステータス同士の攻撃判定
		/// isSpecial: 特技（回避されない）
		/// isDirect: 直接の攻撃（false:弾・地雷・連続ヒットなど、吸収と反射なし）
		/// </summary>
		public static bool Judge(CommonStats attacker, CommonStats defender, bool isSpecial, bool isDirect, out long exp)
		{
			exp = 0;
			if (!CommonStats.checkLive(defender))
			{
				return false;
			}

			bool isKill = false;
			// Miss chance is the dexterity gap in percent, clamped to 0..1, e.g. defender 30 vs
			// attacker 10 gives 0.2. Specials skip the roll.
			float evade = Mathf.Clamp01((defender.dexterity.mathTotal() - attacker.dexterity.mathTotal()) / percent);
			if (isSpecial || UnityEngine.Random.value >= evade)
			{
				float damage = attacker.damage.mathTotal() + attacker.strength.mathTotal();
				if (UnityEngine.Random.value < attacker.luck.mathTotal() / percent)
				{
					damage *= criticalAmp;
				}
				// Defense is subtracted after critical doubling, with at least 1 on a hit. For
				// example, 12 + 8 = 20, doubled to 40, minus defense 15 leaves 25.
				damage = Mathf.Max(minDamage, damage - defender.defense.mathTotal());

				// taken is the charge actually removed, so leech and reflect scale with it rather
				// than with the computed damage.
				float taken = doDamage(defender, damage);
				isKill = !CommonStats.checkLive(defender);

				if (isDirect)
				{
					// 吸収
					float leech = attacker.leech.mathTotal();
					if (leech > 0f && CommonStats.checkLive(attacker))
					{
						attacker.vitality.diffCharged(taken * leech / percent);
					}
					// 反射
					float reflect = defender.reflect.mathTotal();
					if (reflect > 0f && CommonStats.checkLive(attacker))
					{
						// Reflected damage is not reduced by the attacker's defense.
						doDamage(attacker, taken * reflect / percent);
						if (!CommonStats.checkLive(attacker) && OnReflectKillingEvent != null)
						{
							OnReflectKillingEvent(attacker, defender);
						}
					}
				}
			}

			// Fires on misses too, after all HP changes.
			if (OnJudgeEvent != null)
			{
				OnJudgeEvent(attacker, defender);
			}
			if (isKill)
			{
				// exp holds the defender's experience value only when this hit killed it.
				exp = defender.experience.read();
			}
			return isKill;
		}

		/// <summary>
		/// 固定ダメージ（トラップ・弾・地雷）
		/// </summary>
		public static bool Judge(CommonStats defender, DamageBase damageSet)
		{
			return Judge(defender, damageSet.mathDamage());
		}

		/// <summary>
		/// 固定ダメージ、ステータスによる増減なし
		/// </summary>
		public static bool Judge(CommonStats defender, float damage)
		{
			if (!CommonStats.checkLive(defender))
			{
				return false;
			}
			doDamage(defender, damage);
			bool isKill = !CommonStats.checkLive(defender);
			if (OnJudgeEvent != null)
			{
				// Listeners receive null as the attacker here.
				OnJudgeEvent(null, defender);
			}
			return isKill;
		}

		// HPを減らし、実際に減った量を返す
		static float doDamage(CommonStats target, float damage)
		{
			float old = target.vitality.getCharged();
			target.vitality.diffCharged(-damage);
			return old - target.vitality.getCharged();
		}
	}
}
