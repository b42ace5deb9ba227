/*
 * Moves an entity at random around the grid it stood on at OnInit. While not paused, it tries a
 * random step after 3 s idle and again on each reached grid. A direction is refused once the owner
 * is already beyond range cells from the start on that side.
 */
using System;

namespace DaldeDor
{
	public class EntityRandMoveAroundGrid : EntityMoveCtrl
	{
		private GridPos initPos = new GridPos();

		private int range = 4;

		public EntityRandMoveAroundGrid()
		{
		}

		public override void OnInit()
		{
			base.OnInit();
			initPos.Copy(owner.pos.grid);
			owner.move.moveSpeed = 32;
		}

		public void SetRange(int rng)
		{
			range = rng;
			if (range < 1)
			{
				range = 1;
			}
		}

		public override void OnHeartBeat(int msDelta)
		{
			base.OnHeartBeat(msDelta);
			if (owner.pos.grid == owner.move.gridNext && paused == 0)
			{
				TimeSpan timeSpan = DateTime.Now - dtStateStart;
				if (timeSpan.TotalSeconds > 3.0)
				{
					StartRandMove();
				}
			}
		}

		private void StartRandMove()
		{
			if (paused != 0)
			{
				return;
			}
			// Directions follow WantMove, where 0 is y-1. With initPos.y 10 and range 4, direction
			// 0 is refused once y is below 6.
			int dir = MyRandom.Rand(4);
			if (dir == 0)
			{
				if (owner.pos.grid.y < initPos.y - range)
				{
					return;
				}
			}
			else if (dir == 1)
			{
				if (owner.pos.grid.x > initPos.x + range)
				{
					return;
				}
			}
			else if (dir == 2)
			{
				if (owner.pos.grid.y > initPos.y + range)
				{
					return;
				}
			}
			else if (owner.pos.grid.x < initPos.x - range)
			{
				return;
			}
			owner.WantMove(dir);
		}

		public override void OnEntityReachedGrid()
		{
			base.OnEntityReachedGrid();
			StartRandMove();
		}

		public override void FromJsonData(LitJson.JsonData jData)
		{
			base.FromJsonData(jData);
			range = (int)jData["r"];
			initPos.x = (int)jData["x"];
			initPos.y = (int)jData["y"];
		}

		public override LitJson.JsonData ToJsonData()
		{
			LitJson.JsonData jsonData = base.ToJsonData();
			jsonData["r"] = range;
			jsonData["x"] = initPos.x;
			jsonData["y"] = initPos.y;
			return jsonData;
		}
	}
}
