/*
 * Base for map entities: each one binds to the world's current map when built, holds string
 * properties in propMgr, and turns grid cells into pixel positions. It reaches its view only
 * through the static sendMsg delegate, handing over the view object it holds. Subclasses override
 * the two pixel-position methods to add offsets.
 */
using UnityEngine;
using SLua;

//EntityProxy与View ent区别
//EntityProxy
//		服务端的脚本
//		内部统一使用非unity对象（坐标等），统一便于移植

//ent
//		一定需要对象
//		unity相关的内存，执行效果等只能是view对象
namespace DaldeDor
{
    public delegate void DelegateSendMsgToView(object view, string msg);

    [CustomLuaClass]
    public class EntityProxy : Entity
    {
        public EntityProxy()
        {
            myMap = WorldProxy.instance.curMap;
        }
        public MapProxy curMap { get { return myMap as MapProxy; } }

        public PropMgr propMgr = new PropMgr();
        public object view;
        /// <summary>
        /// Shared by every entity and must be assigned before any entity with a view sends a
        /// message; with no view set, SendMsgToView does nothing.
        /// </summary>
        public static DelegateSendMsgToView sendMsg;
        public void SendMsgToView(string msg)
        {
            if(view != null)
            {
                sendMsg(view, msg);
            }
        }

        public int fightState;
        public bool always_moving =false;

        public static Vector3 GetPixelPos(GridPos grid)
        {
            Vector3 pos = new Vector3();
            // Each grid cell is 32 pixels and y is negated, so higher rows sit lower on screen.
            // Example: grid (2,3) gives x = 2*32+16 = 80 and y = -3*32-24 = -120.
            pos.x = grid.x * 32 + 16;
            pos.y = -grid.y * 32 - 24;
            pos.z = 0.0f;
            return pos;
        }

        virtual public Vector3 GetPixelPos()
        {
            return EntityProxy.GetPixelPos(pos.grid);
        }

        virtual public Vector3 GetNextPos()
        {
            return EntityProxy.GetPixelPos(move.gridNext);
        }

        virtual public void OnPropChanged(string prop, string val)
        {
            SendMsgToView("OnPropChanged");
        }
    }
}
