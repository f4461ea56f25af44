/*
 * Tells the item info panel which screen opened it, which decides the buttons it shows.
 */
namespace SyvoNo.Triglav
{
    /// <summary>
    /// アイテム情報ウィンドウを開いた元
    /// </summary>
    public enum ItemInfoRequestOwer
    {
        UIInventoryPanel,
        UIShopPanel,
        UIStoragePanel,
        TreasuryBox,
    }
}
