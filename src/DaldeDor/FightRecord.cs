/*
 * Holds one recorded fight: ids, mode, times, each side's cups, cup changes and kills, the two
 * sides' entity ids and the raw record nodes as JSON. FromJsonData accepts each side as an object
 * or as JSON text, and accepts the record data inline or as a zipped string. ToJsonData always
 * writes objects and inline data. RestorePersonData must run after the nodes are loaded; it
 * rebuilds the two teams from the fighters listed in the first node.
 */
using System;
using LitJson;
using SLua;

namespace DaldeDor
{
    public class FightRecord : JsonableData
    {
        public FightRecord()
        {
            // Both sides get an EntityIdData up front, so FromJsonData can fill them in place.
            for (int i = 0; i < 2; i++)
            {
                side[i] = new EntityIdData();
            }

            // recordNodes starts as an empty JSON array, so a fresh record serializes its data as
            // an array.
            recordNodes.SetJsonType(JsonType.Array);
        }

        public int GetUID0()
        {
            return side[0].serial;
        }

        public int GetUID1()
        {
            // A positive side1uid overrides the serial of side 1. It is not part of the JSON, so
            // it holds only while set on this object.
            if (side1uid > 0)
                return side1uid;
            return side[1].serial;
        }

        public void FromJsonData(JsonData json)
        {
            this.guid = (string)json["guid"];
            this.arena = (int)json["arena"];
            // mode, activity and tStart are optional. Absent keys leave the current values, which
            // are 0 on a new record.
            if (json.Keys.Contains("mode"))
                this.mode = (int)json["mode"];
            if (json.Keys.Contains("activity"))
                this.activity = (int)json["activity"];
            this.t = (int)json["t"];
            if (json.Keys.Contains("tStart"))
                this.tStart = (int)json["tStart"];
            this.play_times = (int)json["pt"];
            this.cups[0] = (int)json["c0"];
            this.cups[1] = (int)json["c1"];
            this.winSide = (int)json["win"];
            this.cupDelta[0] = (int)json["d0"];
            this.cupDelta[1] = (int)json["d1"];
            this.kill[0] = (int)json["k0"];
            this.kill[1] = (int)json["k1"];

            // A side may be stored as an object or as its JSON text. The text is parsed first, so
            // EntityIdData.FromJsonData always receives an object.
            if (json["side0"].IsString)
            {
                this.side[0].FromJsonData(JsonMapper.ToObject((string)json["side0"]));
            }
            else
            {
                this.side[0].FromJsonData(json["side0"]);
            }

            if (json["side1"].IsString)
            {
                this.side[1].FromJsonData(JsonMapper.ToObject((string)json["side1"]));
            }
            else
            {
                this.side[1].FromJsonData(json["side1"]);
            }

            // A string data value is zipped JSON text, which is unzipped and then parsed; any
            // other value is taken as the nodes themselves.
            if (json["data"].IsString)
            {
                string unziped = MMONetworkFrame.ZipString.Unzip((string)json["data"]);
                this.recordNodes = JsonMapper.ToObject(unziped);
            } else {
                this.recordNodes = json["data"];
            }
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["guid"] = this.guid;
            jData["arena"] = this.arena;
            // The optional keys are always written and the data is written inline and unzipped, so
            // FromJsonData reads this output by its non-string branches.
            jData["mode"] = this.mode;
            jData["activity"] = this.activity;
            jData["t"] = this.t;
            jData["tStart"] = this.tStart;
            jData["pt"] = this.play_times;
            jData["c0"] = cups[0];
            jData["c1"] = cups[1];
            jData["win"] = winSide;
            jData["d0"] = cupDelta[0];
            jData["d1"] = cupDelta[1];
            jData["k0"] = kill[0];
            jData["k1"] = kill[1];
            jData["side0"] = this.side[0].ToJsonData();
            jData["side1"] = this.side[1].ToJsonData();
            jData["data"] = recordNodes;

            return jData;
        }

        /// <summary>
        /// Expects recordNodes to hold at least one node whose fighters array has an entry for each
        /// of the two sides.
        /// </summary>
        public void RestorePersonData()
        {
            teams[0] = new FightTeam();
            teams[1] = new FightTeam();

            JsonData fightData = recordNodes[0];
            JsonData jFighters = fightData["fighters"];
            if (jFighters[0].Keys.Contains("teams")) //多队伍的战报
            {
                // Only the first team of such a side is kept.
                teams[0] = GenericJsonable<FightTeam>.Json2Arr(jFighters[0]["teams"])[0];
            }
            else
            {
                teams[0].FromJsonData(jFighters[0]["team"]);
            }
            if (jFighters[1].Keys.Contains("teams"))
            {
                teams[1] = GenericJsonable<FightTeam>.Json2Arr(jFighters[1]["teams"])[0];
            }
            else
            {
                teams[1].FromJsonData(jFighters[1]["team"]);
            }
        }

        public string guid;

        public int arena;

        public int activity;

        public int t;

        public int tStart;

        public int play_times;

        public int[] cups = new int[2];

        public int[] cupDelta = new int[2];

        public int winSide;

        public int side1uid;

        public int mode;

        public EntityIdData[] side = new EntityIdData[2];

        public JsonData recordNodes = new JsonData();

        public int[] kill = new int[2];

        /// <summary>
        /// Filled only by RestorePersonData and not part of the JSON.
        /// </summary>
        public FightTeam[] teams = new FightTeam[2];
    }
}
