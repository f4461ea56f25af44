/*
 * Scene component whose doOpenStorage hands itself to the shared storage panel singleton.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// アイテム預かり
    /// </summary>
    public class StorageController : MonoBehaviour
    {
        public void doOpenStorage()
        {
            UIStoragePanelController.instance.doOpen(this);
        }
    }
}
