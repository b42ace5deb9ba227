/*
 * Defines activity records that convert between LitJson objects and SQL statements.
 * CustomActivityInfo holds an activity's settings and time window, and CustomActivityPool keeps
 * those settings in memory by guid. CustomActivityData holds one user's score for an activity.
 * Each record type calls the base FromJsonData or ToJsonData first and then adds its own keys, and
 * each SQL statement also uses the inherited guid, uid and dt. Text values pass through
 * SqlText.Escape and are quoted, while numbers are written unquoted.
 */
using System;
using LitJson;

namespace DaldeDor
{
    public class CustomActivityInfo : GuidObjData
    {
        public string actName = string.Empty;
        public string name = string.Empty;
        public int petID;
        /// <summary>
        /// 排名规则，越大分数越高
        /// </summary>
        public int ruleType;
        /// <summary>
        /// 持续时间，活动持续多久
        /// </summary>
        public int duration;
        /// <summary>
        /// 展示类型，活动结束之后是否可以查看排行榜
        /// </summary>
        public int publicType;
        /// <summary>
        /// 领取奖励类型，是否可以领取奖励
        /// </summary>
        public int awardType;
        /// <summary>
        /// 活动奖励值，奖励多少
        /// </summary>
        public int awardTotal;
        /// <summary>
        /// 活动类型编码，每种活动对应不同的类型
        /// </summary>
        public int code;
        /// <summary>
        /// Free-form extra settings. In JSON and SQL they are stored as serialized text under the
        /// key ex, not as a nested object.
        /// </summary>
        public JsonData exJson = new JsonData();

        public CustomActivityInfo()
        {}

        public string GetStartTime()
        {
            // The format is month-day hour:minute with no year. Timer.ToDateTime converts the
            // stored dt.
            return Timer.ToDateTime(dt).ToString("MM-dd HH:mm");
        }

        public string GetEndTime()
        {
            // The end time is dt plus duration, so duration must be in the same unit as dt.
            return Timer.ToDateTime(dt + duration).ToString("MM-dd HH:mm");
        }

        /// <summary>
        /// 判断当前是否在活动持续期间
        /// </summary>
        public bool InDuration()
        {
            // The window is half-open. With dt 1000 and duration 3600, the activity is running at
            // 1000 and at 4599 but not at 4600. A duration of zero or less is never running.
            return Timer.TimestampNow() >= dt && Timer.TimestampNow() < (dt + duration);
        }

        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            // Every key must be present with a value of the matching type, or the lookup or cast
            // throws partway through, leaving the earlier fields already assigned.
            this.actName = (string)json["aname"];
            this.name = (string)json["name"];
            this.petID = (int)json["pet"];
            this.ruleType = (int)json["rt"];
            this.duration = (int)json["dur"];
            this.publicType = (int)json["pt"];
            this.awardType = (int)json["at"];
            this.awardTotal = (int)json["award"];
            this.code = (int)json["code"];
            // ex arrives as JSON text and is parsed into a new JsonData. This mirrors ToJsonData,
            // which writes exJson back out as text.
            this.exJson = JsonMapper.ToObject((string)json["ex"]);
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["aname"] = actName;
            json["name"] = name;
            json["pet"] = petID;
            json["rt"] = ruleType;
            json["dur"] = duration;
            json["pt"] = publicType;
            json["at"] = awardType;
            json["award"] = awardTotal;
            json["code"] = code;
            json["ex"] = exJson.ToJson();
            return json;
        }

        public override string GetSqlInsert()
		{
            // Uses the insert-with-set form. ex is exJson serialized to text and then escaped like
            // the other string columns.
            return string.Format("insert into custom_activity_info set guid='{0}',uid={1},dt={2},aname='{3}',name='{4}',pet={5},rt={6},dur={7},pt={8},at={9},award={10},code={11},ex='{12}'",
                                 SqlText.Escape(this.guid),
                                 this.uid,
                                 this.dt,
                                 SqlText.Escape(this.actName),
                                 SqlText.Escape(this.name),
                                 this.petID,
                                 this.ruleType,
                                 this.duration,
                                 this.publicType,
                                 this.awardType,
                                 this.awardTotal,
                                 this.code,
                                 SqlText.Escape(this.exJson.ToJson())
                                 );
		}
    }

    /// <summary>
    /// An in-memory lookup of activity settings by guid.
    /// </summary>
    public class CustomActivityPool
    {
        public System.Collections.Generic.Dictionary<string, CustomActivityInfo> tabCustomActivity = new System.Collections.Generic.Dictionary<string, CustomActivityInfo>();

        public CustomActivityPool()
        {}

        /// <summary>
        /// 添加活动数据
        /// </summary>
        /// <param name="info">活动数据</param>
        public void Add(CustomActivityInfo info)
        {
            // Uses indexer assignment, so adding a second record with the same guid replaces the
            // first instead of throwing.
            tabCustomActivity[info.guid] = info;
        }

        /// <summary>
        /// 通过Guid查找活动数据
        /// </summary>
        /// <param name="guid">guid</param>
        public CustomActivityInfo Get(string guid)
        {
            if (tabCustomActivity.ContainsKey(guid))
            {
                return tabCustomActivity[guid];
            }

            // An unknown guid yields null, so callers must check the result.
            return null;
        }
    }

    /// <summary>
    /// 用作每个用户保存活动数据
    /// </summary>
    public class CustomActivityData : GuidObjData
    {
        /// <summary>
        /// 活动分数
        /// </summary>
        public int score;
        /// <summary>
        /// Read from and written to the JSON key dt_award together with score.
        /// </summary>
        public int dt_award;

        public CustomActivityData()
        {}

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            this.score = (int)jData["score"];
            this.dt_award = (int)jData["dt_award"];
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["score"] = this.score;
            json["dt_award"] = this.dt_award;
            return json;
        }

        public override string GetSqlInsert()
        {
            // The insert sets guid, uid, dt and score; dt_award is written through GetSqlUpdate.
            return string.Format("insert into custom_activity_data set guid='{0}',uid={1},dt={2},score={3}",
                                                             SqlText.Escape(this.guid),
                                                             this.uid,
                                                             this.dt,
                                                             this.score);
        }

        public override string GetSqlUpdate()
        {
            // Rows are matched on both guid and uid, so one activity guid keeps a separate row for
            // each user.
            return string.Format("update custom_activity_data set dt={2},score={3},dt_award={4} where guid='{0}' and uid={1}",
                                                             SqlText.Escape(this.guid),
                                                             this.uid,
                                                             this.dt,
                                                             this.score,
                                                             this.dt_award);
        }

        public override string GetSqlDelete()
        {
            // Deletes only this user's row for the activity.
            return string.Format("delete from custom_activity_data where guid='{0}' and uid={1}",
                                 SqlText.Escape(this.guid),
                                 this.uid);
        }
    }
}
