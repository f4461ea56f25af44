/*
 * Shows only the child display that matches the direction the object last moved in. It shifts
 * every display by a shared offset, separate from the collider. LateUpdate compares the position
 * with the last recorded one, so a still frame keeps the current display. updatePrefabOffset
 * records each child's starting local position once and adds the offset to it, so repeated calls
 * never stack.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	//--------------------------------
	// 移動方向で表示を切り替えるオブジェクトの共通処理
	// 表示(子)はコライダーと別に spritePrefabOffset だけずらせる（弓なりの高さなど）
	//----------
	public class DirectionPrefabBase : MonoBehaviour {
		[Tooltip("向きごとの表示(子)、Up, Left, Down, Right の順")]
		public GameObject[]		directionPrefabs = new GameObject[4];
		[HideInInspector]
		public Vector2			spritePrefabOffset;
		private Vector3[]		defaultLocalPositions;
		private Vector3			oldPosition;
		//--------------------
		protected virtual void OnEnable() {
			// Enabling clears the offset and the last position, so a reused object carries no
			// stale offset and its respawn point does not count as movement.
			spritePrefabOffset = Vector2.zero;
			oldPosition = transform.position;
			updatePrefabOffset();
		}
		private void LateUpdate() {
			Vector2 move = transform.position - oldPosition;
			if (move.sqrMagnitude > 0f) {
				// Relies on the direction state's integer value following the array order; a zero
				// move never reaches this, so normalizing is safe from division by zero.
				int dir = (int)CharacterAnimationController.VectorToDirectionState(move.normalized);
				for (int i = 0; i < directionPrefabs.Length; i++) {
					if (directionPrefabs[i] != null) directionPrefabs[i].SetActive(i == dir);
				}
				oldPosition = transform.position;
			}
		}
		// 表示位置にオフセットを反映
		public void updatePrefabOffset() {
			if (defaultLocalPositions == null) {
				defaultLocalPositions = new Vector3[directionPrefabs.Length];
				for (int i = 0; i < directionPrefabs.Length; i++) {
					if (directionPrefabs[i] != null) defaultLocalPositions[i] = directionPrefabs[i].transform.localPosition;
				}
			}
			for (int i = 0; i < directionPrefabs.Length; i++) {
				if (directionPrefabs[i] != null) {
					directionPrefabs[i].transform.localPosition = defaultLocalPositions[i] + (Vector3)spritePrefabOffset;
				}
			}
		}
	}
}
