/*
 * Movement controller whose path points are expanded by path finding. A new point is appended
 * directly when it is an orthogonal neighbour of the last point; otherwise the map's FindPathFor
 * supplies the grids in between. An unlock-on-reach flag is saved under the 'uor' key as 0 or 1.
 */
using System;
using LitJson;

namespace DaldeDor
{
    public class EntityMoveAi : EntityMoveOnPath
    {
        public bool unlockOnReached;
        public EntityMoveAi()
        {
        }

        public void UnlockRoleOnReach()
        {
            unlockOnReached = true;
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            unlockOnReached = (0 != (int)jData["uor"]);
        }

        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            jData["uor"] = unlockOnReached ? 1 : 0;
            return jData;
        }

        public override EntityMoveOnPath AddPathPoint(int xx, int yy)
        {
            GridPos gp = new GridPos(xx, yy);
            if (gp == LastPoint)
            {
                //< 如果是同一个点无视了
                return this;                
            }
            // From (3,3), the point (3,4) is appended directly, while the diagonal (4,4) fails the
            // row/column test and goes through path finding.
            if ((gp.Distance(LastPoint) == 1) && ((LastPoint.x == xx) || (LastPoint.y == yy)))
            {
                //< 如果是临近一个格子用默认的添加，这样如果直接设置目的格子也会触发路径查找时，可以提高效率
                base.AddPathPoint(xx, yy);
            }
            else
            {
                //< 这里执行寻路
                DateTime UseTime = DateTime.Now;
                System.Collections.Generic.List<PathFindingGrid> pathList = owner.myMap.FindPathFor(owner, LastPoint.x, LastPoint.y, xx, yy);
                Console.WriteLine("PathFind {0} use ms {1}", pathList==null? 0:pathList.Count, (DateTime.Now - UseTime).TotalMilliseconds);
                if ((pathList != null) && (pathList.Count > 1))
                {
                    //< 起始点不用加
                    for (int i = 1; i < pathList.Count; i++ )
                    {
                        base.AddPathPoint(pathList[i].x, pathList[i].y);
                    }
                }
            }

            return this;
        }
    }
}
