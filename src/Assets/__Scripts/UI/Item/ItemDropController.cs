/*
 * Picks one drop list by weight and lets it roll an item id, returning an empty string when there
 * are no lists. init sums the weights and sorts lists heaviest first, and doItemRoll runs init
 * before every roll.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    [System.Serializable]
    public class ItemDropController {
        public ItemDropListSet[] lists;
        private int weightOverall;

        public void init() {
            if (lists != null) {
                weightOverall = 0;
                foreach (var c in lists) {
                    c.init();
                    weightOverall += c.weight;
                }
                // Sorts by descending weight; subtracting weights in the comparer gives the sign.
                System.Array.Sort(lists, (a, b) => { return b.weight - a.weight; });
            }
        }

        public string dropRoll() {
            if (lists != null && lists.Length > 0) {
                int findi = 0;
                // With weights 5, 3, 2 the total is 10; a roll of 7 fails 5>7, adds 5, then 3>2
                // picks index 1. If every weight is 0, index 0 is used.
                int tmRandomWeight = Mathf.FloorToInt(Random.value * weightOverall);
                int accumWeight = 0;
                for (int i = 0; i < lists.Length; i++) {
                    if (lists[i].weight > tmRandomWeight - accumWeight) {
                        findi = i;
                        break;
                    }
                    accumWeight += lists[i].weight;
                }
                return lists[findi].itemRoll();
            }
            return string.Empty;
        }

        public string doItemRoll() {
            init();
            return dropRoll();
        }
    }
}
