/*
 * Turns a Button into a press-and-hold control. Holding the pointer for holdDownStartThresholdTime
 * fires a start event, and a progress indicator then fills over holdDoneTime before a done event
 * fires. Releasing during the progress phase, or leaving the button after hold mode has begun,
 * fires an abort instead. Each event is raised both as a C# event and as an inspector UnityEvent.
 * The indicator is drawn through UIRoot or, failing that, LoadSceneController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class UnityEventWithButtonPointerEventData : UnityEvent<Button, PointerEventData> { }
    [Serializable]
    public class UnityEventWithButtonAxeEventData : UnityEvent<Button, AxisEventData> { }
    [Serializable]
    public class UnityEventWithButtonEventData : UnityEvent<Button> { }

    public class UIButtonHoldDownEvent : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, IMoveHandler, IPointerExitHandler
    {
        /// <summary>
        /// Set to the pointer position on press and shifted by each move vector; this is the
        /// position reported for the start event and the progress indicator.
        /// </summary>
        public Vector2 _point = new Vector2();

        //
        // Unityインスペクタ用のEvent
        //
        [SerializeField]
        private UnityEventWithButtonPointerEventData m_onHoldDownStartEvent;
        [SerializeField]
        private UnityEventWithButtonAxeEventData m_onHoldDownMoveEvent;
        [SerializeField]
        private UnityEventWithButtonEventData m_onHoldDownAbortEvent;
        [SerializeField]
        private UnityEventWithButtonEventData m_onHoldDownDoneEvent;
        //
        // c#用のEvent
        //
        public event ButtonOnEventHandler onHoldDownStartEvent;
        public event ButtonOnMoveHandler onHoldDownMoveEvent;
        public event ButtonOnHandler onHoldDownAbortEvent;
        public event ButtonOnHandler onHoldDownDoneEvent;

        private Button _button;
        public bool isVisibleHolddownProgress = true;
        public float holdDownStartThresholdTime = 0.3f;
        public float holdDoneTime = 1.0f;

        /// <summary>
        /// isDown is true from the press until release or abort, and isHoldMode turns true once the
        /// threshold has passed.
        /// </summary>
        private bool isHoldMode = false;
        private bool isDown = false;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }
        // Use this for initialization
        void Start()
        {

        }
        //移動イベント
        public void OnMove(AxisEventData eventData)
        {
            // Movement is always accumulated into _point, but move events are raised only in hold
            // mode.
            _point += eventData.moveVector;
            if (isHoldMode)
            {
                if (onHoldDownMoveEvent != null) onHoldDownMoveEvent(_button, eventData);
                if (m_onHoldDownMoveEvent != null) m_onHoldDownMoveEvent.Invoke(_button, eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _point = eventData.position;
            // Non-interactable buttons never start the hold sequence.
            if(_button.interactable) StartCoroutine(downProc(eventData));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Only clears the flag; the running coroutine sees it on its next frame and either
            // stops quietly or aborts.
            isDown = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Before the threshold, leaving the button does nothing and the wait continues until
            // release.
            if (isHoldMode)
            {
                StopAllCoroutines();
                doSendAbort();
            }
        }

        void doSendAbort()
        {
            isDown = false;
            isHoldMode = false;
            if (onHoldDownAbortEvent != null) onHoldDownAbortEvent(_button);
            if (m_onHoldDownAbortEvent != null) m_onHoldDownAbortEvent.Invoke(_button);
            updateHolddownProgress(Vector2.zero, false, 0);
        }

        IEnumerator downProc(PointerEventData eventData)
        {
            // A press that arrives while the previous one is still marked down cancels that one
            // and starts nothing. The old coroutine then stops quietly, or aborts if it was
            // already in hold mode.
            if (isDown)
            {
                isDown = false;
                isHoldMode = false;
                yield break;
            }

            isHoldMode = false;
            isDown = true;
            // With the defaults, the start event fires 0.3 s after the press and the done event
            // about 1.0 s after that.
            float holdStartTime = Time.time + holdDownStartThresholdTime;
            while (Time.time < holdStartTime)
            {
                yield return null;
                if (!isDown) yield break;
            }
            isHoldMode = true;
            // The event data's position is replaced with the tracked point, which includes any
            // moves made since the press.
            eventData.position = _point;
            if (onHoldDownStartEvent != null) onHoldDownStartEvent(_button, eventData);
            if (m_onHoldDownStartEvent != null) m_onHoldDownStartEvent.Invoke(_button, eventData);

            float holdEndTime = Time.time + holdDoneTime;
            updateHolddownProgress(_point, true, 0);
            while (Time.time < holdEndTime)            {
                yield return null;
                // Progress is the elapsed fraction of holdDoneTime; with 1.0 s in total and 0.25 s
                // left, it is 0.75.
                updateHolddownProgress(_point, true, 1-((holdEndTime - Time.time) / holdDoneTime));
                if (!isDown)
                {
                    doSendAbort();
                    yield break;
                }
            }
            if (onHoldDownDoneEvent != null) onHoldDownDoneEvent(_button);
            if (m_onHoldDownDoneEvent != null) m_onHoldDownDoneEvent.Invoke(_button);
            updateHolddownProgress(_point, false, 0);
        }


        private void updateHolddownProgress(Vector2 position, bool isVisible, float progress)
        {
            // UIRoot is preferred; if neither UIRoot nor LoadSceneController exists, no indicator
            // is drawn.
            if (!isVisibleHolddownProgress) return;
            if (UIRoot.instance != null)
            {
                UIRoot.updateHoldPointer(this.transform as RectTransform, position, isVisible, progress);
            }
            else if (LoadSceneController.instance != null)
            {
                LoadSceneController.updateHoldPointer(this.transform as RectTransform, position, isVisible, progress);
            }
        }
    }


}
