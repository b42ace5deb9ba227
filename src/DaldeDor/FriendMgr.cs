/*
 * Social data records read and written with LitJson. RoleCard describes another player's profile.
 * FriendReq adds a name to the RoleObjData fields and to their SQL insert text, and BlackList
 * reuses FriendReq unchanged. FriendMgr is RoleObjDataMgr set to Friend records.
 */
using LitJson;
using System;

namespace DaldeDor
{
	public class Friend : RoleObjData
	{
		public Friend()
		{
		}
	}

	public class RoleCard : JsonableData
	{
		public EntityIdData id = new EntityIdData();

		public int sex;

		public int channel;

		public int last;

		public RoleLihuiData lihui = new RoleLihuiData();

		public RolePvpData pvp = new RolePvpData();

		public int title;

		public int timestamp;

		public int badge;

		public string honor = string.Empty;

		public string gid = string.Empty;

		public string gname = string.Empty;

		public int gicon;

		public int gframe;

		public RoleVisualData visual = new RoleVisualData();

		public RoleCard()
		{
		}

		public JsonData ToJsonData()
		{
			return new JsonData
			{
				["id"] = id.ToJsonData(),
				["sex"] = sex,
				["ch"] = channel,
				["last"] = last,
				["lihui"] = lihui.ToJsonData(),
				["pvp"] = pvp.ToJsonData(),
				["title"] = title,
				["ts"] = timestamp,
				["badge"] = badge,
				["honor"] = honor,
				["gid"] = gid,
				["gname"] = gname,
				["gicon"] = gicon,
				["gframe"] = gframe,
				["visual"] = visual.ToJsonData()
			};
		}

		/// <summary>
		/// The fields up to badge must be present. honor, the gid group and visual are optional,
		/// and when a key is absent the field keeps its current value. gname, gicon and gframe are
		/// read only when gid exists.
		/// </summary>
		public void FromJsonData(JsonData json)
		{
			id.FromJsonData(json["id"]);
			sex = (int)json["sex"];
			channel = (int)json["ch"];
			last = (int)json["last"];
			lihui.FromJsonData(json["lihui"]);
			pvp.FromJsonData(json["pvp"]);
			title = (int)json["title"];
			timestamp = (int)json["ts"];
			badge = (int)json["badge"];
			if (json.Keys.Contains("honor"))
			{
				honor = (string)json["honor"];
			}
			if (json.Keys.Contains("gid"))
			{
				gid = (string)json["gid"];
				gname = (string)json["gname"];
				gicon = (int)json["gicon"];
				gframe = (int)json["gframe"];
			}
			if (json.Keys.Contains("visual"))
			{
				visual.FromJsonData(json["visual"]);
			}
		}
	}

	public class FriendReq : RoleObjData
	{
		public string name;

		public FriendReq()
		{
		}

		public override JsonData ToJsonData()
		{
			JsonData jsonData = base.ToJsonData();
			jsonData["name"] = name;
			return jsonData;
		}

		public override void FromJsonData(JsonData jData)
		{
			base.FromJsonData(jData);
			name = (string)jData["name"];
		}

		public override string GetSqlInsert()
		{
			// Appends the name to the base insert text as ,name='...'.
			return base.GetSqlInsert() + string.Format(",name='{0}'", EscapeSql(name));
		}

		/// <summary>
		/// Doubles backslashes, then single quotes, so it's becomes it''s; null becomes empty text.
		/// </summary>
		private static string EscapeSql(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}
	}

	public class BlackList : FriendReq
	{
		public BlackList()
		{
		}
	}

	public class FriendMgr : RoleObjDataMgr<Friend>
	{
		public FriendMgr()
		{
		}
	}
}
