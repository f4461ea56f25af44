/*
 * One drop list read from a text asset with one item id per line; a roll first passes a percent
 * chance, then picks a line uniformly.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    [System.Serializable]
    public class ItemDropListSet {
        public TextAsset listText;
        public float notEmptyWeight;
        public int weight;

        public void init() {
            getList();
        }
        /// <summary>
        /// A weak reference lets the parsed array be collected; getList parses the text again when
        /// it has been.
        /// </summary>
        System.WeakReference listWR;
        private string[] getList() {
            string[] list = listWR == null ? null : listWR.Target as string[];
            if (listWR == null) {
                listWR = new System.WeakReference(list = textToList());
            } else {
                if (list == null)
                    listWR.Target = list = textToList();
            }
            return list;
        }

        private string[] textToList() {
            // Trim drops blank lines at both ends; blank lines inside stay as empty entries and
            // roll as an empty result.
            return listText.text.Trim().Split(new string[]{ "\r\n", "\n" }, System.StringSplitOptions.None);
        }

        public string itemRoll() {
            string rt = string.Empty;
            // notEmptyWeight is a percent: 25 returns a line on about a quarter of rolls and an
            // empty string otherwise.
            if (Random.value * 100f <= notEmptyWeight) {
                var list = getList();
                int randomI = Random.Range(0, list.Length);
                rt = list[randomI];
            }
            return rt;
        }
    }
}
