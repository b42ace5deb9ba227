/*
 * Wild pet encounter rows. Init turns area_type into a number, trims cond, runs an optional static
 * hook, and files the row under its map. Rows with hb 0 also add the pet to their region's list
 * and record the map as a location on the matching PetInfo. Find and GetPetMaxLevel then search
 * one map's rows. MapInfo records must be loaded first, because hb-0 rows read their map's region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class WildPetInfo : StaticInfo        {
        public int map_id;  //地图ID
        public string map_name;  //地图名称
        public string area_type;  //区域类型
        public int area_type_i;  //区域类型
        public string cond;  //出现条件
        public int pet_id;  //野生精灵ＩＤ
        public int pet_idex;  //精灵分支ＩＤ
        public string pet_name;  //精灵名字
        public int level_min;  //最小等级
        public int level_max;  //最大等级
        public int[] rate = new int[4] { 0, 0, 0, 0 };  //精灵稀有值概率（只有状态草草海有数据）
        public int field;  //战斗场地=1草地=2水上=3洞穴
        public int platform;  //战斗地点 1为陆地 2为水上
        
        public int hb;  //在图鉴显示为野生
        public int[] ir = new int[2];  //初始任务Ｉｄ

        public delegate void DelegateCalcWildPet(WildPetInfo info);
        /// <summary>
        /// Optional hook, assigned outside this class; it runs after area_type_i and cond are set
        /// and before the row is indexed, so it sees those values and can adjust fields first.
        /// </summary>
        public static DelegateCalcWildPet calcWildPetData = null;

        /// <summary>
        /// Map id to every row for that map in load order, without deduplication.
        /// </summary>
        public static Dictionary<int, List<WildPetInfo>> mapWildPetList = new Dictionary<int, List<WildPetInfo>>();
        /// <summary>
        /// Region name to the distinct pet ids of hb-0 rows; branches of one pet share a single
        /// entry, because only pet_id is stored.
        /// </summary>
        public static Dictionary<string, List<int>> regionWildPetList = new Dictionary<string,List<int>>();

        public WildPetInfo() {

        }

        public override void Init() {
            base.Init();
            // The first matching literal wins, so an area_type containing both the first and
            // second literal gets 1; with no match, area_type_i keeps its loaded value.
            if (area_type.Contains("草")) {
                area_type_i = 1;
            }
            else if (area_type.Contains("水")) {
                area_type_i = 2;
            }
            else if (area_type.Contains("洞")) {
                area_type_i = 3;
            }
            else if (area_type.Contains("室")) {
                area_type_i = 4;
            }
            else if (area_type.Contains("树")) {
                area_type_i = 5;
            }
            else if (area_type.Contains("沙")) {
                area_type_i = 6;
            }
            cond = cond.Trim();

            if (calcWildPetData != null) {
                calcWildPetData(this);
            }

            if (!mapWildPetList.ContainsKey(map_id)) {
                mapWildPetList.Add(map_id, new List<WildPetInfo>());
            }
            mapWildPetList[map_id].Add(this);

            if (hb == 0)
            {
                // map_id must have a MapInfo, or this dereferences null.
                string regionName = MapInfo.GetInfo(map_id).region;
                if (!regionWildPetList.ContainsKey(regionName))
                {
                    regionWildPetList.Add(regionName, new List<int>());
                }
                if (!regionWildPetList[regionName].Contains(pet_id))
                {
                    regionWildPetList[regionName].Add(pet_id);
                }
                PetInfo pi = PetInfo.GetInfo(pet_id, pet_idex);
                if (pi != null)
                {
                    pi.AddLocation(map_id);
                }
            }
        }

        /// <summary>
        /// Returns the first matching row in load order, or null.
        /// </summary>
        public static WildPetInfo Find(int mapId, int petId, int pet_idex) {
            if (mapWildPetList.ContainsKey(mapId)) {
                foreach (WildPetInfo info in mapWildPetList[mapId]) {
                    if (info.pet_id == petId && info.pet_idex == pet_idex) {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the highest level_max across matching rows, e.g. 18 for rows with 12 and 18. It
        /// returns 100 when the map is unknown, no row matches, or every maximum is 0.
        /// </summary>
        public static int GetPetMaxLevel(int mapId, int petId, int petIdEx)
        {
            if (mapWildPetList.ContainsKey(mapId))
            {
                int maxLevel = 0;
                foreach (WildPetInfo info in mapWildPetList[mapId])
                {
                    if (info.pet_id == petId && info.pet_idex == petIdEx)
                    {
                        if (info.level_max > maxLevel)
                        {
                            maxLevel = info.level_max;
                        }
                    }
                }
                if (maxLevel > 0)
                {
                    return maxLevel;
                }
            }
            return 100;
        }

        public static bool ReloadInfoMgr() {
            return InfoMgr<WildPetInfo>.Reload();
        }

    };
}
