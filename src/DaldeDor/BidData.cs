/*
 * Holds one auction lot and its bid record, converting both to and from LitJson objects and
 * building SQL text for them. A lot's data string carries the JSON of the pet or item on sale.
 * ParseData turns it into exactly one of pet or item on first use, and the getters, IsPet, IsItem
 * and GetName all go through it. BidRes pairs a guid and uid with a price and ts and writes them
 * with replace into.
 */
using System;
using MMONetworkFrame;
using LitJson;

namespace DaldeDor
{
	// Values of BidData.sts: 0 while the lot is on sale (the market lists only sts 0).
	public static class BidState
	{
		public const int bidding = 0;
	}

	// [guid,uid,price,t,data,buyer,tax]
	[SLua.CustomLuaClass]
	public class BidData : JsonableData, ISqlData
	{
		public string guid;
		public int uid;
		public string uname;
		public int price0;
		public int price;
		public int dt;
		public int step;
		public int t;
		public string data;
		public int buyer;	// 购买者
		public string bname = string.Empty;
		public int tax;
		public int sts; // 开始时间Unix时间戳。 0 = 立即开始。
		public int bts; // 竞标截止日期Unix时间戳。 0 = 无期限。

		public PetData pet;
		public ItemData item;

		/// <summary>
		/// Parsed form of data. Once it is set, ParseData does nothing more, so changing data
		/// afterwards does not change pet or item.
		/// </summary>
		private JsonData jsonData;

		public int pt = 990002;

		public string tableName = "bid_data";

		// 客户端需要的额外数据
		public int dtRefresh;

		public bool IsPet()
		{
			return (GetPetData() != null);
		}

		public bool IsItem()
		{
			return (GetItemData() != null);
		}

		/// <summary>
		/// Every key except refresh is read unconditionally. refresh is optional and leaves
		/// dtRefresh unchanged when absent. Parsing of data happens here too, so data must hold
		/// JSON.
		/// </summary>
		public void FromJsonData(JsonData jsonData)
		{
			guid = (string)jsonData["guid"];
			uid = (int)jsonData["uid"];
			uname = (string)jsonData["uname"];
			pt = (int)jsonData["pt"];
			price0 = (int)jsonData["price0"];
			price = (int)jsonData["price"];
			dt = (int)jsonData["dt"];
			step = (int)jsonData["step"];
			t = (int)jsonData["t"];
			data = (string)jsonData["data"];
			buyer = (int)jsonData["buyer"];
			bname = (string)jsonData["bname"];
			tax = (int)jsonData["tax"];
			sts = (int)jsonData["sts"];
			bts = (int)jsonData["bts"];
			if (jsonData.Keys.Contains("refresh"))
				dtRefresh = (int)jsonData["refresh"];
			ParseData();
		}

		public JsonData ToJsonData()
		{
			JsonData jData = new JsonData();
			jData["guid"] = guid;
			jData["uid"] = uid;
			jData["uname"] = uname;
			jData["pt"] = pt;
			jData["price0"] = price0;
			jData["price"] = price;
			jData["dt"] = dt;
			jData["step"] = step;
			jData["t"] = t;
			jData["data"] = data;
			jData["buyer"] = buyer;
			jData["bname"] = bname;
			jData["tax"] = tax;
			jData["sts"] = sts;
			jData["bts"] = bts;
			// refresh is always written, even though FromJsonData treats it as optional.
			jData["refresh"] = dtRefresh;
			return jData;
		}
		
		public virtual string GetTableName()
		{
			return tableName;
		}
		
		public string GetSqlInsert()
		{
			// Placeholder {3} is used twice, so both the price0 and price columns get the current
			// price. buyer, bname, sts, bts and pt are not part of the insert. String values go
			// through EscapeSql.
			return
				string.Format(
					"insert into {9} set guid='{0}',uid={1},uname='{2}',price0={3},price={3},step={4},dt={5},t={6},tax={7},data='{8}'",
					             EscapeSql(guid), uid, EscapeSql(uname), price, step, dt, t, tax, EscapeSql(data), GetTableName());
		}
		
		public string GetSqlUpdate()
		{
			return null;
		}
		
		public string GetSqlDelete()
		{
			return null;
		}

		/// <summary>
		/// Doubles each backslash and each single quote so the value can sit inside a single-quoted
		/// SQL literal, e.g. a'b becomes a''b. Null passes through as null, which string.Format
		/// prints as empty.
		/// </summary>
		internal static string EscapeSql(string value)
		{
			if (value == null)
				return null;
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		// 解析数据
		public void ParseData()
		{
			if (jsonData == null)
			{
				jsonData = JsonMapper.ToObject(data);
				// A JSON object with a guid key is taken as a pet and anything else becomes an
				// item, so exactly one of pet and item is set.
				if (jsonData.Keys.Contains("guid"))
				{
					pet = new PetData();
					pet.FromJsonData(jsonData);
				}
				else
				{
					item = new ItemData();
					item.FromJsonData(jsonData);
				}
			}

		}

		/// <summary>
		/// Once someone holds the bid, the next bid is price plus step, e.g. price 100 and step 10
		/// give 110. With no buyer the price of 100 stands.
		/// </summary>
		public int BidPrice()
		{
			if (buyer > 0) // 已经有人出价
				return price + step;
			return price;
		}

		public PetData GetPetData()
		{
			ParseData();
			return pet;
		}

		public ItemData GetItemData()
		{
			ParseData();
			return item;
		}

		/// <summary>
		/// Falls back to the item when the data did not parse as a pet.
		/// </summary>
		public string GetName()
		{
			if (GetPetData() != null)
				return GetPetData().info.GetName();
			return GetItemData().info.GetName();
		}
	}

	public class BidRes : GuidObjData
	{

		public int price;
		public int ts;
		public int pt = 990002;

		public override JsonData ToJsonData()
		{
			JsonData jsonData = base.ToJsonData();
			jsonData["pt"] = pt;
			jsonData["price"] = price;
			jsonData["ts"] = ts;
			return jsonData;
		}
		
		public override void FromJsonData(JsonData json)
		{
			base.FromJsonData (json);
			pt = (int)json["pt"];
			price = (int)json["price"];
			ts = (int)json["ts"];
		}

		public override string GetTableName()
		{
			return "bid_res";
		}
		
		/// <summary>
		/// replace into overwrites any existing row that collides on the table's key instead of
		/// failing.
		/// </summary>
		public override string GetSqlInsert()
		{
			return string.Format("replace into {0} set guid='{1}',uid={2},price={3},ts={4}", 
			                     GetTableName(), BidData.EscapeSql(guid), uid, price, ts);
		}
		
		public override string GetSqlUpdate()
		{
			// Only ts changes, and only for the row matching both guid and uid.
			return string.Format("update {0} set ts={3} where guid='{1}' and uid={2} ", 
			                     GetTableName(), BidData.EscapeSql(guid), uid, ts);
		}
		
		public override string GetSqlDelete()
		{
			return null;
		}
	}
}
