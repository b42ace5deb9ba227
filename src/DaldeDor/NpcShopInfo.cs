/*
 * Shops as lists of ShopItemInfo ids; ShopItemInfo.Init creates and fills these records.
 * GetShopItems hands out a copy, so callers can change it without altering the shop.
 */
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class NpcShopInfo : StaticInfo
    {
        /// <summary>
        /// Holds ShopItemInfo record ids, not item ids.
        /// </summary>
        public List<int> shopItems = new List<int>();

        public NpcShopInfo() {

        }

        public static NpcShopInfo GetInfo(int shopId) {
            return InfoMgr<NpcShopInfo>.GetInfo(shopId);
        }

        public static bool ReloadInfoMgr() {
            return InfoMgr<NpcShopInfo>.Reload();
        }

        public List<int> GetShopItems()
        {
            List<int> items = new List<int>();
            items.AddRange(shopItems);
            return items;
        }
    };
}
