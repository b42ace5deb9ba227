/*
 * Static map records plus per-map grid data that is loaded on demand. Init trims the region name,
 * which is later used to look up RegionInfo by name. LoadMapData reads a JSON file chosen by the
 * map id through a caller-supplied loader. It fills width, height and three row-major grids (zd,
 * yd, pick), builds the map's objects by their type tag, and collects initial plant slots from
 * plant areas. The grid getters index as x + y * width and return fixed defaults outside the map.
 * pickData is only sized here; MapPickInfo writes its cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System.Globalization;

namespace DaldeDor
{
    /// <summary>
    /// Returns the text of the named file; null or empty means the map has no grid data.
    /// </summary>
    public delegate string MapDataLoader(string fileName);

    [SLua.CustomLuaClass]
    public class MapInfo : StaticInfo
    {
        public static Dictionary<string,string> dictWorldMapIntro = new Dictionary<string, string>();

        public int[] pos0 = new int[2] { 0, 0 };
        public string map_type;  //地图类型
        public string region;  //区域
        public int width;
        public int height;
        public int instance_life;  //副本生命周期：数字0：永久  1：与增加时间同步  2：日
        public double monster_rate;  //野怪概率
        public string music;  //音乐
        public int ride_type;
        public int dz;
        public int dark;
        public string wname;  //显示图名
        public string intro;
        public int group;
        public int rope;
        /// <summary>
        /// Next free object id inside the map, taken from next_obj_id; stays 1 until data is
        /// loaded.
        /// </summary>
        public int max_obj_id = 1;

        /// <summary>
        /// Row-major width*height cells, allocated by LoadMapData and null before that; ydData
        /// follows the same layout.
        /// </summary>
        private int[] zdData;
        private int[] ydData;
        public int[] pickData;

        /// <summary>
        /// Built lazily by GetRandReachableGrid and never rebuilt, so it reflects zdData as it was
        /// on first use.
        /// </summary>
        public List<GridPos> reachableGrid;

        public List<MapPickInfo> pickList = new List<MapPickInfo>();
        public List<MapPlantData> plantInit = new List<MapPlantData>();
        //generated
        public Dictionary<int, ObjectInMap> objectsInMap = new Dictionary<int, ObjectInMap>();

        public MapInfo()
        {

        }


        public GridPos GetInitPos()
        {
            return new GridPos(pos0[0], pos0[1]);
        }

        public EntityPosData GetCurePos()
        {
            // Three map ids have fixed cure coordinates; every other map uses (9,16). The result
            // always refers to this map's own id.
            EntityPosData pd = new EntityPosData();

            if (id == 10101)
            {
                pd.SetData(id, 9, 9);
            }
            else if (id == 15301)
            {
                pd.SetData(id, 6, 22);
            }
            else if (id == 20101)
            {
                pd.SetData(id, 9, 9);
            }
            else
            {
                pd.SetData(id, 9, 16);
            }

            return pd;
        }

        public PathInMap GetPath(int pathId)
        {
            return GetObjectInMap(pathId) as PathInMap;
        }

        public AreaInMap GetArea(int areaId)
        {
            return GetObjectInMap(areaId) as AreaInMap;
        }

        public NpcInMap GetNpc(int npcId)
        {
            return GetObjectInMap(npcId) as NpcInMap;
        }

        public RegionInfo GetRegion()
        {
            return InfoMgr<RegionInfo>.GetInfo(region);
        }

        public int GetRegionId()
        {
            return InfoMgr<RegionInfo>.Name2Id(region);
        }

        public string GetAlliance()
        {
            // Resolves the region name to an id first, so it depends on Name2Id finding the
            // trimmed region name.
            return RegionInfo.GetInfo(GetRegionId()).alliance;
        }


        public bool IsDaldedorCenter()
        {
            return map_type.Contains("精灵中心");
        }

        public bool IsTown()
        {
            return map_type.Contains("城镇");
        }

        public bool GridInMap(GridPos grid)
        {
            // Upper bounds are exclusive: on a 20x15 map, x runs 0 to 19 and y runs 0 to 14.
            return grid.x >= 0 && grid.x < width && grid.y >= 0 && grid.y < height;
        }

        public ObjectInMap GetObjectInMap(int obj_id)
        {
            if (objectsInMap.ContainsKey(obj_id))
            {
                return objectsInMap[obj_id];
            }
            return null;
        }

        public override void Init()
        {
            base.Init();
            // Trimming matters because region serves as a name key in GetRegion, GetRegionId and
            // WildPetInfo's region index; region must be non-null.
            region = region.Trim();
        }

        public void LoadMapData(MapDataLoader loader, bool forServer)
        {
            // Makes repeat calls no-ops once grids exist; a width already set from the table is
            // not enough, so a map with width but no zdData still loads.
            if (width > 0 && zdData != null)
            {
                return;
            }
            // The file name is the map id plus a suffix, for example 10101 gives "10101_md.txt".
            string fileName = id.ToString() + "_md.txt";
            string content = loader(fileName);
            if (string.IsNullOrEmpty(content))
            {
                // A missing or empty file leaves the grids null and the map without objects.
                return;
            }
            JsonData jdata = JsonMapper.ToObject(content);
            width = (int)jdata["w"];
            height = (int)jdata["h"];
            max_obj_id = (int)jdata["next_obj_id"];
            // All three grids get width*height cells, e.g. 300 for 20x15. The zd and yd arrays
            // must not be longer than that; shorter ones leave the remaining cells 0.
            zdData = new int[width * height];
            ydData = new int[width * height];
            pickData = new int[width * height];
            JsonData zdJson = jdata["zd"];
            for (int i = 0; i < zdJson.Count; i++)
            {
                zdData[i] = (int)zdJson[i];
            }
            JsonData ydJson = jdata["yd"];
            for (int i = 0; i < ydJson.Count; i++)
            {
                ydData[i] = (int)ydJson[i];
            }
            // Plant slots are rebuilt for each load.
            plantInit.Clear();
            JsonData objects = jdata["objects"];
            for (int i = 0; i < objects.Count; i++)
            {
                string t = (string)objects[i]["t"];
                ObjectInMap obj = null;
                // "area" and any tag containing "_area" become AreaInMap, which is why the cast
                // for "plant_area" below yields an area.
                if (t == "area" || t.Contains("_area"))
                {
                    obj = new AreaInMap();
                }
                else if (t == "path")
                {
                    obj = new PathInMap();
                }
                else if (t == "npc")
                {
                    obj = new NpcInMap();
                }
                else
                {
                    obj = new ObjectInMap();
                }
                // Must run before Add, because obj_id is read from the JSON.
                obj.FromJsonData(objects[i]);
                objectsInMap.Add(obj.obj_id, obj);
                if (t == "plant_area")
                {
                    AreaInMap area_obj = obj as AreaInMap;
                    // init_berry is read through GetJsonInt, so it must be stored as a JSON
                    // string; if absent, slots start with 0.
                    int berry = obj.GetJsonInt("init_berry", 0);
                    // Adds one slot per cell, row by row; an area from (2,3) to (3,4) yields
                    // (2,3), (3,3), (2,4) and (3,4), each with t 0.
                    area_obj.TravelGridsInArea((int x, int y) =>
                    {
                        MapPlantData item = new MapPlantData();
                        item.m = id;
                        item.x = x;
                        item.y = y;
                        item.p = berry;
                        item.t = 0;
                        plantInit.Add(item);
                    });
                }
            }
        }

        public int GetZdAt(int x, int y)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                return Convert.ToInt32(zdData[x + y * width]);
            }
            // Outside the map zd reads as 1, while the yd and pick getters below return 0.
            return 1;
        }

        public int GetZdAt(GridPos pos)
        {
            return GetZdAt(pos.x, pos.y);
        }

        public int GetYdAt(GridPos pos)
        {
            if (pos.x >= 0 && pos.y >= 0 && pos.x < width && pos.y < height)
            {
                return Convert.ToInt32(ydData[pos.x + pos.y * width]);
            }
            return 0;
        }

        public int GetPickAt(GridPos pos)
        {
            if (pos.x >= 0 && pos.y >= 0 && pos.x < width && pos.y < height)
            {
                return pickData[pos.x + pos.y * width];
            }
            return 0;
        }

        public GridPos GetRandReachableGrid()
        {
            // The scan visits column by column and keeps cells whose zd value is 3; zdData must be
            // loaded first.
            if (reachableGrid == null)
            {
                reachableGrid = new List<GridPos>();
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        if (zdData[i + j * width] == 3)
                        {
                            reachableGrid.Add(new GridPos(i, j));
                        }
                    }
                }
            }
            if (reachableGrid.Count > 0)
            {
                // Returns a clone, so callers can change the position without altering the cached
                // list; returns null when no cell qualifies.
                return reachableGrid[MyRandom.Rand(reachableGrid.Count)].Clone();
            }
            return null;
        }

        public static MapInfo GetInfo(int mapId)
        {
            return InfoMgr<MapInfo>.GetInfo(mapId);
        }
        public static string GetMapName(int mapId)
        {
            var mapInfo = GetInfo(mapId);
            if (mapInfo == null)
            {
                // Unlike GetItemName, the placeholder does not include the id.
                return "InvalidMap";
            }
            return mapInfo.GetName();
        }

        public static int MapName2Id(string mapName)
        {
            return InfoMgr<MapInfo>.Name2Id(mapName);
        }

        /// <summary>
        /// Four town ids map to fixed center maps. Any other town scans all maps for a center whose
        /// first name contains the town's first name, and returns the first match in table
        /// enumeration order. Returns null when the town is unknown or no center matches.
        /// </summary>
        public static MapInfo GetDaldedorCenterByTown(int townMapId)
        {
            var mapInfo = GetInfo(townMapId);
            if (mapInfo == null)
            {
                return null;
            }
            if (mapInfo.id == 10100)
            {
                return GetInfo(10101);
            }
            else if (mapInfo.id == 20100)
            {
                return GetInfo(20101);
            }
            else if (mapInfo.id == 15300)
            {
                return GetInfo(15301);
            }
            else if (mapInfo.id == 23901)
            {
                return GetInfo(23902);
            }
            else
            {
                foreach (var map in InfoMgr<MapInfo>.table.Values)
                {
                    if (map.IsDaldedorCenter() && map.GetName(0).Contains(mapInfo.GetName(0)))
                    {
                        return map;
                    }
                }
            }
            return null;
        }
    };
}
