/*
 * On Awake, shuffles the spawn positions and fills them in order. Every fixed prefab comes first,
 * then up to a random number of weighted random picks, one per position, stopping when positions
 * run out. The random range is clamped to the number of positions, and parent defaults to this
 * object's parent.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  //ランダムに一連のプレファブインスタンスをセット
  public class PrefabRandomSetter : MonoBehaviour {
    public MinMaxInt instantiateCount;
    public GameObject[] fixedPrefabs;
    public PrefabWithWeight[] prefabs;
    public Transform parent;
    public Transform[] positions;

    // Use this for initialization
    void Awake () {
      // Example: min 2 and max 8 with 5 positions becomes a range of 2 to 5.
      instantiateCount.min = Mathf.Min (instantiateCount.min, positions.Length);
      instantiateCount.max = Mathf.Min (instantiateCount.max, positions.Length);
      if (parent == null) {
        parent = transform.parent;
      }
      doSet ();
    }

    void doSet () {
      int instanceCount = instantiateCount.randomValue;
      // A rolled count of zero skips everything, fixed prefabs included.
      if (instanceCount > 0) {
        CommonHelper.Shuffle (positions);
        int index = 0;
        // Fixed prefabs take the first shuffled positions and do not reduce instanceCount, so the
        // random picks get only the positions left over.
        foreach (var item in fixedPrefabs) {
          if (index < positions.Length) {
            instantiatePrefab (item, positions [index].position, parent);
            index++;
          }
        }
        //prefabsがない場合は固定分だけ
        if (prefabs.Length > 0) {
          for (int i = 0; i < instanceCount; i++) {
            if (index < positions.Length) {
              int ri = CommonHelper.GetRandomIndex (prefabs);
              // A pick that yields a null entry or prefab uses up a loop turn but no position, so
              // fewer than instanceCount may spawn.
              if (ri >= 0 && prefabs [ri] != null && prefabs [ri].prefab != null) {
                instantiatePrefab (prefabs [ri].prefab, positions [index].position, parent);
                index++;
              }
            } else {
              break;
            }
          }
        }
      }
    }

    void instantiatePrefab (GameObject prefab, Vector3 position, Transform parent) {
      var inst = Instantiate (prefab, position, Quaternion.identity, parent);
      inst.name = prefab.name;
    }
  }
}
