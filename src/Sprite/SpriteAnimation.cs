/*
 * Frame-by-frame sprite animator driven from FixedUpdate. On each step, once Time.time passes the
 * end of the current frame, it shows the next spriteList entry on a UI Image, or on a
 * SpriteRenderer if there is no Image, and raises the StartFrame, KeyFrame and LastFrame events.
 * It then schedules the next change from the frame's time. Public fields control looping,
 * stretching to totalTime, pausing, freezing on the last frame and self-destruction. The state
 * shared between calls is nextIndex, currentEndTime, loopCount and isEnd.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public partial class SpriteAnimation : MonoBehaviour
    {
        /// <summary>
        /// One frame: the sprite to show, whether it raises KeyFrame, and its own display time,
        /// used instead of commonFrameTime when isUseCustomTime is set.
        /// </summary>
        [Serializable]
        public class SpriteAnimationDataSet
        {
            public Sprite sprite;

            /// <summary>
            /// キーフレームかどうか
            /// </summary>
            public bool isKey;
            /// <summary>
            /// 個別時間設定を使用するかどうか
            /// </summary>
            public bool isUseCustomTime;
            /// <summary>
            /// 個別時間
            /// </summary>
            public float time;
        }


        /// <summary>
        /// Seconds per frame for entries with no custom time, before speed is applied.
        /// </summary>
        public float commonFrameTime;
        /// <summary>
        /// 0: ループ時は永遠,、1以上: 回数指定
        /// </summary>
        public int loop;

        /// <summary>
        /// ポーズ状態かどうか
        /// </summary>
        public bool isPause;
        /// <summary>
        /// 自身を破棄するかどうか
        /// </summary>
        public bool isSelfDestroy;

        /// <summary>
        /// リサイズを行わないかどうか
        /// </summary>
        public bool isNoneRisize;

        /// <summary>
        /// 自動的に巻き戻しを行うかどうか
        /// </summary>
        public bool isAutoRewind;

        /// <summary>
        /// カレントスプライトの矩形領域
        /// </summary>
        public Rect sizeRect = new Rect();
        /// <summary>
        /// カレントスプライトのピボットオフセット
        /// </summary>
        public Vector2 pivotOffset = new Vector2();

        /// <summary>
        /// アニメーションの再生時間（0以下で無効）
        /// </summary>
        public float totalTime;

        public SpriteAnimationDataSet[] spriteList;

        private Image image = null;
        private SpriteRenderer spriteRenderer = null;

        /// <summary>
        /// カラー
        /// </summary>
        public Color color = Color.white;

        /// <summary>
        /// アニメーション速度
        /// </summary>
        public float speed = 1.0f;
        /// <summary>
        /// totalTimeに合わせるための速度調整（0～1）
        /// </summary>
        private float speedFortotalTimeAdjust = 1.0f;

        /// <summary>
        /// ループカウント
        /// </summary>
        private int loopCount;
        /// <summary>
        /// 次のインデックス
        /// </summary>
        private int nextIndex = 0;

        /// <summary>
        /// Time.time at which the frame on screen ends; 0 makes the next update switch frames at
        /// once.
        /// </summary>
        private float currentEndTime = 0.0f;

        /// <summary>
        /// Set once the loop count is used up; FixedUpdate then stops advancing, and only init
        /// clears it.
        /// </summary>
        private bool isEnd = false;

        /// <summary>
        /// 通常状態のアニメーションの再生時間
        /// </summary>
        private float normalAnimationTotalTime = 0.0f;
        /// <summary>
        /// Extra wait added after the last frame so that a stretched animation fills totalTime.
        /// </summary>
        private float lastWaitTime = 0.0f;

        public event System.EventHandler KeyFrame;

        private void onKeyFrame()
        {
            if( KeyFrame != null )
            {
                KeyFrame(this, System.EventArgs.Empty);
            }
        }

        public event EventHandler StartFrame;

        private void onStartFrame()
        {
            if( StartFrame != null )
            {
                StartFrame(this, System.EventArgs.Empty);
            }
        }

        public event EventHandler LastFrame;

        private void onLastFrame()
        {
            if( LastFrame != null )
            {
                LastFrame(this, System.EventArgs.Empty);
            }
        }


        /// <summary>
        /// The renderer is chosen first so that init and the first doUpdateSprite can draw frame 0
        /// before the first physics step; an Image wins if both exist.
        /// </summary>
        private void Awake()
        {
            this.image = gameObject.GetComponent<Image>();
            if( this.image == null )
            {
                this.spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            }

            this.init();
            this.doUpdateSprite();
        }

        private void Start()
		{
            // Sums the unscaled frame times; doUpdateSprite compares this with totalTime to get
            // the stretch factor and the extra wait.
            this.normalAnimationTotalTime = this.mathAnimationTotalTime();
		}

        /// <summary>
        /// Paused or ended animations stop here. An ended self-destroying one waits out
        /// currentEndTime, which includes the final frame and lastWaitTime, before destroying its
        /// object.
        /// </summary>
        private void FixedUpdate()
        {
			if( isPause || ( isEnd && !isSelfDestroy ) )
			{
			    return;
			}

            if( this.isEnd && this.isSelfDestroy )
            {
                if( Time.time >= this.currentEndTime )
                {
                    Destroy(gameObject);
                }
                return;
            }


            
            
			this.doUpdateSprite();
        }

        private void OnEnable() {
        }

        /// <summary>
        /// Resets playback on disable. doUpdateSprite draws frame 0 if the current frame's time is
        /// up, and the second restert puts nextIndex back to 0 and loopCount to 1, so playback
        /// starts from the beginning when the object is enabled again.
        /// </summary>
        private void OnDisable()
        {
            this.restert();
            this.doUpdateSprite();

            this.restert();
        }

        /// <summary>
        /// Drops the KeyFrame and LastFrame subscribers when the component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            this.KeyFrame = null;
            this.LastFrame = null;
        }


        /// <summary>
        /// Extends the frame on screen; for example, a frame ending at 2.0 with holdTime 0.5 now
        /// ends at 2.5.
        /// </summary>
        public void holdCurrentFrame(float holdTime)
        {
            this.currentEndTime += holdTime;
        }

        /// <summary>
        /// The jump happens on the next update, because an end time of 0 has always passed. index
        /// must be within spriteList, since doUpdateSprite indexes the list directly.
        /// </summary>
        public void setForceFrameIndex(int index)
        {
            this.nextIndex      = index;
            this.currentEndTime = 0.0f;
        }


        private void doUpdateSprite()
        {
			// Example with five 0.1 s frames (total 0.5): totalTime 0.25 gives a factor of 0.5 and
			// no extra wait, while totalTime 0.8 gives a factor of 1 and 0.3 s of extra wait.
			if( totalTime > 0 )
			{
				speedFortotalTimeAdjust = normalAnimationTotalTime > totalTime ? totalTime / normalAnimationTotalTime : 1.0f;
                lastWaitTime = Mathf.Clamp(totalTime - normalAnimationTotalTime, 0.0f, float.MaxValue);
			}

            if( (this.image != null) || (this.spriteRenderer != null) )
            {
                // Advances at most one frame per call, so frames shorter than the physics step are
                // shown late rather than skipped.
                if( Time.time >= this.currentEndTime )
                {
                    SpriteAnimationDataSet dataSet = this.spriteList[this.nextIndex];
                    if( dataSet == null )
                    {
                        // A null entry returns before nextIndex moves, so it stays the next frame
                        // on every later call.
                        return;
                    }

                    Sprite currentSprite = dataSet.sprite;
                    if( currentSprite != null )
                    {
                        if( this.image != null )
                        {
                            this.changeSprite(this.image, dataSet, this.color);
                        }
                        else if( this.spriteRenderer != null )
                        {
                            changeSprite(this.spriteRenderer, currentSprite, this.color);
                        }

                        getSizeRectAndOffset(currentSprite, out this.sizeRect, out this.pivotOffset);
                    }
                    else
                    {
                        if( this.image != null )
                        {
                            // A frame without a sprite keeps the current size, centers the pivot
                            // and draws in clear, acting as a blank frame.
                            this.changeSprite(this.image, null, this.image.rectTransform.sizeDelta, new Vector2(0.5f, 0.5f), Color.clear);
                        }
                        else if( this.spriteRenderer != null )
                        {
                            changeSprite(this.spriteRenderer, null, Color.clear);
                        }
                    }

                    if( dataSet.isKey )
                    {
                        this.onKeyFrame();
                    }
                    
                    // Time = frame time × speed × stretch factor, so a larger speed slows
                    // playback; for example, 0.1 × 2 × 0.5 = 0.1 s.
                    this.currentEndTime = Time.time + (this.mathFrameTime(dataSet) * this.speedFortotalTimeAdjust);

                    if( this.nextIndex == 0 )
                    {
                        this.onStartFrame();
                    }

                    this.nextIndex++;
                    // Reached just after the last frame is shown, so LastFrame fires when that
                    // frame appears, not when it ends.
                    if( this.spriteList.Length <= this.nextIndex )
                    {
                        // loop 0 or less repeats forever. Because loopCount starts at 1, loop 2
                        // rewinds once and ends on the second pass, so loop N plays the list N
                        // times.
                        if( this.loop <= 0 )
                        {
                            rewind();
                            onLastFrame();
                        }
                        else if( this.loopCount < loop )
                        {
                            this.loopCount++;
                            rewind();
                            onLastFrame();
                        }
                        else
                        {
                            // nextIndex is left equal to the list length, so the remaining-time
                            // queries see no frames ahead.
                            this.isEnd = true;
                            this.onLastFrame();
                        }


                        // Added at the end of every pass, so lastWaitTime also pads each loop, not
                        // only the last one.
                        this.currentEndTime += this.lastWaitTime;
                    }
                }
            }
        }

        private void changeSprite(Image target, SpriteAnimationDataSet dataSet, Color color)
        {
            // Sizes the Image to the sprite's pixel rect and turns the pixel pivot into a 0–1
            // pivot; for example, a 32×48 sprite pivoted at (16, 0) gets pivot (0.5, 0).
            this.changeSprite(
                target, dataSet.sprite,
                new Vector2(dataSet.sprite.rect.width, dataSet.sprite.rect.height),
                new Vector2(dataSet.sprite.pivot.x / dataSet.sprite.rect.width, dataSet.sprite.pivot.y / dataSet.sprite.rect.height),
                color
            );
        }
        private void changeSprite(Image target, Sprite sprite, Vector2 sizeDelta, Vector2 pivot, Color color)
        {
            target.sprite = sprite;
            // With isNoneRisize set, the RectTransform keeps its layout size and pivot, and only
            // the sprite and color change.
            if( !isNoneRisize )
            {
                target.rectTransform.sizeDelta = sizeDelta;
                target.rectTransform.pivot     = pivot;
            }

            target.color = color;
        }
        private static void changeSprite(SpriteRenderer target, Sprite sprite, Color color)
        {
            target.sprite = sprite;
            target.color  = color;
        }

        /// <summary>
        /// Takes another animation's position and timing. An index at or past this list's length,
        /// such as a finished source's index, wraps to 0 before the frame is drawn.
        /// </summary>
        public void copyCtrlParamFromSpriteAnimation(SpriteAnimation other)
        {
            other.getCtrlParam(ref this.nextIndex, ref this.currentEndTime);

			if( this.spriteList.Length <= this.nextIndex )
			{
				this.nextIndex = 0;
			}

			this.doUpdateSprite();
        }


        /// <summary>
        /// 初期化処理を行います
        /// </summary>
        private void init()
        {
            // Starts at 1 because the first pass counts as one loop.
            this.loopCount = 1;

            this.rewind();

            this.isEnd = false;
        }

        /// <summary>
        /// 先頭に巻き戻します
        /// </summary>
        public void rewind()
        {
            this.nextIndex = 0;
        }

        /// <summary>
        /// 再スタート処理を行います
        /// </summary>
        public void restert()
        {
            this.init();
        }


        /// <summary>
        /// フレームの表示時間を取得します
        /// </summary>
        /// <param name="dataSet">フレーム情報</param>
        /// <returns>表示時間</returns>
        private float getFrameTime(SpriteAnimationDataSet dataSet)
        {
            return dataSet.isUseCustomTime ? dataSet.time : this.commonFrameTime;
        }

        /// <summary>
        /// Applies speed but not the totalTime stretch factor; the remaining-time queries use this.
        /// </summary>
        private float mathFrameTime(SpriteAnimationDataSet dataSet)
        {
            return this.getFrameTime(dataSet) * this.speed;
        }

        /// <summary>
        /// 通常状態のアニメーションの再生時間を算出する
        /// </summary>
        private float mathAnimationTotalTime()
        {
            float totalTime = 0.0f;

            for( int i = 0; i < this.spriteList.Length; i++ )
            {
                totalTime += this.getFrameTime(this.spriteList[i]);
            }

            return totalTime;
        }

		/// <summary>
		/// 攻撃のキーフレームに到達するまでの再生時間を算出する
		/// </summary>
		public float mathAttackKeyFrameTime()
		{
            // Sums unscaled times up to and including the first key frame. For example, 0.1, 0.1,
            // 0.2 (key), 0.1 gives 0.4; with no key frame the result is the full total.
            float totalTime = 0.0f;

            for( int i = 0; i < this.spriteList.Length; i++ )
            {
                totalTime += this.getFrameTime(this.spriteList[i]);

                if( this.spriteList[i].isKey )
                {
                    break;
                }
            }

            return totalTime;
		}


        /// <summary>
        /// アニメーションの残り再生時間を算出する
        /// </summary>
        public float mathRemainTime()
        {
            float remainTime = 0.0f;

            // Counts the frames not yet shown plus what is left of the current one; lastWaitTime
            // and the stretch factor are not included.
            if( this.nextIndex < this.spriteList.Length )
            {
                for( int i = this.nextIndex; i < this.spriteList.Length; i++ )
                {
                    remainTime += this.mathFrameTime(this.spriteList[i]);
                }
            }

            if( Time.time < this.currentEndTime )
            {
                remainTime += this.currentEndTime - Time.time;
            }

            return remainTime;
        }

        public float getRemainTimeAndKeyFrameCount(out int nextFrameIndex, out int keyCount)
        {
            // nextFrameIndex stays 0 when no frames are left; keyCount counts key frames still
            // ahead, not the one on screen.
            nextFrameIndex = 0;
            keyCount       = 0;

            float remainTime = 0.0f;

            if( this.nextIndex < this.spriteList.Length )
            {
                nextFrameIndex = this.nextIndex;

                for( int i = this.nextIndex; i < this.spriteList.Length; i++ )
                {
                    if( this.spriteList[i].isKey )
                    {
                        keyCount++;
                    }

                    remainTime += this.mathFrameTime(this.spriteList[i]);
                }
            }

            if( Time.time < this.currentEndTime )
            {
                remainTime += this.currentEndTime - Time.time;
            }

            return remainTime;
        }

        public void getCtrlParam(ref int nextIndex, ref float currentEndTime)
        {
            nextIndex      = this.nextIndex;
            currentEndTime = this.currentEndTime;
        }

        public int getKeyCount()
        {
            int count = 0;

            foreach( SpriteAnimationDataSet dataSet in spriteList )
            {
                if( dataSet.isKey )
                {
                    count++;
                }
            }

            return count;
        }

    } /* class */
} /* namespace */
