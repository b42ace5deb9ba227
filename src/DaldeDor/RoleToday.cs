/*
 * Per-role, per-game-day counters stored as a JSON object of named integers, bumped with AddTimes
 * and AddVal and read with GetTimes and GetVal, which return 0 for absent names. The object
 * travels as a JSON string both in ToJsonData's data field and in the data column of the SQL built
 * here, with the row keyed by uid and dt.
 */
using System;
using System.Linq;

namespace DaldeDor
{
    public class RoleToday : JsonableData, ISqlData
    {
        public int uid;
        public int dt; // game day
        public LitJson.JsonData jdata = new LitJson.JsonData();

        /// <summary>
        /// Defaults to the current game day; FromJsonData overwrites it.
        /// </summary>
        public RoleToday()
        {
            dt = Timer.GameNowDay();
        }
        public int GetTimes(string what)
        {
            if (jdata.Keys.Contains(what))
            {
                return (int)jdata[what];
            }
            return 0;
        }
        /// <summary>
        /// A missing name starts at 1.
        /// </summary>
        public void AddTimes(string what)
        {
            if (jdata.Keys.Contains(what))
            {
                jdata[what] = (LitJson.JsonData)(1 + (int)jdata[what]);
            }
            else
            {
                jdata[what] = (LitJson.JsonData)1;
            }
        }
        public int GetVal(string what)
        {
            if (jdata.Keys.Contains(what))
            {
                return (int)jdata[what];
            }
            return 0;
        }
        public void SetVal(string what, int val)
        {
            jdata[what] = (LitJson.JsonData)val;
        }
        /// <summary>
        /// A missing name starts at delta.
        /// </summary>
        public void AddVal(string what, int delta)
        {
            if (jdata.Keys.Contains(what))
            {
                jdata[what] = (LitJson.JsonData)(delta + (int)jdata[what]);
            }
            else
            {
                jdata[what] = (LitJson.JsonData)delta;
            }
        }

        //  JsonableData impl { //
        public void FromJsonData(LitJson.JsonData json)
        {
            uid = (int)json["uid"];
            dt = (int)json["dt"];
            // data must hold a JSON string, which is parsed back into an object.
            jdata = LitJson.JsonMapper.ToObject((string)json["data"]);
        }
        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = new LitJson.JsonData()
            {
                ["uid"] = (LitJson.JsonData)uid,
                ["dt"] = (LitJson.JsonData)dt,
                ["data"] = (LitJson.JsonData)jdata.ToJson(),
            };
            return json;
        }

        //  JsonableData impl } //

        public string GetSqlInsert()
        {
            return string.Format("Insert today set uid={0},dt={1},data='{2}'"
                , uid
                , dt
                , EscapeSql(jdata.ToJson()));
        }
        /// <summary>
        /// MySQL replace writes the row whether or not one already exists for the key.
        /// </summary>
        public string GetSqlUpdate()
        {
            return string.Format("replace today set data='{2}',uid={0},dt={1}"
                , uid
                , dt
                , EscapeSql(jdata.ToJson()));

        }
        private static string EscapeSql(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            return s.Replace("\\", "\\\\").Replace("'", "''");
        }
        /// <summary>
        /// Removes only the row for this uid and this dt.
        /// </summary>
        public string GetSqlDelete()
        {
            return string.Format("delete from today where uid={0} and dt={1}"
                , uid
                , dt);
        }
    }
 
}
