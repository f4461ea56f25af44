/*
 * Trap component. Awake builds its own CommonStats from the tick damage bounds, with vitality and
 * defense set to int.MaxValue. Each time an object on the Player layer enters its trigger, it runs
 * Judgement.Judge once, with the trap's stats first and the player's stats second. FixedUpdate
 * turns its animation to face the direction it has moved.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class TrapController : MonoBehaviour
    {
        private CommonStats stats;

        /// <summary>
        /// 回復またはダメージの時間間隔（秒）
        /// </summary>
        public float damageTickTime = 1.0f / 15;

        /// <summary>
        /// ダメージ量（下限）
        /// </summary>
        public int tickDamageLow  = 1;
        /// <summary>
        /// ダメージ量（上限）
        /// </summary>
        public int tickDamageHigh = 1;

		/// <summary>
		/// 前居た座標
		/// </summary>
		private Vector3 oldPosition = Vector3.zero;


        private void Awake()
        {
			this.oldPosition = transform.position;

            this.stats = new CommonStats();

            // The bounds are copied once here, so changing tickDamageLow or tickDamageHigh after
            // Awake does not change the stats.
            this.stats.damage_low_init  = this.tickDamageLow;
            this.stats.damage_high_init = this.tickDamageHigh;

            this.stats.vitality_init = int.MaxValue;
            this.stats.defense_init  = int.MaxValue;

            this.stats.init(gameObject);
        }

        private void FixedUpdate()
        {
			this.updateSprite();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if( collision.gameObject.layer == LayerMask.NameToLayer("Player") )
            {
                long exp;
                // Runs once per entry, not while the player stays inside; the exp output is
                // discarded.
                Judgement.Judge(this.stats, PlayerController.instance.stats, false, out exp);
            }
        }


        private void updateSprite()
        {
			// ----- 移動方向に向きを合わせる -----
            if( transform.position != oldPosition )
            {
                CharacterAnimationController anim = GetComponent<CharacterAnimationController>();
                int dir = Mathfx.VectorToDir4((transform.position - oldPosition).normalized, (int)CharacterAnimationController.DirectionState.Right);
                anim.directionState = (CharacterAnimationController.DirectionState)System.Enum.ToObject(typeof(CharacterAnimationController.DirectionState), dir);


				oldPosition = transform.position;
            }
        }


    } /* class */
} /* namespace */
