/*
 * Keeps an in-memory set of bids that can be looked up by guid in `table` and enumerated in
 * `list`, and converts that set to and from JSON. FromJsonData replaces the whole set, while
 * Refresh merges incoming bids one by one through Update. Both stamp dtLoad with UTC plus eight
 * hours. ToJsonData sends only bids that have not expired, and stops once a configured maximum is
 * reached.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    public class AuctionMgr : JsonableData
    {
        public DateTime dtLoad;  // 这里稍微多储存一点拍卖行的数据，以实际时间为准，超时不再显示
        /// <summary>
        /// `table` and `list` hold the same BidData instances. Add and Remove change both of them
        /// together, and Update edits the shared instance in place, so the two collections stay in
        /// step.
        /// </summary>
        public Dictionary<string, BidData> table = new Dictionary<string, BidData>();
        public List<BidData> list = new List<BidData>();
        public JsonData ToJsonData()
        {
            JsonData result = new JsonData();
            result.SetJsonType(JsonType.Array);
            int cnt = 0;
            int maxCnt = ConstVal.GetVal("MaxBidDataForClient", 3000);  // 每次只发有限的数量
            foreach (BidData bid in table.Values)
            {
                // A bid whose dt is not later than now is skipped and does not count toward
                // maxCnt.
                if (bid.dt > Timer.TimestampNow())  // 过滤掉已经过期的
                {
                    result.Add(bid.ToJsonData());
                    cnt++;
                    if (cnt >= maxCnt)
                        break;
                }
            }
            return result;
        }

        public void FromJsonData(JsonData json)
        {
            table.Clear();
            list.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                BidData bid = new BidData();
                bid.FromJsonData(json[i]);
                // `table` was just cleared, so a guid repeated inside the same array makes
                // Dictionary.Add throw, leaving only the bids read before it.
                table.Add(bid.guid, bid);
                list.Add(bid);
            }
            dtLoad = DateTime.UtcNow.AddHours(8);
        }

        public void Add(BidData data)
        {
            // Throws on a guid that is already present. Use Update when the bid may already exist.
            table.Add(data.guid, data);
            list.Add(data);
        }

        public void Remove(BidData data)
        {
            table.Remove(data.guid);
            list.Remove(data);
        }

        public void Update(BidData data)
        {
            BidData old = Find(data.guid);
            if (old == null)
                Add(data);
            else
            {
                // The JSON round trip copies every field onto the existing instance, so any
                // reference to `old` already held in `list` sees the new values.
                old.FromJsonData(data.ToJsonData());
            }
        }

        public BidData Find(string guid)
        {
            if (table.ContainsKey(guid))
                return table[guid];
            return null;
        }

        public List<BidData> FindByUID(int uid)
        {
            List<BidData> lst = new List<BidData>();
            // This is a linear scan over every bid. An unknown uid returns an empty list, not
            // null.
            foreach(BidData bid in table.Values)
            {
                if (bid.uid == uid)
                    lst.Add(bid);
            }
            return lst;
        }

        public void Refresh(JsonData json)
        {
            for (int i = 0; i < json.Count; i++)
            {
                BidData bid = new BidData();
                bid.FromJsonData(json[i]);
                this.Update(bid);
            }
            // Unlike FromJsonData, bids missing from `json` stay in the set. Refresh only adds
            // bids or overwrites them.
            dtLoad = DateTime.UtcNow.AddHours(8);
        }

    }
}
