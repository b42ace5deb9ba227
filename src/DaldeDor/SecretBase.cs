/*
 * Holds a player's secret base: level, name, map, score, three guard slots, fifteen npc display
 * slots and a free-form JSON data object. The npcs array is the working copy but is persisted only
 * through data["npcs"], so AddNpc and RemoveNpc repack it after each change and FromJsonData
 * restores it after loading. data travels as plain JSON in ToJsonData but zipped in GetSqlUpdate,
 * and FromJsonData accepts either form. SecretBaseMgr holds a list of bases read from and written
 * to a JSON array.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using MMONetworkFrame;

namespace DaldeDor {
    public class SecretBase: JsonableData, ISqlData {
        public int uid = 0;			//玩家id
		public int mapId = 0;
		public int lv = 0;
		public string name = null;
		public int score = 0;
        /// <summary>
        /// 0 marks an empty slot.
        /// </summary>
        public int[] npcs = new int[15];		//给玩家看的展示	
		public int[] guards = new int[3] {0, 0, 0};		//守护的npc 0表示空槽
		public int[] guardAi = new int[3] { 0, 0, 0 };
		public int[] guardItem = new int[3] { 0, 0, 0 };
		public JsonData data = new JsonData ();
		/// <summary>
		/// Finds the Monday of dt's week, treating Sunday as the end of the week before: a
		/// Wednesday steps back 2 days, while a Sunday first steps to Saturday and then back 5. The
		/// result is that Monday's Timer.GetDayShort value times 100, plus 19.
		/// </summary>
		public static int GetPidOfDate(DateTime dt) {
			if (dt.DayOfWeek == DayOfWeek.Sunday) {
				return GetPidOfDate(dt.AddDays (-1));
			} else {
				return Timer.GetDayShort(dt.AddDays(1 - (int)dt.DayOfWeek)) * 100 + 19;
			}
		}
		public static int GetPidOfToday() {
			// Uses local time, not UTC.
			return GetPidOfDate (DateTime.Now);
		}
        public void FromJsonData(JsonData json){
            uid = (int)json["uid"];
            mapId = (int)json["map"];
            lv = (int)json["lv"];
            name = (string)json["name"];
            score = (int)json["score"];
			for (int i = 0; i < guards.Length; i++) {
				guards[i] = (int)json["guard" + i.ToString()];
				guardItem[i] = (int)json["item" + i.ToString()];
				guardAi[i] = (int)json["ai" + i.ToString()];
			}
			if (json.Keys.Contains ("data")) {
				string dataStr = (string)json ["data"];
				if (!string.IsNullOrEmpty (dataStr)) {
					// A leading '{' marks plain JSON; anything else is unzipped first.
					if (dataStr [0] == '{') {
						// json
						data = JsonMapper.ToObject (dataStr);
					} else {
						// zip
						data = JsonMapper.ToObject (ZipString.Unzip (dataStr));
					}
				}
			}
			RestoreNpcs ();
        }
		/// <summary>
		/// Counts up to the highest filled of slots 1 and 2, and returns at least 1 even when slot
		/// 0 is empty.
		/// </summary>
		public int GuardCount {
			get {
				if (guards [2] > 0) {
					return 3;
				} else if (guards [1] > 0) {
					return 2;
				}
				return 1;
			}
		}
		public int GetGuardIdx(int guardNpcId) {
			for (int i = 0; i < guards.Length; i++) {
				if (guards [i] == guardNpcId)
					return i;
			}
			return -1;
		}
		public int GetNpcIdx(int npcId) {
			for (int i = 0; i < npcs.Length; i++) {
				if (npcs [i] == npcId)
					return i;
			}
			return -1;
		}
		public int GetNpcSpaceIdx() {
			for (int i = 0; i < npcs.Length; i++) {
				if (npcs [i] == 0)
					return i;
			}
			return -1;
		}
		public int RemoveNpc(int npcId) {
			int idx = GetNpcIdx (npcId);
			if (idx >= 0) {
				npcs [idx] = 0;
				PackNpcs2Json ();
			}
			return idx;
		}
		public void PackNpcs2Json() {
			JsonData arr = new JsonData ();
			arr.SetJsonType (JsonType.Array);
			for (int i = 0; i < npcs.Length; i++) {
				arr.Add (npcs [i]);
			}
			data ["npcs"] = arr;
		}
		public void RestoreNpcs() {
			if (data.Keys.Contains ("npcs")) {
				// Copies the stored entries in order; slots past the stored array's length keep
				// their current values.
				for (int i = 0; i < data ["npcs"].Count; i++) {
					npcs [i] = (int)data ["npcs"] [i];
				}
			}
		}
		public int AddNpc(int npcId) {
			int idx = GetNpcSpaceIdx ();
			if (idx >= 0) {
				npcs [idx] = npcId;
				PackNpcs2Json ();
			}
			return idx;
		}
        public JsonData ToJsonData(){
            JsonData json = new JsonData();
            json["uid"] = uid;
            json["map"] = mapId;
            json["lv"] = lv;
            json["name"] = name;
            json["score"] = score;
			for (int i = 0; i < guards.Length; i++) {
				json["guard" + i.ToString()] = guards[i];
				json["item" + i.ToString()] = guardItem[i];
				json["ai" + i.ToString()] = guardAi[i];
			}
			json["data"] = data == null ? string.Empty : data.ToJson();
            return json;
        }

		private static string EscapeSql(string value) {
			if (value == null)
				return null;
			return value.Replace ("\\", "\\\\").Replace ("'", "\\'");
		}

        public string GetSqlUpdate() {
			// Argument {4} is uid for the where clause; score is not part of this statement.
			return string.Format ("update secretbase set lv={0},name='{1}',map={2},data='{3}',guard0={5},guard1={6},guard2={7},item0={8},item1={9},item2={10},ai0={11},ai1={12},ai2={13} where uid={4}", 
				lv, 
				EscapeSql (name), 
				mapId, 
				EscapeSql (ZipString.Zip(data.ToJson())), 
				uid,
				guards[0],
				guards[1],
				guards[2],
				guardItem[0],
				guardItem[1],
				guardItem[2],
				guardAi[0],
				guardAi[1],
				guardAi[2]				
			);
        }

		public string GetSqlInsert() {
			// The doubled braces are Format escapes that yield data='{}', which FromJsonData later
			// reads as plain JSON.
			return string.Format ("insert into secretbase set uid={0},lv={1},name='{2}',data='{{}}'",
				uid,
				lv,
				EscapeSql (name)
			);
		}
		public string GetSqlDelete() {
			return string.Empty;
		}
    }

    public class SecretBaseMgr: JsonableData {
	    public List<SecretBase> list = new List<SecretBase>();
		public DateTime dtLoad;

        public SecretBaseMgr(){
            
        }
		public void SortListByScore(){
			// Sorts ascending by score, compared by subtraction.
			list.Sort(delegate(SecretBase left, SecretBase right){
				return left.score - right.score;
			});
		}
        public void FromJsonData(JsonData json){
            GenericJsonable<SecretBase>.Json2Arr(json, list);
        }

        public JsonData ToJsonData(){
            return GenericJsonable<SecretBase>.Arr2Json(list);
        }        
    }
}
