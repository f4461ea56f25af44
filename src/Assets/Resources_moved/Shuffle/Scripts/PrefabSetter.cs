/*
 * Spawns each configured prefab at its data set's position Transform under parent, on Awake when
 * isAutoStart is set and on every doInstantiate call; each call adds a fresh set.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class PrefabSetter : MonoBehaviour {
    public Transform parent;
    public PrefabSetterDataSet[] prefabs;
    public bool isAutoStart = true;

    void Awake () {
      if (isAutoStart) {
        doInstantiate ();
      }
    }

    public void doInstantiate () {
      // The fallback to this object's parent is applied on every call, so it also covers calls
      // made after Awake.
      if (parent == null) {
        parent = transform.parent;
      }
      foreach (var prefabDataSet in prefabs) {
        if (prefabDataSet.prefab != null) {
          instantiatePrefab (prefabDataSet, parent);
        }
      }
    }

    void instantiatePrefab (PrefabSetterDataSet prefabSet, Transform parent) {
      var inst = Instantiate (prefabSet.prefab, prefabSet.position.position, Quaternion.identity, parent);
      // instanceName overrides the name; otherwise the prefab's name is used, without the (Clone)
      // suffix Instantiate adds.
      inst.name = !string.IsNullOrEmpty (prefabSet.instanceName) ? prefabSet.instanceName : prefabSet.prefab.name;
    }
  }
}
