/*
 * Callback signature for a toggle's value change, with the toggle and its new state.
 */
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public delegate void ToggleOnChangeEventHandler(Toggle toggle, bool isOn);
}
