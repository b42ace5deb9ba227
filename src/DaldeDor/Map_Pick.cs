/*
 * Pickup records keyed by id, with a matching manager, persisted under the lowercased type name
 * map_pick.
 */
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //游戏地图内可拾取道具
    public class Map_Pick : RoleObjData
    {
        public Map_Pick()
        {

        }
    }
    public class MapPickMgr : RoleObjDataMgr<Map_Pick>
    {
        public MapPickMgr()
        {

        }
    }
}
