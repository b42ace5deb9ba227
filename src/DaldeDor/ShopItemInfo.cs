/*
 * Shop entries that build the shop table as they load. Each Init appends its own id to the
 * NpcShopInfo for shop_id, creating that shop if absent. Record id 1 clears the whole shop table
 * first, so a reload rebuilds every shop, provided record 1 is initialized before the rest.
 */
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class ShopItemInfo : StaticInfo
    {
        public int item_id;
        public int shop_id;
        public int cond_type;
        public int cond_param;
        public int trade_type;
        public int price_id;
        public string price_name;
        public int price_cnt;
        public int cd;
        public int limit;

        public ShopItemInfo()
        {

        }

        public override void Init()
        {
            base.Init();

            if (id == 1)
            {
                InfoMgr<NpcShopInfo>.table.Clear();
            }

            if (price_cnt <= 0)
            {
                // A missing or non-positive price count becomes 9999999.
                price_cnt = 9999999;
            }

            NpcShopInfo shopInfo = NpcShopInfo.GetInfo(shop_id);
            if (shopInfo == null)
            {
                shopInfo = new NpcShopInfo();
                shopInfo.id = shop_id;
                InfoMgr<NpcShopInfo>.Add(shopInfo);
            }
            shopInfo.shopItems.Add(id);
        }

        public static ShopItemInfo GetInfo(int infoId)
        {
            return InfoMgr<ShopItemInfo>.GetInfo(infoId);
        }

        public static bool ReloadInfoMgr()
        {
            return InfoMgr<ShopItemInfo>.Reload();
        }
    };
}
