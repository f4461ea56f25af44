/*
 * Serializable set of a prefab, a transform for its position and the name for its instance.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  [System.Serializable]
  public class PrefabSetterDataSet {
    public GameObject prefab;
    public Transform position;
    public string instanceName;
  }
}
