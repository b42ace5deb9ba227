using System;
using System.Collections.Generic;

namespace DaldeDor
{
    /// <summary>
    /// One cell of a path returned by PathFindingMesh.GetPath.
    /// </summary>
    public class PathFindingGrid
    {
        public PathFindingGrid(int xx, int yy)
        {
            this.x = xx;
            this.y = yy;
        }

        public int x;

        public int y;
    }

    /// <summary>
    /// Grid path finding over a map of w x h cells, moving in the four directions of EDir. Terrain
    /// blocks (SetBlock) last for the life of the mesh. Map.FindPathFor runs one search as SetStart,
    /// SetTarget, SetLimitRange, SetBlockByNpc, CheckReachableForNeighborGrids, GetPath; SetStart
    /// begins a new search and drops what the last one set (NPC blocks, range, step check), since NPCs
    /// move and the step check belongs to one entity.
    /// </summary>
    public class PathFindingMesh
    {
        //  EDir 顺序: 上 右 下 左 (y 向下增长, 同 GridPos.GetPosAt)
        static readonly int[] dirX = { 0, 1, 0, -1 };
        static readonly int[] dirY = { -1, 0, 1, 0 };

        int width;
        int height;

        //  地形阻挡, 建立后不变
        bool[] blocks;

        //  NPC 阻挡, 只对本次寻路有效
        bool[] npcBlocks;
        List<int> npcBlockList = new List<int>();

        int xStart;
        int yStart;
        int xTarget;
        int yTarget;

        //  0 表示不限范围
        int limitRange;

        Func<int, int, int, int, bool> checkReachable;

        public PathFindingMesh(int w, int h)
        {
            width = w;
            height = h;
            blocks = new bool[w * h];
            npcBlocks = new bool[w * h];
        }

        bool InMesh(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height;
        }

        public void SetBlock(int x, int y)
        {
            if (InMesh(x, y))
            {
                blocks[y * width + x] = true;
            }
        }

        /// <summary>
        /// Blocks a cell for the current search only. The start cell is never treated as blocked,
        /// while a target an NPC stands on cannot be reached.
        /// </summary>
        public void SetBlockByNpc(int x, int y)
        {
            if (InMesh(x, y) && !npcBlocks[y * width + x])
            {
                npcBlocks[y * width + x] = true;
                npcBlockList.Add(y * width + x);
            }
        }

        public void SetStart(int x, int y)
        {
            xStart = x;
            yStart = y;

            //  新的一次寻路, 清除上次的设置
            foreach (int index in npcBlockList)
            {
                npcBlocks[index] = false;
            }
            npcBlockList.Clear();
            limitRange = 0;
            checkReachable = null;
        }

        /// <summary>
        /// Returns false, and no search is to be run, when the start or the target lies outside the
        /// mesh or the target is a terrain block.
        /// </summary>
        public bool SetTarget(int x, int y)
        {
            xTarget = x;
            yTarget = y;
            if (!InMesh(xStart, yStart) || !InMesh(x, y))
            {
                return false;
            }
            return !blocks[y * width + x];
        }

        /// <summary>
        /// The search keeps within range cells of the start on each axis (a square around it); a
        /// target outside that square gets no path.
        /// </summary>
        public void SetLimitRange(int range)
        {
            limitRange = range;
        }

        /// <summary>
        /// Sets the check for a step between two neighbouring cells (xFrom, yFrom, xTo, yTo); GetPath
        /// takes no step it refuses. Null lets every step through.
        /// </summary>
        public void CheckReachableForNeighborGrids(Func<int, int, int, int, bool> check)
        {
            checkReachable = check;
        }

        bool InRange(int x, int y)
        {
            if (limitRange <= 0)
            {
                return true;
            }
            return Math.Abs(x - xStart) <= limitRange && Math.Abs(y - yStart) <= limitRange;
        }

        /// <summary>
        /// A shortest path (breadth-first) from the start to the target, both included. An empty list
        /// when the target cannot be reached.
        /// </summary>
        public List<PathFindingGrid> GetPath()
        {
            List<PathFindingGrid> path = new List<PathFindingGrid>();
            if (!InMesh(xStart, yStart) || !InMesh(xTarget, yTarget) || !InRange(xTarget, yTarget))
            {
                return path;
            }

            int startIndex = yStart * width + xStart;
            int targetIndex = yTarget * width + xTarget;

            //  记录每格从哪一格走来, -1 为未到达
            int[] from = new int[width * height];
            for (int i = 0; i < from.Length; i++)
            {
                from[i] = -1;
            }
            from[startIndex] = startIndex;

            Queue<int> open = new Queue<int>();
            open.Enqueue(startIndex);
            while (open.Count > 0 && from[targetIndex] < 0)
            {
                int cur = open.Dequeue();
                int x = cur % width;
                int y = cur / width;
                for (int d = 0; d < 4; d++)
                {
                    int nx = x + dirX[d];
                    int ny = y + dirY[d];
                    if (!InMesh(nx, ny) || !InRange(nx, ny))
                    {
                        continue;
                    }
                    int next = ny * width + nx;
                    if (from[next] >= 0 || blocks[next] || npcBlocks[next])
                    {
                        continue;
                    }
                    if (checkReachable != null && !checkReachable(x, y, nx, ny))
                    {
                        continue;
                    }
                    from[next] = cur;
                    open.Enqueue(next);
                }
            }

            if (from[targetIndex] < 0)
            {
                return path;
            }

            //  从终点倒推回起点
            for (int index = targetIndex; ; index = from[index])
            {
                path.Add(new PathFindingGrid(index % width, index / width));
                if (index == startIndex)
                {
                    break;
                }
            }
            path.Reverse();
            return path;
        }
    }
}
