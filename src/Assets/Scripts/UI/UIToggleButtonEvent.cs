/*
 * Relays input and value changes from the Toggle on the same object to two kinds of listeners: C#
 * events for code, and UnityEvents set in the inspector. Pointer down, pointer up and move are
 * passed on only while the Toggle is interactable. Value changes come through a listener that
 * OnEnable adds and OnDisable removes. Each frame, Update copies the Toggle's interactable flag
 * into a setter. The setter fires the interactable on/off UnityEvents when the flag changes, and
 * it forces the toggle off whenever the toggle is not interactable.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Awake gets the Toggle with GetComponent and never checks it for null, so it depends on this
    /// attribute to guarantee the Toggle is present.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class UIToggleButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMoveHandler
    {
        /// <summary>
        /// Every value change raises the change event first, then exactly one of the on or off
        /// events that match the new value.
        /// </summary>
        [SerializeField]
        private UnityEvent m_onToggleDownEvent;
        [SerializeField]
        private UnityEvent m_onToggleUpEvent;
        [SerializeField]
        private UnityEvent m_onToggleChangeEvent;
        [SerializeField]
        private UnityEvent m_onToggleOnEvent;
        [SerializeField]
        private UnityEvent m_onToggleOffEvent;
        [SerializeField]
        private UnityEvent m_onToggleInteractableOnEvent;
        [SerializeField]
        private UnityEvent m_onToggleInteractableOffEvent;

        /// <summary>
        /// Backing delegates for the C# events. Each one is null while it has no subscribers, which
        /// is why every raise site checks for null first.
        /// </summary>
        private ToggleOnEventHandler onToggleDownHandler;
        private ToggleOnEventHandler onToggleUpHandler;
        private ToggleOnMoveHandler onToggleMoveHandler;
        private ToggleOnChangeEventHandler onToggleChangeHandler;

        private Toggle toggleButton;
        /// <summary>
        /// Starts false, so on the first Update an interactable Toggle fires the interactable-on
        /// event once. A non-interactable Toggle fires nothing on that first frame.
        /// </summary>
        private bool _toggleInteractable;


        // イベントハンドラー定義
        public event ToggleOnEventHandler onToggleDownEvent
        {
            // Lock-free add: the loop reads the current delegate and builds a combined one.
            // CompareExchange stores the result only if the field still holds the delegate that
            // was read. If another thread changed it meanwhile, the loop retries with the new
            // value.
            add
            {
                ToggleOnEventHandler handler;
                ToggleOnEventHandler tmp;

                // add
                do
                {
                    tmp = onToggleDownHandler;
                    handler = (ToggleOnEventHandler)Delegate.Combine(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleDownHandler, handler, tmp) != tmp);
            }
            // Same compare-and-swap loop for removal. Delegate.Remove returns null once the last
            // handler is gone, and it returns the list unchanged if the handler was never added.
            remove
            {
                ToggleOnEventHandler handler;
                ToggleOnEventHandler tmp;

                // remove
                do
                {
                    tmp = onToggleDownHandler;
                    handler = (ToggleOnEventHandler)Delegate.Remove(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleDownHandler, handler, tmp) != tmp);
            }
        }
        /// <summary>
        /// Same compare-and-swap add and remove as onToggleDownEvent, working on onToggleUpHandler.
        /// </summary>
        public event ToggleOnEventHandler onToggleUpEvent
        {
            add
            {
                ToggleOnEventHandler handler;
                ToggleOnEventHandler tmp;

                // add
                do
                {
                    tmp = onToggleUpHandler;
                    handler = (ToggleOnEventHandler)Delegate.Combine(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleUpHandler, handler, tmp) != tmp);
            }
            remove
            {
                ToggleOnEventHandler handler;
                ToggleOnEventHandler tmp;

                // remove
                do
                {
                    tmp = onToggleUpHandler;
                    handler = (ToggleOnEventHandler)Delegate.Remove(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleUpHandler, handler, tmp) != tmp);
            }
        }
        /// <summary>
        /// Same compare-and-swap pattern, working on onToggleMoveHandler.
        /// </summary>
        public event ToggleOnMoveHandler onToggleMoveEvent
        {
            add
            {
                ToggleOnMoveHandler handler;
                ToggleOnMoveHandler tmp;

                // add
                do
                {
                    tmp = onToggleMoveHandler;
                    handler = (ToggleOnMoveHandler)Delegate.Combine(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleMoveHandler, handler, tmp) != tmp);
            }
            remove
            {
                ToggleOnMoveHandler handler;
                ToggleOnMoveHandler tmp;

                // remove
                do
                {
                    tmp = onToggleMoveHandler;
                    handler = (ToggleOnMoveHandler)Delegate.Remove(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleMoveHandler, handler, tmp) != tmp);
            }
        }
        /// <summary>
        /// Same compare-and-swap pattern, working on onToggleChangeHandler.
        /// </summary>
        public event ToggleOnChangeEventHandler onToggleChangeEvent
        {
            add
            {
                ToggleOnChangeEventHandler handler;
                ToggleOnChangeEventHandler tmp;

                // add
                do
                {
                    tmp = onToggleChangeHandler;
                    handler = (ToggleOnChangeEventHandler)Delegate.Combine(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleChangeHandler, handler, tmp) != tmp);
            }
            remove
            {
                ToggleOnChangeEventHandler handler;
                ToggleOnChangeEventHandler tmp;

                // remove
                do
                {
                    tmp = onToggleChangeHandler;
                    handler = (ToggleOnChangeEventHandler)Delegate.Remove(tmp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref onToggleChangeHandler, handler, tmp) != tmp);
            }
        }

        ///////////////////////////////////
        //
        // Monobehaviorイベント
        // 

        void Awake()
        {
            // OnEnable, Update and every handler use this cached Toggle without a null check;
            // Unity runs Awake before OnEnable.
            toggleButton = GetComponent<Toggle>();
        }

        void OnEnable()
        {
            // Adding here and removing in OnDisable keeps exactly one registration. Without the
            // removal, each disable/enable cycle would add another call to onToggleChange.
            toggleButton.onValueChanged.AddListener ( onToggleChange );
        }

        void OnDisable()
        {
            toggleButton.onValueChanged.RemoveListener ( onToggleChange );
        }

        void Start()
        {
        }

        void Update ()
        {
            // The interactable flag is polled every frame, and the setter below turns changes into
            // events.
            toggleInteractable = toggleButton.interactable;
        }

        private bool toggleInteractable
        {
            set
            {
                // Only edges fire events. For example, true then true does nothing, while true
                // then false fires the interactable-off event once.
                if ( value != _toggleInteractable )
                {
                    _toggleInteractable = value;
                    if ( value )
                    {
                        m_onToggleInteractableOnEvent.Invoke();
                    }
                    else
                    {
                        m_onToggleInteractableOffEvent.Invoke();
                    }
                }
                // This check runs every frame, not just on a change. Setting isOn to false raises
                // onValueChanged, so onToggleChange then relays the change event and the off event
                // for it.
                if ( ( ! value ) && toggleButton.isOn )
                {
                    toggleButton.isOn = false;
                }
            }
            get
            {
                return _toggleInteractable;
            }
        }

        ///////////////////////////////////
        //
        // IPointerDownHandler関連処理
        // 
        public void OnPointerDown(PointerEventData eventData)
        {
            // Pointer input on a non-interactable Toggle is dropped. C# subscribers receive the
            // Toggle and the event data, then the inspector event fires.
            if (toggleButton.interactable)
            {
                if ( onToggleDownHandler != null )
                {
                    onToggleDownHandler ( toggleButton, eventData );
                }
                if ( m_onToggleDownEvent != null )
                {
                    m_onToggleDownEvent.Invoke ( );
                }
            }
        }



        ///////////////////////////////////
        //
        // IPointerUpHandler関連処理
        // 
        public void OnPointerUp(PointerEventData eventData)
        {
            if (toggleButton.interactable)
            {
                if ( onToggleUpHandler != null )
                {
                    onToggleUpHandler ( toggleButton, eventData );
                }
                if ( m_onToggleUpEvent != null )
                {
                    m_onToggleUpEvent.Invoke ( );
                }
            }
        }


        ///////////////////////////////////
        //
        // IMoveHandler関連処理
        // 
        public void OnMove(AxisEventData eventData)
        {
            // Move navigation reaches only C# subscribers; there is no inspector event for it.
            if (toggleButton.interactable)
            {
                if ( onToggleMoveHandler != null )
                {
                    onToggleMoveHandler ( toggleButton, eventData );
                }
            }
        }

        /// <summary>
        /// The order is C# change subscribers, then the generic change UnityEvent, then the on or
        /// off UnityEvent chosen by the new value.
        /// </summary>
        private void onToggleChange ( bool isToggle )
        {
            if ( onToggleChangeHandler != null )
            {
                onToggleChangeHandler ( toggleButton, isToggle );
            }
            if ( m_onToggleChangeEvent != null )
            {
                m_onToggleChangeEvent.Invoke();
            }
            if ( isToggle )
            {
                if ( m_onToggleOnEvent != null )
                {
                    m_onToggleOnEvent.Invoke();
                }
            }
            else
            {
                if ( m_onToggleOffEvent != null )
                {
                    m_onToggleOffEvent.Invoke();
                }
            }
        }
    }
}
