/*
 * Starting inventory whose flags in equiped line up by index with items, so the first three IDs
 * begin equipped and the last two do not.
 */
namespace SyvoNo.Triglav
{
    /// <summary>
    /// DaggerMaster の初期インベントリ (12スロットまで)
    /// </summary>
    public static class DaggerMasterInitial
    {
        public static string[] items = new string[]
        {
            "dagger01_100", "mantle01_100", "boots01_100", "x01_150", "puppet01_100"
        };
        public static bool[] equiped = new bool[]
        {
            true, true, true, false, false
        };
    }
}
