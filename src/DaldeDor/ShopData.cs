/*
 * Holds a shop's stock: ShopData keeps a currency value and a list of ShopItemData entries, each
 * with an item, count, price, optional fame requirement and cooldown. AddShopItem turns a
 * ShopItemInfo into an entry and chooses the fame-gated form when cond_type exceeds 10000, while
 * FindShopItem and RemoveShopItem work by item_id. Both classes round-trip through LitJson with
 * short keys, and reading replaces nonpositive prices with fixed defaults.
 */
using System;
using System.Collections.Generic;

using LitJson;

namespace DaldeDor
{
   

    public class ShopItemData : JsonableData
    {
        /// <summary>
        /// The id of the source ShopItemInfo. It is optional on read (sid) and stays 0 otherwise.
        /// </summary>
        public int shopItemId;

        // 这个物品的属性
        public int item_id;
        /// <summary>
        /// AddShopItem(ShopItemInfo) sets this to 0, then to the info's limit when that is
        /// positive.
        /// </summary>
        public int item_cnt;

        // 购买货币的类型和数量
        public int price_id;
        public int price_cnt;

        // 购买需要的声望类型和数量
        public int fame_id;
        public int fame_need;

        // 在cd时间内不可购买
        public int time_cd;

        /// <summary>
        /// si, sc, pi and pc are required, and fi/fn, sid and cd are optional, with fn read only
        /// when fi is present. Nonpositive prices are replaced before the optional keys are read:
        /// price_id 0 becomes 990001, and price_cnt -5 becomes 9999.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            item_id = (int)json["si"];
            item_cnt = (int)json["sc"];
            price_id = (int)json["pi"];
            price_cnt = (int)json["pc"];
            if (price_id <= 0) { price_id = 990001; }
            if (price_cnt <= 0) { price_cnt = 9999; }

            if (json.Keys.Contains("fi"))
            {
                fame_id = (int)json["fi"];
                fame_need = (int)json["fn"];
            }
            if(json.Keys.Contains("sid"))
            {
                shopItemId = (int)json["sid"];
            }
            if(json.Keys.Contains("cd"))
            {
                time_cd = (int)json["cd"];
            }
        }

        /// <summary>
        /// Writes every key, including the optional ones, so reading the output back always takes
        /// the optional branches.
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["si"] = item_id;
            json["sc"] = item_cnt;
            json["pi"] = price_id;
            json["pc"] = price_cnt;
            json["fi"] = fame_id;
            json["fn"] = fame_need;
            json["sid"] = shopItemId;
            json["cd"] = time_cd;
            return json;
        }

    }

    public class ShopData:JsonableData
    {
        public int currency = 0;
        public List<ShopItemData> shopItems = new List<ShopItemData>();

        public ShopData():base()
        {
        }

        /// <summary>
        /// Returns the first entry with that item_id, or null.
        /// </summary>
        public ShopItemData FindShopItem(int item_id)
        {
            foreach(ShopItemData si in shopItems)
            {
                if (si.item_id == item_id)
                {
                    return si;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes every entry with that item_id; walking backward means RemoveAt only shifts
        /// entries that have already been checked.
        /// </summary>
        public void RemoveShopItem(int item_id)
        {
            for(int i = shopItems.Count-1; i >= 0; -- i)
            {
                if (shopItems[i].item_id == item_id)
                {
                    shopItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// A cond_type above 10000 becomes fame_id, with cond_param as fame_need; for example,
        /// cond_type 10002 with cond_param 50 gives fame_id 10002 and fame_need 50. Both paths add
        /// the entry with count 0. cd is multiplied by 60 into time_cd (cd 5 gives 300), and a
        /// positive limit sets item_cnt.
        /// </summary>
        public ShopItemData AddShopItem(ShopItemInfo shopItem)
        {
            ShopItemData sdata = null;
            if (shopItem.cond_type > 10000)
            {
                sdata = MakeShopItem(shopItem.item_id, 0, shopItem.price_id, shopItem.price_cnt, (int)shopItem.cond_type, shopItem.cond_param);
                shopItems.Add(sdata);
            }
            else
            {
                sdata = AddShopItem(shopItem.item_id, 0, shopItem.price_id, shopItem.price_cnt);
            }
            sdata.shopItemId = shopItem.id;
            if(shopItem.cd > 0)
            {
                sdata.time_cd = shopItem.cd * 60;
            }
            if(shopItem.limit > 0)
            {
                sdata.item_cnt = shopItem.limit;
            }
            return sdata;
        }
        /// <summary>
        /// Adds an entry with no fame requirement.
        /// </summary>
        public ShopItemData AddShopItem(int item_id, int item_cnt, int price_id, int price_cnt)
        {
            ShopItemData cdata = MakeShopItem(item_id, item_cnt, price_id, price_cnt);
            shopItems.Add(cdata);
            return cdata;
        }

        /// <summary>
        /// Creates an entry without adding it to shopItems.
        /// </summary>
        public ShopItemData MakeShopItem(int item_id, int item_cnt, int price_id, int price_cnt)
        {
            return MakeShopItem(item_id, item_cnt, price_id, price_cnt,0,0);
        }
        public ShopItemData MakeShopItem(int item_id, int item_cnt, int price_id, int price_cnt, int fame_id, int fame_need)
        {
            ShopItemData cdata = new ShopItemData();
            cdata.item_id = item_id;
            cdata.item_cnt = item_cnt;
            cdata.price_id = price_id;
            cdata.price_cnt = price_cnt;
            cdata.fame_id = fame_id;
            cdata.fame_need = fame_need;
            return cdata;
        }
        /// <summary>
        /// Appends to shopItems rather than replacing them; currency and items are both required.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            currency = (int)json["currency"];
            for(int i = 0; i < json["items"].Count; ++ i) 
            {
                ShopItemData sdata = new ShopItemData();
                sdata.FromJsonData(json["items"][i]);
                shopItems.Add(sdata);
            }
        }
        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["currency"] = currency;
            JsonData jsonItems = new JsonData();
            // items is typed as an array, so a shop with no entries still serializes an empty
            // array.
            jsonItems.SetJsonType(JsonType.Array);
            foreach(ShopItemData shopItem in shopItems)
            {
                jsonItems.Add(shopItem.ToJsonData());
            }
            jsonData["items"] = jsonItems;
            return jsonData;
        }
    }
}
