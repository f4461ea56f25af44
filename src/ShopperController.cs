/*
 * Scene component whose doOpenShop passes its shopParams, together with itself, to the shared shop
 * panel singleton.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class ShopperController : MonoBehaviour
    {
        public bool isInfinitySupply;

        /// <summary>
        /// ショップの開始パラメータ
        /// </summary>
        public ShopRequestDataSet shopParams;


        public void doOpenShop()
        {
            UIShopPanelController.instance.doOpen(this.shopParams, this);
        }
    } /* class */
} /* namespace */
