/*
 * A map object that covers width × height grids starting at its pos.grid, with the size read from
 * w and h. Its drawn position is the pixel center of that rectangle plus an offset taken from se_x
 * and se_y.
 */
using LitJson;

using UnityEngine;

namespace DaldeDor
{
    public class MapAreaProxy : MapObjProxy
    {
        public MapAreaProxy() { }

        public int width;
        public int height;

        public bool GridInArea(GridPos pt)
        {
            // Ranges are half-open. Example: origin (10,5) with w 3 and h 2 covers x 10 to 12 and
            // y 5 to 6.
            return pt.x >= pos.grid.x && pt.x < pos.grid.x + width
                && pt.y >= pos.grid.y && pt.y < pos.grid.y + height;
        }
        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            width = (int)jData["w"];
            height = (int)jData["h"];
        }
#region seek
        public Vector3 GetAreaCenter()
        {
            var startPixel = EntityProxy.GetPixelPos(pos.grid);
            var endPixel = EntityProxy.GetPixelPos(new GridPos(pos.grid.x + width -1, pos.grid.y + height -1));
            // Averages the pixel positions of the first and last cells. Example: origin (0,0) with
            // w 2 and h 1 gives ((16+48)/2, -24) = (32, -24).
            Vector3 vCenter = (startPixel + endPixel) / 2;
            return vCenter;
        }
        public override Vector3 GetPixelPos()
        {
            Vector3 pos = GetAreaCenter();
            
            pos += GetSeek();
            
            return pos;
        }
        public override Vector3 GetNextPos()
        {
            // Same center calculation as GetAreaCenter, but from move.gridNext.
            var startPixel = EntityProxy.GetPixelPos(move.gridNext);
            var endPixel = EntityProxy.GetPixelPos(new GridPos(move.gridNext.x + width - 1, move.gridNext.y + height - 1));
            Vector3 vCenter = (startPixel + endPixel) / 2;

            Vector3 pos = vCenter;
            pos += GetSeek();

            return pos;
        }
        public override Vector3 GetSeek()
        {
            var seX = propMgr.GetPropInt("se_x");
            var seY = propMgr.GetPropInt("se_y");
            // Unlike MapObjProxy.GetSeek, the offsets are used as stored, with no negation and no
            // fixed shift.
            return new Vector3(seX,seY,0);
        }
#endregion
    }
}
