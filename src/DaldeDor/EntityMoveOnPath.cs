/*
 * Drives an entity along a list of neighbouring grid points. Each time the owner lands on a grid,
 * OnEntityReachedGrid moves curIdx on and calls WantMoveTo for the next point, and a heartbeat
 * sends the request again while the owner stands still. loopMode sets what happens past the last
 * point: 0 wraps to the first, 1 reverses, and any other value pauses, applies finalFaceDir and
 * tells the owner. The path and cursor go to and from JSON, with points stored as flat x,y pairs.
 */
using System;
using System.Collections.Generic;

namespace DaldeDor
{
	public class EntityMoveOnPath : EntityMoveCtrl
	{
		private int curIdx;

		public int loopMode = 2;

		private bool forward = true;

		public List<GridPos> gridList = new List<GridPos>();

		private int finalFaceDir = -1;

		public EntityMoveOnPath()
		{
		}

		public int CountStep()
		{
			return gridList.Count;
		}

		public override void FromJsonData(LitJson.JsonData jData)
		{
			base.FromJsonData(jData);
			curIdx = (int)jData["idx"];
			loopMode = (int)jData["lp"];
			forward = (0 != (int)jData["fw"]);
			// pts holds x then y for each point, so the index moves by two per point; [1,2,3,4]
			// gives (1,2),(3,4).
			for (int i = 0; i < jData["pts"].Count; i++)
			{
				GridPos gridPos = new GridPos();
				gridPos.x = (int)jData["pts"][i];
				i++;
				gridPos.y = (int)jData["pts"][i];
				gridList.Add(gridPos);
			}
		}

		public override LitJson.JsonData ToJsonData()
		{
			LitJson.JsonData jsonData = base.ToJsonData();
			jsonData["idx"] = curIdx;
			jsonData["lp"] = loopMode;
			jsonData["fw"] = ((!forward) ? 0 : 1);
			LitJson.JsonData pts = new LitJson.JsonData();
			pts.SetJsonType(LitJson.JsonType.Array);
			foreach (GridPos grid in gridList)
			{
				pts.Add(grid.x);
				pts.Add(grid.y);
			}
			jsonData["pts"] = pts;
			return jsonData;
		}

		public GridPos LastPoint
		{
			get
			{
				// With no points, the owner's grid stands in as the last point.
				if (gridList.Count == 0)
				{
					return owner.pos.grid;
				}
				return gridList[gridList.Count - 1];
			}
		}

		public void SetPath(PathInMap pathMove, int lMode)
		{
			for (int i = 0; i < pathMove.points.Count; i++)
			{
				AddPathPoint(pathMove.points[i]);
			}
			curIdx = 0;
			loopMode = lMode;
		}

		public void ResetPath()
		{
			gridList.Clear();
			curIdx = 0;
		}

		public EntityMoveOnPath To(int xx, int yy)
		{
			return AddPathPoint(xx, yy);
		}

		public void FaceTo(int dir)
		{
			finalFaceDir = dir;
		}

		public EntityMoveOnPath AddPathPoint(GridPos pos)
		{
			return AddPathPoint(pos.x, pos.y);
		}

		/// <summary>
		/// Keeps points next to each other. A target one cell away by GridPos.Distance is appended,
		/// a repeat of the last point is skipped, and anything further is filled in one cell at a
		/// time along y first, then x. The first point is taken as given.
		/// </summary>
		public virtual EntityMoveOnPath AddPathPoint(int xx, int yy)
		{
			if (gridList.Count <= 0)
			{
				gridList.Add(new GridPos(xx, yy));
			}
			else
			{
				GridPos last = gridList[gridList.Count - 1];
				GridPos target = new GridPos(xx, yy);
				if (target != last)
				{
					if (GridPos.Distance(last, target) == 1)
					{
						gridList.Add(target);
					}
					else
					{
						int y = last.y;
						int x = last.x;
						while (y < target.y)
						{
							y++;
							gridList.Add(new GridPos(x, y));
						}
						while (y > target.y)
						{
							y--;
							gridList.Add(new GridPos(x, y));
						}
						while (x < target.x)
						{
							x++;
							gridList.Add(new GridPos(x, y));
						}
						while (x > target.x)
						{
							x--;
							gridList.Add(new GridPos(x, y));
						}
					}
				}
			}
			return this;
		}

		public override void OnInit()
		{
			base.OnInit();
			if (owner.move.moveSpeed <= 0)
			{
				owner.move.moveSpeed = 32;
			}
			if (gridList.Count > 0)
			{
				// An index past the end, or an owner already on the current point, counts as
				// reached, so the cursor moves on.
				if (curIdx >= gridList.Count || owner.pos.grid == gridList[curIdx])
				{
					OnEntityReachedGrid();
				}
				else
				{
					owner.WantMoveTo(gridList[curIdx]);
				}
			}
		}

		public override void OnEntityReachedGrid()
		{
			base.OnEntityReachedGrid();
			if (forward)
			{
				curIdx++;
				if (curIdx >= gridList.Count)
				{
					if (loopMode == 1)
					{
						// In ping-pong mode the index is moved back to the point before the last,
						// so the walk heads back along the path.
						forward = !forward;
						curIdx = Math.Max(0, gridList.Count - 2);
					}
					else if (loopMode == 0)
					{
						curIdx = 0;
					}
					else
					{
						// Any other mode ends the walk: pausing stops further requests.
						// finalFaceDir, if set, is written straight into move.faceDir without a
						// notification.
						Pause(true);
						if (finalFaceDir >= 0)
						{
							owner.move.faceDir = finalFaceDir;
						}
						owner.OnMoveOnPathReachedEnd();
					}
				}
			}
			else
			{
				// Going back, reaching index 0 flips to forward, and the next reached grid moves
				// on to index 1. Example with 4 points: index 4 turns into 2, then 1, then 0, and
				// forward again.
				curIdx--;
				if (curIdx <= 0)
				{
					forward = !forward;
					curIdx = 0;
				}
			}
			if (paused == 0 && curIdx < gridList.Count)
			{
				owner.WantMoveTo(gridList[curIdx]);
			}
		}

		public override void OnHeartBeat(int msDelta)
		{
			base.OnHeartBeat(msDelta);
			// After each 0.3 s of standing still, the current point is requested again, so a step
			// refused earlier is retried. dtStateStart is reset each time.
			if (!(owner == null) && owner.move.gridNext == owner.pos.grid && (DateTime.Now - dtStateStart).TotalSeconds > 0.30000001192092896)
			{
				dtStateStart = DateTime.Now;
				if (paused == 0 && curIdx < gridList.Count)
				{
					owner.WantMoveTo(gridList[curIdx]);
				}
			}
		}

		public override void Pause(bool bPause)
		{
			// Unpausing restarts the walk from curIdx. An empty list, or an owner already on the
			// point, counts as reached.
			base.Pause(bPause);
			if (paused == 0)
			{
				if (curIdx < gridList.Count)
				{
					if (owner.pos.grid == gridList[curIdx])
					{
						OnEntityReachedGrid();
					}
					else
					{
						owner.WantMoveTo(gridList[curIdx]);
					}
				}
				else if (gridList.Count == 0)
				{
					OnEntityReachedGrid();
				}
			}
		}
	}
}
