/*
 * Delegate signature for callbacks that take only the Button involved.
 */
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public delegate void ButtonOnHandler(Button button);
}
