using System;
using System.Collections.Generic;
using DaldeDor;
using Xunit;

namespace Game.Tests
{
    public class PathFindingMeshTests
    {
        // Runs one search in the order Map.FindPathFor uses; null when SetTarget refuses.
        static List<PathFindingGrid> Find(PathFindingMesh mesh, int xs, int ys, int xt, int yt,
            int range = 0, Func<int, int, int, int, bool> check = null, int[] npcAt = null)
        {
            mesh.SetStart(xs, ys);
            if (!mesh.SetTarget(xt, yt))
            {
                return null;
            }
            if (range > 0)
            {
                mesh.SetLimitRange(range);
            }
            for (int i = 0; npcAt != null && i < npcAt.Length; i += 2)
            {
                mesh.SetBlockByNpc(npcAt[i], npcAt[i + 1]);
            }
            mesh.CheckReachableForNeighborGrids(check);
            return mesh.GetPath();
        }

        // Every step moves one cell in one of the four directions.
        static void AssertSteps(List<PathFindingGrid> path, int xs, int ys, int xt, int yt)
        {
            Assert.Equal(xs, path[0].x);
            Assert.Equal(ys, path[0].y);
            Assert.Equal(xt, path[path.Count - 1].x);
            Assert.Equal(yt, path[path.Count - 1].y);
            for (int i = 1; i < path.Count; i++)
            {
                Assert.Equal(1, Math.Abs(path[i].x - path[i - 1].x) + Math.Abs(path[i].y - path[i - 1].y));
            }
        }

        // A 7x7 mesh with a wall on x = 3 from y = 0 to y = 4: the way round is below it, at y = 5.
        static PathFindingMesh Walled()
        {
            PathFindingMesh mesh = new PathFindingMesh(7, 7);
            for (int y = 0; y <= 4; y++)
            {
                mesh.SetBlock(3, y);
            }
            return mesh;
        }

        [Fact]
        public void PathGoesRoundBlocksByTheShortestWay()
        {
            PathFindingMesh mesh = Walled();

            List<PathFindingGrid> path = Find(mesh, 1, 3, 5, 3);
            AssertSteps(path, 1, 3, 5, 3);
            Assert.Equal(9, path.Count);
            Assert.DoesNotContain(path, g => g.x == 3 && g.y <= 4);

            // An NPC in the gap forces the way round through y = 6; the next search forgets it.
            path = Find(mesh, 1, 3, 5, 3, npcAt: new[] { 3, 5 });
            AssertSteps(path, 1, 3, 5, 3);
            Assert.Equal(11, path.Count);
            Assert.Equal(9, Find(mesh, 1, 3, 5, 3).Count);

            // Start equal to target: the start alone.
            Assert.Single(Find(mesh, 2, 2, 2, 2));
        }

        [Fact]
        public void UnreachableTargetGivesNoPath()
        {
            PathFindingMesh mesh = Walled();
            mesh.SetBlock(3, 5);
            mesh.SetBlock(3, 6);

            Assert.Empty(Find(mesh, 1, 3, 5, 3));
            // Blocked or outside targets are refused before any search.
            Assert.Null(Find(mesh, 1, 3, 3, 2));
            Assert.Null(Find(mesh, 1, 3, 7, 3));
            Assert.Null(Find(mesh, 1, 3, -1, 3));
            // A target an NPC stands on cannot be reached.
            Assert.Empty(Find(mesh, 1, 3, 1, 5, npcAt: new[] { 1, 5 }));
        }

        [Fact]
        public void RefusedStepForcesDetourOrNoPath()
        {
            PathFindingMesh mesh = new PathFindingMesh(5, 3);

            // Refusing the step (1,1) -> (2,1) sends the path round through row 0 or 2.
            List<PathFindingGrid> path = Find(mesh, 0, 1, 4, 1,
                check: (xf, yf, xt, yt) => !(xf == 1 && yf == 1 && xt == 2 && yt == 1));
            AssertSteps(path, 0, 1, 4, 1);
            Assert.Equal(7, path.Count);

            // A one-way column: x = 2 can only be entered going left, so eastward there is no path.
            Func<int, int, int, int, bool> westOnly = (xf, yf, xt, yt) => !(xt == 2 && xf < xt);
            Assert.Empty(Find(mesh, 0, 1, 4, 1, check: westOnly));
            Assert.Equal(5, Find(mesh, 4, 1, 0, 1, check: westOnly).Count);
        }

        [Fact]
        public void LimitRangeKeepsTheSearchNearTheStart()
        {
            PathFindingMesh mesh = new PathFindingMesh(100, 100);

            Assert.Empty(Find(mesh, 50, 50, 71, 50, range: 20));
            Assert.Equal(21, Find(mesh, 50, 50, 70, 50, range: 20).Count);
            // Without a range the next search reaches it.
            Assert.Equal(22, Find(mesh, 50, 50, 71, 50).Count);

            // A wall whose way round lies outside the range: no path within it.
            for (int y = 20; y <= 80; y++)
            {
                mesh.SetBlock(55, y);
            }
            Assert.Empty(Find(mesh, 50, 50, 60, 50, range: 20));
            Assert.Equal(73, Find(mesh, 50, 50, 60, 50).Count);
        }
    }
}
