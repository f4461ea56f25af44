/*
 * Holds one row of the shop price table and orders rows for sorting. Rows of different item types
 * follow the library's type priority, and rows of the same type compare by sell price times
 * multiplier, so cheaper goods come first.
 */
using UnityEngine;

using Random = UnityEngine.Random;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// ゲーム内での値段
    /// 商品m_ジャンルと属性の一致と
    /// MooneyPrice×m_MooneyRate/100 = ゲーム内での値段
    /// ゲーム内での値段に応じて商品が表示
    /// </summary>
    public class ShopPriceDataSet : System.IComparable<ShopPriceDataSet>
    {

        public bool     marketing;//	サムパバ商品販売中	
        public bool     necessary;//	必須商品	
        public string   itemID   ;//	sampa_id	
        public string   dispName ;//	商品名 en	
        public ItemType itemType ;//	商品分類
		public int      sellPrice  ;//	売却価格	
		public int      priceMultiplier;//	売却価格倍率	
		public int      rank;//	店ランク	


        public ShopPriceDataSet(
            bool     marketing,
            bool     necessary,
            string   itemID   ,
            string   dispName ,
            ItemType itemType ,
		    int      sellPrice,
		    int      priceMultiplier,
            int      rank
            )
        {
            this.marketing          = marketing     ;
            this.necessary          = necessary     ;
            this.itemID             = itemID        ;
            this.dispName           = dispName      ;
            this.itemType           = itemType      ;
            this.sellPrice          = sellPrice     ;
		    this.priceMultiplier    = priceMultiplier;
		    this.rank               = rank          ;
		}

        /// <summary>
        /// Null sorts first. For the same type, 100×2 against 50×3 gives 200−150 = 50, so the other
        /// row sorts first. Different types need the library's sort table already built.
        /// </summary>
        public int CompareTo(ShopPriceDataSet other)
        {
            if (other == null) return 1;

            if (itemType == other.itemType)
            {
                return (this.sellPrice * this.priceMultiplier) - (other.sellPrice * other.priceMultiplier);
            }
            else
            {
                return ItemLiblary.getItemSortPriority(itemType) - ItemLiblary.getItemSortPriority(other.itemType);
            }
        }
    }
}
