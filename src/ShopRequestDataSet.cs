namespace SyvoNo.Triglav
{
    /// <summary>
    /// ショップの開始パラメータ
    /// </summary>
    [System.Serializable]
    public class ShopRequestDataSet
    {
        /// <summary>店ランクの範囲 (rankL 以上 rankH 以下)</summary>
        public int rankL;
        public int rankH;
        /// <summary>並べる商品分類</summary>
        public ItemType itemTypes;
        /// <summary>必須商品以外にランダムで並べる数</summary>
        public int randomItemCount;
    }
}
