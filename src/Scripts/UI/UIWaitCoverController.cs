/*
 * A wait cover whose open state is its CanvasGroup's interactable flag; it is set through
 * CommonHelper and reached through a static instance assigned in Awake.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class UIWaitCoverController : MonoBehaviour
    {

        private static UIWaitCoverController _instance;
        public static UIWaitCoverController instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
        }

        public bool isOpen
        {
            get
            {
                CanvasGroup cg = GetComponent<CanvasGroup>();
                // Open is read from interactable alone.
                return cg.interactable;
            }

            set
            {
                CanvasGroup cg = GetComponent<CanvasGroup>();
                CommonHelper.setEnableCanvasGroup(cg, value);
            }
        }

        public static bool checkIsOpen()
        {
            // Reports false while no instance has run Awake.
            return ((_instance != null) && (_instance.isOpen));
        }
    }
}
