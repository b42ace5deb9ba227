/*
 * Controller that keeps its owner heading for followEntity's follow grid. While both share a map,
 * each tick retargets the owner and starts the next step at once if the owner stands on a grid.
 * Each reached grid asks the owner to move on toward the follow grid.
 */
using UnityEngine;

namespace DaldeDor
{
    public class MoveCtrlFollow : EntityMoveCtrl
    {
        public Entity followEntity = null;

        public MoveCtrlFollow()
        {
        }

        public override void OnEntityReachedGrid()
        {
            base.OnEntityReachedGrid();
            if (followEntity != null)
            {
                owner.WantMoveTo(followEntity.GetFollowGrid());
            }
        }

        public override void OnHeartBeat(int msDelta)
        {
            base.OnHeartBeat(msDelta);

            if (followEntity != null)
            {
                if ((owner.move.gridNext != followEntity.GetFollowGrid()) && (owner.myMap == followEntity.myMap))
                {
                    owner.gridTarget.Copy(followEntity.GetFollowGrid());
                    // Only an owner standing on its grid gets a new next step here; a moving owner
                    // keeps its current step.
                    if (owner.pos.grid == owner.move.gridNext)
                    {
                        owner.SetGridNextToTarget();
                        owner.OnMoveStateChanged();
                    }
                }
            }
        }
    }
}
