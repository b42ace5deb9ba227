/*
 * Holds the ids of a battle's field and platform plus w, converts them to and from JSON under keys
 * f, p and w, and turns the ids into resource names through BattleFieldInfo.GetRes.
 */
using SLua;
using LitJson;
using DaldeDor;

namespace DaldeDor
{
    [CustomLuaClass]
    public class BattleFieldData
    {
        public BattleFieldData()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["f"] = this.field;
            jData["p"] = this.platform;
            jData["w"] = this.w;
            return jData;
        }

        public void FromJsonData(JsonData jsonData)
        {
            this.field = (int)jsonData["f"];
            this.platform = (int)jsonData["p"];
            this.w = (int)jsonData["w"];
        }

        public string GetBg()
        {
            return BattleFieldInfo.GetRes(this.field);
        }

        /// <summary>
        /// Both platform names come from the same platform resource and differ only in suffix: _1
        /// here and _2 in GetPt1.
        /// </summary>
        public string GetPt0()
        {
            return BattleFieldInfo.GetRes(this.platform) + "_1";
        }

        public string GetPt1()
        {
            return BattleFieldInfo.GetRes(this.platform) + "_2";
        }

        public int field;
        public int platform;
        public int w;
    }
}
