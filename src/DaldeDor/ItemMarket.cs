/*
 * Market listings in memory. An Item_Sell is one listing, identified by item id plus currency type
 * pt. ItemMarket holds the public list and merges incoming listings either by keeping the cheaper
 * offer (UpdateItem) or by overwriting (SyncItem). MyItemSell adds a guid, a sold count and a sold
 * state for the player's own listings, which MyItemSellList looks up by guid. Every overwrite
 * copies fields through a JSON round trip onto the existing object, so references held in the
 * lists stay current.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    public class Item_Sell : ItemData
    {
        public int pt;// 购买货币类型
        public int price;// 货币类型为金币时，是价格
        public Item_Sell():base()
        {

        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            this.pt = (int)jData["pt"];
            this.price = (int)jData["price"];
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["pt"] = this.pt;
            json["price"] = this.price;
            return json;
        }

        public override string GetTableName()
        {
            // Item id 990002 is stored in item_d_sell. Every other id goes to item_sell.
            if (this.id == 990002)
                return "item_d_sell";
            return "item_sell";
        }

        public int GetPriceId()
        {
            return pt;
        }
    }

    public class MyItemSell : Item_Sell
    {
        public string guid; // 标记不同的发售单
        public int ct;// 已经卖出的数量
        public int sold;// 1表示已经卖掉了 2表示从零卖完了 3 卖完了只剩下存货 -1 售空
        public MyItemSell():base()
        {

        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            this.guid = (string)jData["guid"];
            this.ct = (int)jData["ct"];
            this.sold = (int)jData["sold"];

            // Only guids of 32 to 36 characters are accepted. The fields above are already
            // assigned when the exception is thrown.
            if(guid.Length>36 || guid.Length<32)
            {
                throw new Exception("InvalidGuid");
            }
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["guid"] = this.guid;
            json["ct"] = this.ct;
            json["sold"] = this.sold;
            return json;
        }

        public override string GetSqlInsert()
        {
            // Backslashes and single quotes are doubled before the guid goes between quotes, so
            // a'b is written as 'a''b'.
            string safeGuid = guid == null ? null : guid.Replace("\\", "\\\\").Replace("'", "''");
            return string.Format("insert into {0} set guid='{1}',uid={2},id={3},cnt={4},price={5},dt={6},ct={7},pt={8}",
                GetTableName(), safeGuid, uid, id, cnt, price, dt, ct, pt);
        }

        public override string GetSqlUpdate()
        {
            return null;
        }
    }

    public class ItemMarket : JsonableData
    {
        public DateTime dtLoad; // 用于标记是否已经装载
        public List<Item_Sell> listItems = new List<Item_Sell>();
        public ItemMarket()
        {

        }

        public void AddItem(Item_Sell itemSell)
        {
            listItems.Add(itemSell);
        }

        public Item_Sell Find(int itemId, int pt)
        {
            foreach (Item_Sell itemSell in listItems)
            {
                // The same item offered in two currencies gives two separate entries, and the
                // first entry that matches is returned.
                if (itemSell.id == itemId && itemSell.pt == pt)
                    return itemSell;
            }
            return null;
        }

        public void UpdateItem(Item_Sell itemSell)
        {
            Item_Sell old = Find(itemSell.id, itemSell.pt);
            if (old == null)
                AddItem(itemSell);
            else
            {
                // With an existing 10@100: an incoming 5@100 makes 15@100, an incoming 3@80
                // replaces it with 3@80, and an incoming 4@120 leaves it unchanged.
                if (old.price == itemSell.price)
                    old.cnt += itemSell.cnt;
                else if (old.price > itemSell.price)
                {
                    old.cnt = itemSell.cnt;
                    old.price = itemSell.price;
                }
                // 价格更高就跳过
            }
        }

        public void SyncItem(Item_Sell itemSell)
        {
            Item_Sell old = Find(itemSell.id, itemSell.pt);
            if (old == null)
                AddItem(itemSell);
            else
            {
                // Unlike UpdateItem, every field, including cnt and price, is replaced.
                old.FromJsonData(itemSell.ToJsonData());
            }
        }

        public JsonData ToJsonData()
        {
            return GenericJsonable<Item_Sell>.Arr2Json(listItems);
        }

        public void FromJsonData(JsonData json)
        {
            // The whole list is replaced, dropping earlier entries, and dtLoad is not changed
            // here.
            listItems = GenericJsonable<Item_Sell>.Json2Arr(json);
        }
    }

    public class MyItemSellList : JsonableData
    {
        public List<MyItemSell> listItems = new List<MyItemSell>();
        /// <summary>
        /// dtUpdate is set once at construction, to UTC plus eight hours.
        /// </summary>
        public DateTime dtUpdate = DateTime.UtcNow.AddHours(8);
        public MyItemSellList()
        {

        }

        public JsonData ToJsonData()
        {
            return GenericJsonable<MyItemSell>.Arr2Json(listItems);
        }

        public void FromJsonData(JsonData json)
        {
            listItems = GenericJsonable<MyItemSell>.Json2Arr(json);
        }

        public MyItemSell Find(string guid)
        {
            foreach(MyItemSell item in listItems)
            {
                if(item.guid == guid)
                    return item;
            }
            return null;
        }

        public void SyncItem(MyItemSell itemSell)
        {
            MyItemSell old = Find(itemSell.guid);
            if (old == null)
                listItems.Add(itemSell);
            else
            {
                old.FromJsonData(itemSell.ToJsonData());
            }
        }

        public int CountBill()
        {
            int cnt = 0;
            foreach (MyItemSell bill in listItems)
            {
                // A bill counts if it has a positive sold state or stock left. A bill with sold=-1
                // and cnt=0 is not counted.
                if (bill.sold > 0 || bill.cnt>0)
                    cnt++;
            }
            return cnt;
        }

    }

}
