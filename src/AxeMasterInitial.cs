/*
 * Starting inventory for one player set: each flag in equiped lines up with the item ID at the
 * same index in items.
 */
namespace SyvoNo.Triglav
{
    /// <summary>
    /// AxeMaster の初期インベントリ (12スロットまで)
    /// </summary>
    public static class AxeMasterInitial
    {
        public static string[] items = new string[]
        {
            "axe01_100", "armor01_100", "helm01_100", "x01_150", "puppet01_100"
        };
        public static bool[] equiped = new bool[]
        {
            true, true, true, false, false
        };
    }
}
