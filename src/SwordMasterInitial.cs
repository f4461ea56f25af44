/*
 * Starting inventory as two arrays of equal length: equiped[i] flags items[i], so the sword,
 * shield and armor IDs start out equipped.
 */
namespace SyvoNo.Triglav
{
    /// <summary>
    /// SwordMaster の初期インベントリ (12スロットまで)
    /// </summary>
    public static class SwordMasterInitial
    {
        public static string[] items = new string[]
        {
            "sword01_100", "shield01_100", "armor01_100", "x01_150", "puppet01_100"
        };
        public static bool[] equiped = new bool[]
        {
            true, true, true, false, false
        };
    }
}
