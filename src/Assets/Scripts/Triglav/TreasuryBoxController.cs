/*
 * A chest built from the TreasuryBox prefab in Resources, at a given transform's position and
 * under its parent. It holds one item ID, and goldRoll draws a random amount from goldAmount. open
 * swaps the sprite, and emptyEnd destroys the chest.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	//--------------------------------
	// 宝箱 (アイテム1つ か "gold" が入っている)
	//----------
	public class TreasuryBoxController : MonoBehaviour {
		const string prefabPath = "TreasuryBox";

		public string		itemID = string.Empty;
		public MinMaxInt	goldAmount = new MinMaxInt(10, 50);		// "gold" の時の金額
		public Sprite		openedSprite;
		public bool			isOpened = false;

		// 宝箱を置く (敵のドロップなど)
		public static TreasuryBoxController doInstantiate(string itemID, Transform at) {
			var prefab = Resources.Load<GameObject>(prefabPath);
			var inst = Instantiate(prefab, at.position, Quaternion.identity, at.parent);
			var box = inst.GetComponent<TreasuryBoxController>();
			box.itemID = itemID;
			return box;
		}

		// 宝箱を開く
		public void open() {
			isOpened = true;
			// Without an openedSprite the chest only sets isOpened and keeps its look.
			if (openedSprite != null) {
				GetComponent<SpriteRenderer>().sprite = openedSprite;
			}
		}

		public int goldRoll() {
			return goldAmount.randomValue;
		}

		// 中身を取り終えたので宝箱を消す
		public void emptyEnd() {
			itemID = string.Empty;
			Destroy(gameObject);
		}
	}
}
