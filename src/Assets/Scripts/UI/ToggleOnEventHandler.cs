using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Callback signature for a pointer event on a toggle, with the toggle and the pointer data.
    /// </summary>
    public delegate void ToggleOnEventHandler(Toggle toggle, PointerEventData eventData);
}
