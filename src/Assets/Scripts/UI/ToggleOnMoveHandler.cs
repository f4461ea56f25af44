using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Callback signature for a navigation move on a toggle, with the toggle and the axis data.
    /// </summary>
    public delegate void ToggleOnMoveHandler(Toggle toggle, AxisEventData eventData);
}
