/*
 * Shows the floor name, experience, gold and kill count in the HUD. The static stats reference is
 * polled every frame. When it is set, its three counters are read and formatted with thousands
 * separators; while it is null, the texts keep their last values. The floor text changes only when
 * updateFloor is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// ステータスパネル（フロア名・経験値・ゴールド・撃破数）
    /// </summary>
    public class UIStatsPanelController : MonoBehaviour
    {
        private static UIStatsPanelController _instance;
        public static UIStatsPanelController instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 表示するステータス（プレイヤー）
        /// </summary>
        public static CommonStats stats;

        public Text floorText;
        public Text experienceText;
        public Text goldText;
        public Text killText;

        void Awake()
        {
            _instance = this;
        }

        void Update()
        {
            if (stats != null)
            {
                experienceText.text = stats.experience.read().ToString("#,0");
                goldText.text = stats.gold.read().ToString("#,0");
                killText.text = stats.kill.read().ToString("#,0");
            }
        }

        public void updateFloor(string floorName)
        {
            floorText.text = CommonHelper.makeFloorName(floorName);
        }
    }
}
