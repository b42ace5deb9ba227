/*
 * Wraps a map instance: its saved data, static MapInfo, a heartbeat counter and a lazily built
 * path-finding mesh. Name lookup prefers a name stored in the saved properties. BuildPathMesh must
 * run before FindPathFor, which otherwise returns null. Subclasses can override the reachability,
 * leave and mesh-adjustment hooks to change who may move where.
 */
using System.Collections.Generic;
using LitJson;
using SLua;

namespace DaldeDor
{
    /// <summary>
    /// Marked with the SLua attribute so the class is bound for scripts.
    /// </summary>
    [CustomLuaClass]
    public class Map
    {
        public MapData saveData;

        public int heart_beat_count;

        //  配置常量
        public MapInfo info;

        //  寻路网格
        public PathFindingMesh pathMesh;

        public Map()
        {
        }

        /// <summary>
        /// A non-empty "mapname" property overrides the static name. Setting it to empty or null
        /// brings back the name from info.
        /// </summary>
        public string GetName()
        {
            string name = saveData.propMgr.GetProp("mapname");
            if (string.IsNullOrEmpty(name))
            {
                name = info.GetName();
            }
            return name;
        }
        public void SetName(string newName)
        {
            saveData.propMgr.SetProp("mapname", newName);
        }

        public virtual void OnHeartBeat()
        {
            heart_beat_count++;
        }

        /// <summary>
        /// Default hooks allow every grid. Subclasses override them per map.
        /// </summary>
        public virtual bool GridReachableForEntity(GridPos grid, Entity ent)
        {
            return true;
        }

        public virtual bool CanEntityLeaveGrid(GridPos grid, Entity ent)
        {
            return true;
        }

        public virtual void BuildPathMesh()
        {
            // Builds only once, so a mesh that already exists is kept even if info has changed.
            if (pathMesh != null) return;

            //  建立基本寻路网格
            pathMesh = new PathFindingMesh(info.width, info.height);
            for (int x = 0; x < info.width; x++)
            {
                for (int y = 0; y < info.height; y++)
                {
                    // Every border cell is blocked whatever the map data says; on a 5x4 map,
                    // columns 0 and 4 and rows 0 and 3 are closed, leaving a 3x2 interior that
                    // depends only on GetZdAt.
                    if (x == 0 || y == 0 || x == info.width - 1 || y == info.height - 1)
                    {
                        pathMesh.SetBlock(x, y);
                        continue;
                    }

                    int zd = info.GetZdAt(x, y);
                    if (zd == 1)
                    {
                        pathMesh.SetBlock(x, y);
                    }
                }
            }
        }

        public virtual void AdjustPathMeshFor(Entity ent)
        {

        }

        public List<PathFindingGrid> FindPathFor(Entity ent, int x, int y)
        {
            return FindPathFor(ent, ent.pos.grid.x, ent.pos.grid.y, x, y);
        }

        /// <summary>
        /// Order matters: start, then target, then the optional range limit, then the subclass
        /// adjustment, then the per-entity neighbour check, and only then GetPath. A missing mesh
        /// or a rejected target gives null.
        /// </summary>
        public List<PathFindingGrid> FindPathFor(Entity ent, int xStart, int yStart, int x, int y)
        {
            if (pathMesh != null)
            {
                pathMesh.SetStart(xStart, yStart);
                if (pathMesh.SetTarget(x, y))
                {
                    // A 100x100 map has exactly 10000 cells and already gets the 20-cell limit.
                    if (info.width * info.height >= 10000)
                    {
                        //  大于 100 * 100 的地图将启用小范围寻路模式
                        pathMesh.SetLimitRange(20);
                    }

                    AdjustPathMeshFor(ent);

                    pathMesh.CheckReachableForNeighborGrids(ent.CheckReachable);

                    return pathMesh.GetPath();
                }
            }
            return null;
        }
    }
}
