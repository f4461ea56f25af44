/*
 * Delegate signature passing a Button together with its axis event data.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public delegate void ButtonOnMoveHandler(Button button, AxisEventData eventData);
}
