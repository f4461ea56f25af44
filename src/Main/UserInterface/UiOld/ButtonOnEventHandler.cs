/*
 * Delegate signature passing a Button along with its pointer event data.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public delegate void ButtonOnEventHandler(Button button, PointerEventData eventData);
}
