/*
 * Keeps attack log entries for a secret base. SecretBaseAttackLog converts to JSON and to an
 * insert statement. SecretBaseAttackLogMgr holds a list of these entries: Sort orders it newest
 * first by dt, Truncate cuts it to a fixed length, and the lookups scan in list order, so they
 * return the newest match only after Sort has run.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LitJson;

namespace DaldeDor
{
    public class SecretBaseAttackLog : JsonableData,ISqlData
    {
        public int uid = 0;
        public int id = 0;
        public int dt = 0;
        public string ex = string.Empty;
        public string name;
        public string tname;
        public string fr;
        public int res;
        public int delta;
        /// <summary>
        /// Optional on read, like ex, and neither field is part of the insert statement.
        /// </summary>
        public int dt1 = 0;

        public SecretBaseAttackLog():base()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData log = new JsonData();
            log["uid"] = uid;
            log["id"] = id;
            log["dt"] = dt;
            log["name"] = name;
            log["tname"] = tname;
            log["res"] = res;
            log["delta"] = delta;
            log["fr"] = fr;
            log["dt1"] = dt1;
            log["ex"] = ex;
            return log;
        }

        /// <summary>
        /// uid, id, dt, name, tname, res, delta and fr are required; dt1 and ex keep their defaults
        /// when absent.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            uid = (int)json["uid"];
            id = (int)json["id"];
            dt = (int)json["dt"];
            name = (string)json["name"];
            tname = (string)json["tname"];
            res = (int)json["res"];
            delta = (int)json["delta"];
            fr = (string)json["fr"];
            if(json.Keys.Contains("dt1"))
            {
                dt1 = (int)json["dt1"];
            }
            if(json.Keys.Contains("ex"))
            {
                ex = (string)json["ex"];
            }
        }

        /// <summary>
        /// Escapes the same way as PetEgg.EscapeSql: backslashes are doubled first, then quotes are
        /// escaped, and null passes through.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public string GetSqlInsert()
        {
            return string.Format("insert into secretbase_attack_log set uid={0},id={1},dt={2},name='{3}',tname='{4}',res={5},fr='{6}',delta={7}",
                uid, id, dt, EscapeSql(name), EscapeSql(tname), res, EscapeSql(fr), delta);
        }

        public string GetSqlUpdate()
        {
            return string.Empty;
        }

        public string GetSqlDelete()
        {
            return string.Empty;
        }
    }

    public class SecretBaseAttackLogMgr : JsonableData
    {
        public List<SecretBaseAttackLog> listLog = new List<SecretBaseAttackLog>();

        public SecretBaseAttackLogMgr():base()
        {
        }

        /// <summary>
        /// Compares targetUid with id, not with uid, and returns the first hit, which is the most
        /// recent one only if Sort ran first.
        /// </summary>
        public SecretBaseAttackLog LastLogAttack(int targetUid)
        {
            for(int i = 0; i < listLog.Count; ++ i)
            {
                if (targetUid == listLog[i].id)
                {
                    return listLog[i];
                }
            }
            return null;
        }
        /// <summary>
        /// A return of 0 means there is no entry for that target.
        /// </summary>
        public int LastTimeAttack(int targetUid)
        {
            SecretBaseAttackLog log = LastLogAttack(targetUid);
            if(null == log)
            {
                return 0;
            }
            return log.dt;
        }

        public void Sort()
        {
            // Sorts in descending order of dt, so entries at 100 and 200 come out as 200, then
            // 100.
            listLog.Sort((left, right) => { return right.dt - left.dt; });
        }

        /// <summary>
        /// Keeps the first keepCount entries, which after Sort are the newest. A keepCount equal to
        /// or above the count changes nothing.
        /// </summary>
        public void Truncate(int keepCount)
        {
            if (listLog.Count > keepCount)
            {
                listLog.RemoveRange(keepCount, listLog.Count - keepCount);
            }
        }

        /// <summary>
        /// Returns the first entry whose fr equals frGuid, or null.
        /// </summary>
        public SecretBaseAttackLog FindByFr(string frGuid)
        {
            for(int i = 0; i < listLog.Count; ++ i)
            {
                if(listLog[i].fr == frGuid)
                {
                    return listLog[i];
                }
            }
            return null;
        }

        public JsonData ToJsonData()
        {
            return GenericJsonable<SecretBaseAttackLog>.Arr2Json(listLog);
        }
        /// <summary>
        /// The JSON form is a bare array, and the list is replaced rather than appended to.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            listLog = GenericJsonable<SecretBaseAttackLog>.Json2Arr(json);
        }
    }
}
