/*
 * Data shapes for guilds: the guild record itself, one member's guild standing, and a log entry
 * for an attack between guilds. Each converts to and from flat LitJson objects. The guild and log
 * types also emit SQL insert text, with string values passed through SqlText.Escape. Readers treat
 * some keys as optional and fill only what is present, leaving field defaults otherwise.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //--- 公会Guild相关
    public class Guild : JsonableData,ISqlData {
        public string gid = string.Empty;
        public string name = string.Empty;
        public string intro = string.Empty;
        public int lv = 1;
        public int tp = 0;
        public int icon = 0;
        public int icon_frame = 11;
        public int score = 0;
        public int tech = 0;
        public int badge = 0;
        public int dt = 0;
        public int mb = 0;
        public int dt_load = 0;
        public int online = 0;
        public int dt_online = 0;
        /// <summary>
        /// Seven option slots, serialized as separate keys opt0 through opt6 rather than as an
        /// array.
        /// </summary>
        public int[] opts = new int[7];
        public int fp = 0;
        public int ftimes = 0;
        /// <summary>
        /// Guard teams are neither written by ToJsonData nor read by FromJsonData.
        /// </summary>
        public List< FightTeam > guards = new List<FightTeam>();
        public int pid = 0;

        public Guild()
        {

        }

        public void RandomShuffleGuards()
        {
            FightTeam.KnuthDurstenfeldShuffle(guards);
        }

        //ToJsonData
        public JsonData ToJsonData()
        {
            // dt_load, online, dt_online and guards are not written. opts is flattened into one
            // key per slot below.
            JsonData jsonData = new JsonData();
            jsonData["gid"] = gid;
            jsonData["name"] = name;
            jsonData["intro"] = intro;
            jsonData["lv"] = lv;
            jsonData["tp"] = tp;
            jsonData["icon"] = icon;
            jsonData["icon_frame"] = icon_frame;
            jsonData["score"] = score;
            jsonData["tech"] = tech;
            jsonData["badge"] = badge;
            jsonData["dt"] = dt;
            jsonData["mb"] = mb;
            jsonData["fp"] = fp;
            jsonData["ftimes"] = ftimes;
            jsonData["pid"] = pid;
            for (int i = 0; i < opts.Length; ++i)
            {
                // With seven slots the keys are opt0..opt6, so changing the length of opts changes
                // the key set.
                jsonData["opt" + i] = opts[i];
            }
            return jsonData;
        }  
        //FromJsonData
        public void FromJsonData(JsonData jsonData)
        {
            gid = (string)jsonData["gid"];
            name = (string)jsonData["name"];
            intro = (string)jsonData["intro"];
            lv = (int)jsonData["lv"];
            tp = (int)jsonData["tp"];
            icon = (int)jsonData["icon"];
            icon_frame = (int)jsonData["icon_frame"];
            score = (int)jsonData["score"];
            tech = (int)jsonData["tech"];
            badge = (int)jsonData["badge"];
            dt = (int)jsonData["dt"];
            mb = (int)jsonData["mb"];
            // The presence of fp alone gates both reads, so data carrying fp must also carry
            // ftimes.
            if (jsonData.Keys.Contains("fp"))
            {
                fp = (int)jsonData["fp"];
                ftimes = (int)jsonData["ftimes"];
            }
            if (jsonData.Keys.Contains("pid"))
            {
                pid = (int)jsonData["pid"];
            }
            // opt0 gates the whole block, and each slot is then checked on its own. With only opt0
            // and opt1 present, slots 2 to 6 keep their current values.
            if (jsonData.Keys.Contains("opt0"))
            {
                for (int i = 0; i < opts.Length; ++i)
                {
                    if (jsonData.Keys.Contains("opt" + i))
                    {
                        opts[i] = (int)jsonData["opt" + i];
                    }
                }
            }
        }
        //GetSqlInsert
        public string GetSqlInsert()
        {
            // Only gid, name, intro, icon, icon_frame, badge, tp and dt are inserted. lv, score,
            // tech, mb, fp, ftimes, pid and the options are not part of this statement.
            return string.Format("insert into guild set gid='{0}',name='{1}',intro='{2}',icon={3},icon_frame={4},badge={5},tp={6},dt={7}", SqlText.Escape(gid), SqlText.Escape(name), SqlText.Escape(intro), icon,icon_frame,badge,tp,dt);
         }
        //GetSqlUpdate
        public string GetSqlUpdate()
        {
            return null;
        }
        public string GetSqlDelete()
        {
            return null;
        }
    }
    //公会成员角色信息
    public class RoleGuild : JsonableData
    { 
        public int uid=0;
        public string name= string.Empty;
        public string gid= string.Empty;
        public int dt = 0;
        public int priv = 0;
        public int score = 0;
        public int rank = 0;
        public int dt_ann = 0;//最后一次访问公告

		public int guard_item=0;//守护狮(径) 装备item guid
		public int guard_ai=0;  //守护狮(径) 阵型ai

        public RoleGuild()
        {

        }
        
        /// <summary>
        /// Accepts either a single object or an array; for an array, only the first element is
        /// read. An empty array returns without changing any field. uid, gid, dt and priv must be
        /// present; the other keys are optional.
        /// </summary>
        public void FromJsonData(JsonData json) {
            if (json.IsArray) {
                if (json.Count == 0) {
                    return;
                }
                json = json[0];
            }
            uid = (int)json["uid"];
            gid = (string)json["gid"];
            dt = (int)json["dt"];
            priv = (int) json["priv"];
            if (json.Keys.Contains("name"))
            {
                name = (string)json["name"];
            }
            if (json.Keys.Contains("rank"))
            {
                rank = (int)json["rank"];
            }
            if (json.Keys.Contains("score"))
            {
                score = (int)json["score"];
            }
            if (json.Keys.Contains("dt_ann"))
            {
                dt_ann = (int)json["dt_ann"];
            }
			// guard_ai is read only together with guard_item, so data with guard_item must carry
			// both.
			if (json.Keys.Contains("guard_item"))
			{
				guard_item = (int)json["guard_item"];
				guard_ai = (int)json["guard_ai"];
			}
        }

        public JsonData ToJsonData() {
            JsonData jd = new JsonData();
            jd["uid"] = uid;
            jd["gid"] = gid;
            jd["dt"] = dt;
            jd["priv"] = priv;
            jd["name"] = name;
            jd["rank"] = rank;
            jd["score"] = score;
			jd["guard_item"] = guard_item;
			jd["guard_ai"] = guard_ai;
            return jd;
        }   
    }

    public class GuildAttackLog : JsonableData,ISqlData
    {
        public string gid;
        public string gname;    //攻方公会名
        public int uid;
        public string name;     //攻方角色名
        public string tgid;
        public string tname;
        public int res = 0;
        public int delta = 0;   //公会占领度变化
        public int tdelta = 0;  //防方公会占领度变化
        public string fr;
        public int dt;

        public GuildAttackLog()
        {

        }

        /// <summary>
        /// Every field is read without a presence check, so all eleven keys must be present.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            gid = (string)json["gid"];
            gname = (string)json["gname"];
            uid = (int)json["uid"];
            name = (string)json["name"];
            
            tgid = (string)json["tgid"];
            tname = (string)json["tname"];
            res = (int)json["res"];
            delta = (int)json["delta"];
            tdelta = (int)json["tdelta"];
            fr = (string)json["fr"];
            dt = (int)json["dt"];
        }

        public JsonData ToJsonData()
        {
            JsonData jd = new JsonData();
            jd["gid"] = gid;
            jd["gname"] = gname;
            jd["uid"] = uid;
            jd["name"] = name;
            jd["tgid"] = tgid;
            jd["tname"] = tname;
            jd["res"] = res;
            jd["delta"] = delta;
            jd["tdelta"] = tdelta;
            jd["fr"] = fr;
            jd["dt"] = dt;
            return jd;
        }

        public string GetSqlInsert()
        {
            // Placeholders follow the column order, not the field order: tdelta and gname come
            // last as {9} and {10}.
            return string.Format("insert into guild_attack_log set gid='{0}',uid={1},name='{2}',tgid='{3}',tname='{4}',res={5},delta={6},fr='{7}',dt={8},tdelta={9},gname='{10}'", SqlText.Escape(gid), uid, SqlText.Escape(name), SqlText.Escape(tgid), SqlText.Escape(tname), res, delta, SqlText.Escape(fr), dt,tdelta,SqlText.Escape(gname));
        }

        public string GetSqlUpdate()
        {
            // Returns an empty string where Guild and GuidObjData return null, so a null check
            // does not treat the two alike.
            return string.Empty;
        }

        public string GetSqlDelete()
        {
            return string.Empty;
        }
    }

}
