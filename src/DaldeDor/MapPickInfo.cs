/*
 * Pick records placed on map cells. Each record writes its own id into the owning map's pickData
 * and joins its pickList, but Init can only do this when the map's grids already exist.
 * PrepareMapPickData redoes the placement for one map after LoadMapData, so records initialized
 * before the grids loaded still appear.
 */
using LitJson;

namespace DaldeDor
{
    public class MapPickInfo : StaticInfo
    {
        public int mapid;
        public int x;
        public int y;
        public int itemid;
        public int fightid;

        public MapPickInfo()
        {
        }

        public override void Init()
        {
            base.Init();
            MapInfo map = MapInfo.GetInfo(mapid);
            if (map != null && map.pickData != null)
            {
                // Same row-major index as MapInfo's getters; x and y must lie inside the map, or
                // the write goes to the wrong cell or throws.
                map.pickData[y * map.width + x] = id;
                map.pickList.Add(this);
            }
        }

        public static MapPickInfo GetInfo(int pickId)
        {
            return InfoMgr<MapPickInfo>.GetInfo(pickId);
        }

        public static void PrepareMapPickData(MapInfo map)
        {
            // Only the list is reset; pickData cells are overwritten with ids and never cleared
            // here.
            map.pickList.Clear();
            InfoMgr<MapPickInfo>.Traversal((MapPickInfo pickInfo) =>
            {
                if (pickInfo.mapid == map.id)
                {
                    map.pickData[map.width * pickInfo.y + pickInfo.x] = pickInfo.id;
                    map.pickList.Add(pickInfo);
                }
            });
        }
    }
}
