/*
 * Holds a map instance's persisted state: template and instance ids, a prop manager, an object
 * serial counter and three raw JSON blocks kept as read. Both conversions use short keys (mid,
 * iid, nos, prop, npc, area, obj), and ToString returns the serialized JSON.
 */
using System;
using LitJson;

namespace DaldeDor
{
    //地图内的基础数据
    public class MapData : JsonableData
    {
        public int mapId;                           //地图模板id
        public long mapInstanceId;                  //地图实例id
        public PropMgr propMgr = new PropMgr();     //地图道具管理器

        //这些数据只需要保存一个json，不需要反序列化
        public int nextObjSerial;                   //地图内对象生成唯一id
        public JsonData npcs;                       //地图NPC列表(含任何临时有id的对象: [唯一id,对象obj[]) id:-2动态,-1策划,0未保存>BigNum  nextId:下一个地图对象的id
        public JsonData areas;                      //地图触发区域
        public JsonData objs;                       //地图对象模板id 不含id>=0的对象

        public MapData()
        {

        }

        //每生成一个地图对象，id增加1
        public int GenObjID()
        {
            // Post-increment returns the current value. With nextObjSerial at 5, the caller gets 5
            // and the next call gets 6.
            return this.nextObjSerial++;
        }
        //对象保存与加载
        public virtual void FromJsonData(JsonData jData)
        {
            mapId = (int)jData["mid"];
            mapInstanceId = (long)jData["iid"];
            propMgr.FromJsonData(jData["prop"]);
            nextObjSerial= (int)jData["nos"];
            // A missing npc, area or obj key leaves that field as it was, null on a new instance.
            // ToJsonData then writes null for it.
            if (jData.Keys.Contains("npc"))
            {
                npcs = jData["npc"];
            }
            if(jData.Keys.Contains("area"))
            {
                areas = jData["area"];
            }
            if (jData.Keys.Contains("obj"))
            {
                objs = jData["obj"];
            }
        }

        //将整个对象转换为Json对象，返回给客户端
        public virtual JsonData ToJsonData()
        {
            JsonData jd = new JsonData();
            jd["mid"] = mapId;
            jd["iid"] = mapInstanceId;
            jd["nos"] = nextObjSerial;
            jd["prop"] = propMgr.ToJsonData();
            jd["npc"] = npcs;
            jd["area"] = areas;
            jd["obj"] = objs;
            return jd;
        }

        public override string ToString()
        {
            return ToJsonData().ToJson();
        }
    }
}
