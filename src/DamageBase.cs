/*
 * Fixed damage range for hits without attacker stats; mathDamage draws a float between damageLow
 * and damageHigh.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	//--------------------------------
	// 固定ダメージ値（トラップ・地雷・弾がステータスを使わないとき）
	//----------
	[System.Serializable]
	public class DamageBase
	{
		public float damageLow;		// ダメージ（下限）
		public float damageHigh;	// ダメージ（上限）

		public float mathDamage()
		{
			return Random.Range(damageLow, damageHigh);
		}
	}
}
