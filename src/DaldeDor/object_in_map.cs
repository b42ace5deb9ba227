/*
 * Objects placed on a map, read from and written back to the map file's JSON. ObjectInMap keeps
 * the raw JsonData it came from and reads the common fields. NpcInMap, AreaInMap and PathInMap add
 * their own fields in overrides that call the base first. ToJsonData writes fields back into that
 * same JsonData, so keys the classes do not model survive a round trip. GetJsonInt and GetJsonStr
 * read such extra keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class ObjectInMap {
        public int obj_id;  //对象id 地图内唯一
        public string obj_type = string.Empty;
        public string obj_name = string.Empty;
        public GridPos grid = new GridPos();
        public string lua = string.Empty;
        public int bind_obj;  //绑定对象
        public GridPos bind_obj_seek = new GridPos();

        /// <summary>
        /// Replaced by FromJsonData; an object built in code and then saved writes into this fresh
        /// empty instance.
        /// </summary>
        public JsonData jsonData = new JsonData();

        public ObjectInMap() {
        }

        /// <summary>
        /// Keys id, lua, x, y, t, n and bo must be present with matching types; seek is read only
        /// when bo is positive.
        /// </summary>
        public virtual void FromJsonData(JsonData jData) {
            jsonData = jData;
            obj_id = (int)jData["id"];
            lua = (string)jData["lua"];
            grid.x = (int)jData["x"];
            grid.y = (int)jData["y"];
            obj_type = (string)jData["t"];
            obj_name = (string)jData["n"];
            bind_obj = (int)jData["bo"];
            if (bind_obj > 0) {
                bind_obj_seek = new GridPos();
                bind_obj_seek.FromJsonData(jData["seek"]);
            }
        }

        public virtual JsonData ToJsonData() {
            // No copy is made: the stored JsonData is changed and returned.
            JsonData jdata = jsonData;
            jdata["id"] = obj_id;
            jdata["lua"] = lua;
            jdata["x"] = grid.x;
            jdata["y"] = grid.y;
            jdata["t"] = obj_type;
            jdata["n"] = obj_name;
            jdata["bo"] = bind_obj;
            if (bind_obj > 0) {
                jdata["seek"] = bind_obj_seek.ToJsonData();
            }
            return jdata;
        }

        public int GetVal(string skey, int defValue) {
            return GetJsonInt(skey, defValue);
        }

        public int GetJsonInt(string skey, int defValue) {
            // The value must be a JSON string holding digits, e.g. "12" gives 12; an absent key
            // returns defValue.
            if (jsonData.Keys.Contains(skey)) {
                return Convert.ToInt32((string)jsonData[skey]);
            }
            return defValue;
        }
        public string GetVal(string skey) {
            return GetJsonStr(skey);
        }
        public string GetJsonStr(string skey) {
            if (jsonData.Keys.Contains(skey)) {
                return (string)jsonData[skey];
            }
            // Returns null when the key is absent.
            return null;
        }
    };

    [SLua.CustomLuaClass]
    public class NpcInMap : ObjectInMap {
        public int npc_id;  //NPCId
        public EntityPosData pos = new EntityPosData();
        public int dir;
        public NpcInMap() {

        }

        public override void FromJsonData(JsonData jData) {
            base.FromJsonData(jData);

            // pos takes its grid from the one the base read, before the extra keys are parsed.
            pos.grid = grid;
            // npc_id and dir must be stored as JSON strings; missing keys give 0.
            npc_id = GetJsonInt("npc_id", 0);
            dir = GetJsonInt("dir", 0);
        }
    };

    public delegate void GridInAreaTravelFunc(int x, int y);

    [SLua.CustomLuaClass]
    public class AreaInMap : ObjectInMap {
        public GridPos p1 = new GridPos();
        public GridPos p2 = new GridPos();
        
        public AreaInMap() {

        }

        /// <summary>
        /// Corners are inclusive: p1 (2,3) and p2 (5,3) give width 4 and height 1.
        /// </summary>
        public int width { get { return p2.x - p1.x + 1; } }
        public int height { get { return p2.y - p1.y + 1; } }

        public bool GridInArea(GridPos gridIn)
        {
            return gridIn.x >= p1.x && gridIn.y >= p1.y && gridIn.x <= p2.x && gridIn.y <= p2.y;
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            p1.x = (int)jData["x1"];
            p1.y = (int)jData["y1"];
            p2.x = (int)jData["x2"];
            p2.y = (int)jData["y2"];
        }

        public override JsonData ToJsonData()
        {
            JsonData jdata = base.ToJsonData();
            jdata["x1"] = p1.x;
            jdata["y1"] = p1.y;
            jdata["x2"] = p2.x;
            jdata["y2"] = p2.y;
            return jdata;
        }

        //关于func(int x,int y) 里面x,y遍历的顺序，先x后y，左到右，上到下
        public void TravelGridsInArea(GridInAreaTravelFunc func)
        {
            // No cells are visited when p2 lies before p1 on either axis.
            for (int y = p1.y; y <= p2.y; y++)
            {
                for (int x = p1.x; x <= p2.x; x++)
                {
                    func(x, y);
                }
            }
        }
    };

    [SLua.CustomLuaClass]
    public class PathInMap : ObjectInMap {
        public List<GridPos> points = new List<GridPos>();

        public PathInMap() {

        }

        public override void FromJsonData(JsonData jData) {
            base.FromJsonData(jData);

            // pt must be an array of {x,y}; points are appended without clearing, so a second call
            // adds them again.
            for (int i = 0; i < jData["pt"].Count; i++) {
                GridPos p = new GridPos();
                p.x = (int)jData["pt"][i]["x"];
                p.y = (int)jData["pt"][i]["y"];
                points.Add(p);
            }
        }

        public override JsonData ToJsonData() {
            JsonData jdata = base.ToJsonData();

            // pt is replaced by a fresh array on each save, so only the current points are
            // written.
            jdata["pt"] = new JsonData();
            jdata["pt"].SetJsonType(JsonType.Array);
            foreach (GridPos p in points) {
                jdata["pt"].Add(p.ToJsonData());
            }

            return jdata;
        }
    };
}
