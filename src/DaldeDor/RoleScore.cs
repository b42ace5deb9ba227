/*
 * Leaderboard records: RoleScore adds score, name and val to RoleObjData's JSON and SQL forms;
 * MyScoreRank adds a role's rank and the list total and derives a percentage from them;
 * ScoreToplist bundles RoleScore entries under an id and a name for JSON.
 */
using System;
using System.Collections.Generic;

namespace DaldeDor
{
    public class RoleScore : RoleObjData
    {
        public int score;
        public string name;

        public string val = string.Empty;

        public RoleScore() { }
        public override void FromJsonData(LitJson.JsonData jData)
        {
            base.FromJsonData(jData);
            score = (int)jData["score"];
            name = (string)jData["name"];
            val = (string)jData["val"];
        }

        public override LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = base.ToJsonData();
            json["score"] = (LitJson.JsonData)score;
            json["name"] = (LitJson.JsonData)name;
            json["val"] = (LitJson.JsonData)val;
            return json;
        }
        /// <summary>
        /// Under MySQL's insert ignore, a row that would duplicate a unique key is skipped instead
        /// of raising an error; name and val are escaped before being embedded.
        /// </summary>
        public override string GetSqlInsert()
        {
            return string.Format("insert ignore score set uid={0},id={1},dt={2},score={3},name='{4}',val='{5}'"
                , uid
                , id
                , dt
                , score
                , EscapeSql(name)
                , EscapeSql(val));
        }
        /// <summary>
        /// Only dt and score change, and uid and id ({0}, {1}) select the row; name and val keep
        /// their inserted values.
        /// </summary>
        public override string GetSqlUpdate()
        {
            return string.Format("update score set dt={2},score={3} where uid={0} and id={1}"
                , uid
                , id
                , dt
                , score);
        }
        /// <summary>
        /// Null or empty input comes back unchanged; otherwise backslashes and quotes are doubled,
        /// e.g. a\b'c becomes a\\b''c.
        /// </summary>
        private static string EscapeSql(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            return s.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
    public class MyScoreRank : RoleScore
    {
        public int rank;
        public int total;
        public MyScoreRank() { }

        public override void FromJsonData(LitJson.JsonData jData)
        {
            base.FromJsonData(jData);
            rank = (int)jData["rank"];
            total = (int)jData["total"];
        }

        public override LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = base.ToJsonData();
            json["rank"] = (LitJson.JsonData)rank;
            json["total"] = (LitJson.JsonData)total;
            return json;
        }
        /// <summary>
        /// Integer arithmetic: total 200 and rank 50 give 100*150/200 = 75; a total of 0 gives 0.
        /// </summary>
        public int percent
        {
            get
            {
                int perc = 0;
                if (total > 0)
                {
                    perc = (100 * (total - rank) / total);
                }
                return perc;
            }
        }
    }
    public class ScoreToplist : JsonableData
    {
        public int toplistId;
        public string toplistName;

        public List<RoleScore> listScore = new List<RoleScore>();

        public ScoreToplist() { }
        public LitJson.JsonData ToJsonData()
        {
            return new LitJson.JsonData()
            {
                ["listId"] = (LitJson.JsonData)toplistId,
                ["name"] = (LitJson.JsonData)toplistName,
                ["list"] = GenericJsonable<RoleScore>.Arr2Json(listScore),
            };
        }
        public void FromJsonData(LitJson.JsonData json)
        {
            toplistId = (int)json["listId"];
            toplistName = (string)json["name"];
            // Replaces the list rather than appending to it.
            listScore = GenericJsonable<RoleScore>.Json2Arr(json["list"]);
        }
    }
}
