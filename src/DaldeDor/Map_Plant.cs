/*
 * Tracks planted crops per map cell and derives their growth stage from planting time against
 * PlantInfo thresholds. Each plant's w packs one watering flag per stage as a decimal digit; Water
 * sets these flags and Harvest consumes them to choose the yield. The manager keeps plants in a
 * list searched linearly by map and coordinates.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //游戏地图内的种植数据
    public class MapPlantData : JsonableData
    {
        public int m;           //map
        public int x;           //pos.x
        public int y;           //pos.y
        public int p;           //plant type
        public int t;           //plant time
        public int w;           //water number

        private PlantInfo _info;

        public MapPlantData()
        {
         
        }

        public void FromJsonData(JsonData jData)
        {
            m = (int)jData["m"];
            x = (int)jData["x"];
            y = (int)jData["y"];
            p = (int)jData["p"];
            t = (int)jData["t"];
            w = (int)jData["w"];
        }

        public JsonData ToJsonData()
        {
            JsonData jd = new JsonData();
            jd["m"] = m;
            jd["x"] = x;
            jd["y"] = y;
            jd["p"] = p;
            jd["t"] = t;
            jd["w"] = w;
            return jd;
        }

        public bool Water()
        {
            // Stage s selects decimal digit s-1 of w, so stage 3 uses m=100. With w=11 that digit
            // is 0, so w becomes 111 and true is returned; a second call in that stage returns
            // false. Stages 0 and 1 both use the units digit.
            int state = GetState();
            int m = 1;
            for(int i=1;i<state;++i)
            {
                m*=10;
            }

            if(((w/m)%10)==0)
            {
                w+=m;
                return true;
            }
            return false;
        }

        public int Harvest()
        { 
            int iCount = 0;
            // Walks the lowest four digits, counting watered stages while shifting w down. For
            // example, w=101 counts two stages and ends at 0.
            for(int i=1;i<=4;++i)
            {
                if(((w%10)>0))
                {
                    iCount++;
                }
                w/=10;
            }
            if(iCount<=0)
            {
                return info.c[0];
            }
            // Any watered stage switches from the fixed c[0] yield to a random draw with c[0] and
            // c[1]+1 as bounds.
            return MyRandom.Rand(info.c[0],info.c[1]+1);
        }

        /// <summary>
        /// Returns 0 when nothing is planted. Otherwise the elapsed time divided by 3600 is
        /// compared with the four cumulative thresholds in info.t. For example, thresholds 1,3,6,10
        /// and 4 elapsed units give stage 3, and 10 or more give stage 5.
        /// </summary>
        public int GetState()
        {
            if(p<=0)
            {
                return 0;
            }
            int iDiff = Timer.TimestampNow() - t;
            int iSeconds = iDiff/3600;
            int i=0;
            for(i=0;i<4;++i)
            {
                if(iSeconds<info.t[i])
                {
                    return i+1;
                }
            }
            return i+1;
           
        }

        public PlantInfo info {
            get {
                if (this._info == null)
                {
                    this._info = PlantInfo.GetInfo(this.p);
                }
                return this._info;
            }
        }

        public MapPlantData Clone()
        {
            MapPlantData data = new MapPlantData();
            data.FromJsonData(this.ToJsonData());
            return data;
        }

        public int MinutesToHarvest()
        {
            // Counts down to the final threshold in whole minutes plus one. 150 seconds left gives
            // 3, and 30 seconds overdue still gives 1.
            int secDiff = (t+info.t[3]*3600) - Timer.TimestampNow();
            return 1 + secDiff / 60;
        }
    }

    public class MapPlantDataMgr: JsonableData
    {
        public List<MapPlantData> listPlant = new List<MapPlantData>();


        public MapPlantDataMgr()
        {

        }

        public void FromJsonData(JsonData jData)
        {
            for (int i = 0; i < jData.Count; ++i)
            {
                MapPlantData data = new MapPlantData();
                data.FromJsonData(jData[i]);
                listPlant.Add(data);
            }
        }

        public JsonData ToJsonData()
        {
            JsonData jd = new JsonData();
            jd.SetJsonType(JsonType.Array);
            foreach(MapPlantData data in listPlant)
            {
                jd.Add(data.ToJsonData());
            }
            return jd ;
        }

        public MapPlantData GetPlantAt(int map,GridPos pos)
        {
            return GetPlantAt(map,pos.x, pos.y);
        }
        public MapPlantData GetPlantAt(int map,int x,int y)
        {
            foreach(MapPlantData data in this.listPlant)
            {
                if(data.m==map && data.x==x && data.y ==y)
                {
                    return data;
                }
            }
            return null;
        }

        public MapPlantData PlantAt(int map, int x, int y,int what)
        {
            MapPlantData data = new MapPlantData();
            data.m = map;
            data.x = x;
            data.y = y;
            data.p = what;
            // New plants start with w=0, meaning no stage is watered, and t set to now, so
            // GetState counts from this moment.
            data.t = Timer.TimestampNow();

            this.listPlant.Add(data);
            return data;
        }
    }
}
