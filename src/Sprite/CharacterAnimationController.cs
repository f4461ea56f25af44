/*
 * Shows at most one child SpriteAnimation, chosen from animationSets by the current State and
 * DirectionState, and forwards its frame events. Awake gathers each distinct animation, records
 * its local position, subscribes to its events and hides it, then selects the one for the current
 * state and direction. Later changes to state or directionState swap the visible child. attackTime
 * and spriteOffset go to the current animation at once and to each newly chosen one. Events from
 * non-current animations are dropped.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// キャラクターのアニメーション切り替え
    /// 状態ごと・向きごとの SpriteAnimation（子オブジェクト）を一つだけ表示し、
    /// 攻撃のキーフレームなどのイベントを中継する
    /// </summary>
    [DisallowMultipleComponent]
    public class CharacterAnimationController : MonoBehaviour
    {
        public enum State
        {
            Blank,
            Idle,
            Walk,
            Move,
            Attack,
            Special,
            SpecialMove,
        }

        /// <summary>
        /// クォータービューの4方向 (Up = 左上, Left = 左下, Down = 右下, Right = 右上。Mathfx.characterDirection / VectorToDir4 と同じ)
        /// </summary>
        public enum DirectionState
        {
            Up,
            Left,
            Down,
            Right,
        }

        [Serializable]
        public class AnimationSet
        {
            public State state;
            /// <summary>
            /// DirectionState の順 (Up, Left, Down, Right)
            /// </summary>
            public SpriteAnimation[] directions = new SpriteAnimation[4];
        }

        /// <summary>
        /// 状態ごとのアニメーション、無い状態の時は先頭のセットを使う
        /// </summary>
        public AnimationSet[] animationSets;

        [SerializeField]
        private State _state = State.Blank;
        [SerializeField]
        private DirectionState _directionState = DirectionState.Down;
        private float _attackTime;
        private Vector2 _spriteOffset;

        private SpriteAnimation current;
        private SpriteAnimation[] allAnimations;
        private Vector3[] defaultLocalPositions;

        public event EventHandler attackStartFrame;
        public event EventHandler attackKeyFrame;
        public event EventHandler attackLastFrame;

        public State state
        {
            get { return _state; }
            set
            {
                // Only a real change triggers a lookup, and a change that maps to the same child
                // still leaves it untouched.
                if (_state != value)
                {
                    _state = value;
                    updateAnimation();
                }
            }
        }

        public DirectionState directionState
        {
            get { return _directionState; }
            set
            {
                if (_directionState != value)
                {
                    _directionState = value;
                    updateAnimation();
                }
            }
        }

        /// <summary>
        /// 攻撃1回分の時間（秒）、キーフレームを持つアニメーションをこの時間で再生する
        /// </summary>
        public float attackTime
        {
            get { return _attackTime; }
            set
            {
                _attackTime = value;
                // Affects the current animation only if it has key frames; animations chosen later
                // get the value in updateAnimation.
                applyAttackTime(current);
            }
        }

        /// <summary>
        /// 表示位置のオフセット（ジャンプの高さなど）
        /// </summary>
        public Vector2 spriteOffset
        {
            get { return _spriteOffset; }
            set
            {
                _spriteOffset = value;
                applySpriteOffset(current);
            }
        }

        private void Awake()
        {
            var all = getAllAnimations();
            allAnimations = all;
            defaultLocalPositions = new Vector3[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                // Base positions share indices with allAnimations, so applySpriteOffset adds the
                // offset to the original spot instead of piling it up.
                defaultLocalPositions[i] = all[i].transform.localPosition;
                all[i].StartFrame += onStartFrame;
                all[i].KeyFrame += onKeyFrame;
                all[i].LastFrame += onLastFrame;
                // All start hidden so only the one picked by updateAnimation is visible.
                all[i].gameObject.SetActive(false);
            }
            updateAnimation();
        }

        /// <summary>
        /// 現在の状態と向きのアニメーションに切り替える
        /// </summary>
        private void updateAnimation()
        {
            if (allAnimations == null)
            {
                return;     // Awake前
            }
            var next = findAnimation(_state, _directionState);
            // Several states can share one animation, e.g. through the fallback set, and then
            // nothing changes.
            if (next == current)
            {
                return;
            }
            var old = current;
            current = next;
            if (next != null)
            {
                // Timing and offset are applied before the child is activated.
                applyAttackTime(next);
                applySpriteOffset(next);
                next.gameObject.SetActive(true);
                // 同じ状態で向きだけ変わったときは再生位置を引き継ぐ
                if (old != null && findSet(_state) != null && Array.IndexOf(findSet(_state).directions, old) >= 0)
                {
                    next.copyCtrlParamFromSpriteAnimation(old);
                }
            }
            if (old != null)
            {
                // The old child is hidden only after the new one is shown and has copied its
                // playback position.
                old.gameObject.SetActive(false);
            }
        }

        private AnimationSet findSet(State state)
        {
            if (animationSets == null || animationSets.Length == 0)
            {
                return null;
            }
            foreach (var set in animationSets)
            {
                if (set.state == state)
                {
                    return set;
                }
            }
            // An unknown state falls back to the first set, e.g. Special with no Special set plays
            // the first set's animations.
            return animationSets[0];
        }

        private SpriteAnimation findAnimation(State state, DirectionState dir)
        {
            var set = findSet(state);
            // A missing set or too short a direction array yields null, which hides the current
            // child and shows none.
            if (set == null || set.directions == null || set.directions.Length <= (int)dir)
            {
                return null;
            }
            return set.directions[(int)dir];
        }

        private SpriteAnimation[] getAllAnimations()
        {
            var list = new System.Collections.Generic.List<SpriteAnimation>();
            if (animationSets != null)
            {
                foreach (var set in animationSets)
                {
                    foreach (var anim in set.directions)
                    {
                        // Animations shared between sets or directions are listed once, so each is
                        // subscribed and hidden once.
                        if (anim != null && !list.Contains(anim))
                        {
                            list.Add(anim);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        private void applyAttackTime(SpriteAnimation anim)
        {
            // Only animations with key frames get their total time set; the others keep their own
            // timing.
            if (anim != null && anim.getKeyCount() > 0)
            {
                anim.totalTime = _attackTime;
            }
        }

        private void applySpriteOffset(SpriteAnimation anim)
        {
            if (anim != null)
            {
                // The offset is added to the position recorded in Awake, e.g. base (0, 0.5) with
                // offset (0, 1) gives (0, 1.5).
                int index = Array.IndexOf(allAnimations, anim);
                anim.transform.localPosition = defaultLocalPositions[index] + (Vector3)_spriteOffset;
            }
        }

        // 開始・終了は攻撃（キーフレームを持つ）アニメーションのものだけ中継する
        private void onStartFrame(object sender, EventArgs e)
        {
            if (sender == (object)current && current.getKeyCount() > 0 && attackStartFrame != null) attackStartFrame(this, e);
        }

        private void onKeyFrame(object sender, EventArgs e)
        {
            // Key frame events pass for any current animation, unlike start and last frame events.
            if (sender == (object)current && attackKeyFrame != null) attackKeyFrame(this, e);
        }

        private void onLastFrame(object sender, EventArgs e)
        {
            if (sender == (object)current && current.getKeyCount() > 0 && attackLastFrame != null) attackLastFrame(this, e);
        }

        /// <summary>
        /// 現在のアニメーションの攻撃キーフレーム数
        /// </summary>
        public int getAttackKeyFrameCount()
        {
            return current != null ? current.getKeyCount() : 0;
        }

        /// <summary>
        /// 攻撃開始からキーフレームまでの時間（秒）、attackTime による速度調整込み
        /// </summary>
        public float getAttackKeyFrameTime()
        {
            if (current == null)
            {
                return 0f;
            }
            // normalTime sums each frame's custom time or the common frame time, giving the
            // unscaled length.
            float normalTime = 0f;
            foreach (var dataSet in current.spriteList)
            {
                normalTime += dataSet.isUseCustomTime ? dataSet.time : current.commonFrameTime;
            }
            // Scales only when totalTime shortens the animation. For example, 10 frames of 0.1 s
            // (1 s) with totalTime 0.5 give 0.5, while a longer totalTime leaves 1.
            float adjust = (current.totalTime > 0f && normalTime > current.totalTime) ? current.totalTime / normalTime : 1f;
            // The key frame time from SpriteAnimation is multiplied by its speed and this factor.
            return current.mathAttackKeyFrameTime() * current.speed * adjust;
        }

        /// <summary>
        /// 現在のスプライトの大きさと、ルートから見た中心のオフセット
        /// </summary>
        public void getSizeAndOffset(out Rect size, out Vector2 offset)
        {
            if (current != null)
            {
                size = current.sizeRect;
                // The offset includes spriteOffset, since it is read from the current local
                // position.
                offset = (Vector2)current.transform.localPosition + current.pivotOffset;
            }
            else
            {
                size = new Rect();
                offset = Vector2.zero;
            }
        }

        public static DirectionState VectorToDirectionState(Vector2 dir, DirectionState zeroDir = DirectionState.Down)
        {
            // The result is cast straight to DirectionState, so the enum order must stay in line
            // with the integers VectorToDir4 returns.
            return (DirectionState)Mathfx.VectorToDir4(dir, (int)zeroDir);
        }
    }
}
