/*
 * Region records with an alliance name and a pet handbook. Helpers resolve a map id to its region
 * and alliance, sort the handbook by each pet's number for this region, and count handbook pets by
 * attribute.
 */
using System;
using System.Collections.Generic;
using LitJson;
using System.Globalization;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class RegionInfo : StaticInfo
    {
        public int total;
        public int open;
        public string alliance;  //同盟
        public int listnpc;  //置NPC列表,1为置列表
        public List<PetInfo> handbook = new List<PetInfo>();  //区域图鉴

        public RegionInfo()
        {

        }

        public static RegionInfo GetInfo(int regId)
        {
            return InfoMgr<RegionInfo>.GetInfo(regId);
        }

        public static string GetRegionName(int regId)
        {
            // The region must exist, or GetName is called on null.
            return GetInfo(regId).GetName();
        }

        public void SortHandbook()
        {
            // Region ids come in steps of 10000, so id 30000 gives idx 2 and sorts by hid[2]; ids
            // below 10000 or from 80000 up leave the order unchanged.
            int idx = id / 10000 - 1;
            if (idx >= 0 && idx < 7)
            {
                handbook.Sort((PetInfo left, PetInfo right) =>
                {
                    // Subtracting gives ascending order by the region's handbook number.
                    return left.hid[idx] - right.hid[idx];
                });
            }
        }

        /// <summary>
        /// Returns null when the map is unknown, its region id is not positive, or no region has
        /// that id.
        /// </summary>
        public static string GetAllianceOfMap(int mapId)
        {
            int regionId = GetRegionIdOfMap(mapId);
            if (regionId > 0)
            {
                RegionInfo region = GetInfo(regionId);
                if (region != null)
                {
                    return region.alliance;
                }
            }
            return null;
        }

        public static int GetRegionIdOfMap(int mapId)
        {
            var map = MapInfo.GetInfo(mapId);
            if (map != null)
            {
                return map.GetRegionId();
            }
            return 0;
        }

        public int CountHandbookInAttr(int attrId)
        {
            int cnt = 0;
            foreach (PetInfo info in handbook)
            {
                // A pet counts once, even when both of its attributes match.
                if (info.attr_i[0] == attrId || info.attr_i[1] == attrId)
                {
                    cnt++;
                }
            }
            return cnt;
        }
    }
}
