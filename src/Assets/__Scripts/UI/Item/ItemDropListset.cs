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
        System.WeakReference listWR;
        private string[] getList() {
            if (listWR == null) {
                listWR = new System.WeakReference(textToList());
            } else {
                if (listWR.Target == null)
                    listWR.Target = textToList();
            }
            return listWR.Target as string[];
        }

        private string[] textToList() {
            return listText.text.Trim().Split(new string[]{ "\r\n" }, System.StringSplitOptions.None);
        }

        public string itemRoll() {
            string rt = string.Empty;
            if (Random.value * 100f <= notEmptyWeight) {
                var list = getList();
                int randomI = Random.Range(0, list.Length);
                rt = list[randomI];
            }
            return rt;
        }
    }
}
