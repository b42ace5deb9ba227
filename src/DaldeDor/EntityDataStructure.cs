/*
 * Tracks where an entity is, which way it faces, and how it moves one grid at a time on a map.
 * EntityBaseData holds the id, pos and move records that go to and from JSON. Entity adds the map,
 * an optional movement controller and the rules for taking a step. Setting a target (WantMove,
 * WantMoveTo) leads to TestMoveStateChange, which runs only while pos.grid equals move.gridNext;
 * it checks the terrain values from myMap.info and the map's leave/enter checks, then copies
 * gridTarget into move.gridNext. ReachedNextGrid then lands the entity, lets the controller choose
 * the next target, and clears move.moving if no new step began.
 */
using LitJson;
using SLua;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DaldeDor
{
	/// <summary>
	/// Terrain value of a map cell (MapInfo.GetZdAt); 0 means none. Vn is n, the number
	/// CheckReachable switches on.
	/// </summary>
	public enum EWalkable
	{
		V1 = 1,
		V2 = 2,
		V3 = 3,
		V4 = 4,
		V5 = 5,
		V6 = 6,
		V7 = 7,
		V8 = 8,
		V9 = 9,
		V10 = 10,
		V11 = 11,
		V12 = 12,
		V13 = 13,
		V14 = 14,
	}

	[CustomLuaClass]
	public class EntityBaseData : JsonableData
	{
		public EntityIdData id = new EntityIdData();

		public EntityPosData pos = new EntityPosData();

		public EntityMoveData move = new EntityMoveData();

		public EntityBaseData()
		{
		}

		/// <summary>
		/// Nests the three records under the keys id, pos and move, the same keys FromJsonData
		/// reads back.
		/// </summary>
		public virtual JsonData ToJsonData()
		{
			return new JsonData
			{
				["id"] = id.ToJsonData(),
				["pos"] = pos.ToJsonData(),
				["move"] = move.ToJsonData()
			};
		}

		public virtual void FromJsonData(JsonData jData)
		{
			id.FromJsonData(jData["id"]);
			pos.FromJsonData(jData["pos"]);
			move.FromJsonData(jData["move"]);
		}

		public GridPos GetFacedGrid()
		{
			return pos.grid.GetPosAt(move.faceDir, 1);
		}

		public GridPos GetFacedDistanceGrid(int distance)
		{
			return pos.grid.GetPosAt(move.faceDir, distance);
		}

		/// <summary>
		/// While a step is under way (move.gridNext differs from pos.grid), returns the grid being
		/// left. When standing still, returns the grid one cell behind the facing, found with
		/// GetBackDir.
		/// </summary>
		public GridPos GetFollowGrid()
		{
			if (move.gridNext != pos.grid)
			{
				return pos.grid;
			}
			return pos.grid.GetPosAt(GetBackDir(move.faceDir), 1);
		}

		public int GetBackDir(int dir)
		{
			return (int)GetBackDir((EDir)dir);
		}

		/// <summary>
		/// Adds 2 modulo 4, so 0 and 2 swap and 1 and 3 swap. This matches WantMove, where 0 is y-1
		/// and 2 is y+1.
		/// </summary>
		public EDir GetBackDir(EDir dir)
		{
			return (EDir)(((int)dir + 2) % 4);
		}

		public int FaceDir()
		{
			return move.faceDir;
		}
	}

	[CustomLuaClass]
	public class Entity : EntityBaseData
	{
		public Map myMap;

		/// <summary>
		/// Optional controller that gets heartbeats and reached-grid calls. Follow, SetMoveOnPath
		/// and SetMoveAi each replace it.
		/// </summary>
		public EntityMoveCtrl moveCtrl;

		public int heart_beat_count;

		/// <summary>
		/// The grid the entity wants to reach; when it equals move.gridNext, no step is pending.
		/// </summary>
		public GridPos gridTarget = new GridPos();

		public Entity()
		{
		}

		public virtual void OnHeartBeat(int msDelta)
		{
			heart_beat_count++;
			if (moveCtrl != null)
			{
				moveCtrl.OnHeartBeat(msDelta);
			}
		}

		public JsonData GetBaseData()
		{
			return base.ToJsonData();
		}

		public string GetJsonString(JsonData json, string key)
		{
			return (string)json[key];
		}

		public int GetJsonInt(JsonData json, string key)
		{
			return (int)json[key];
		}

		public JsonData GetJsonData(JsonData json, string key)
		{
			return json[key];
		}

		/// <summary>
		/// Lands on move.gridNext, then lets the controller start the next step. Without a
		/// controller, TestMoveStateChange runs itself when a different target is still wanted.
		/// </summary>
		public virtual void ReachedNextGrid()
		{
			pos.grid.Copy(move.gridNext);
			if (moveCtrl != null)
			{
				moveCtrl.OnEntityReachedGrid();
			}
			else if (gridTarget != move.gridNext)
			{
				TestMoveStateChange();
			}
			OnReachedNextGrid();
			// If no new step began, the entity is now idle. If one did begin, gridNext already
			// differs from pos.grid and moving stays true.
			if (pos.grid == move.gridNext)
			{
				move.moving = false;
				OnMoveStateChanged();
			}
		}

		public virtual void OnReachedNextGrid()
		{
		}

		public virtual void OnMoveOnPathReachedEnd()
		{
		}

		public virtual void OnMoveStateChanged()
		{
			if (moveCtrl != null)
			{
				moveCtrl.OnMoveStateChanged();
			}
		}

		/// <summary>
		/// SlideTo and SpinTo skip all terrain and occupancy checks and move gridNext straight to
		/// the target, tagging the step with moveAct 1 or 3. TestMoveStateChange refuses V7–V10,
		/// V12 and V13 steps until ForceStopAt puts moveAct back to 0.
		/// </summary>
		public void SlideTo(GridPos newPos)
		{
			move.moveAct = 1;
			gridTarget.Copy(newPos);
			SetGridNextToTarget();
			OnMoveStateChanged();
		}

		public void SpinTo(GridPos newPos)
		{
			move.moveAct = 3;
			gridTarget.Copy(newPos);
			SetGridNextToTarget();
			OnMoveStateChanged();
		}

		/// <summary>
		/// Sets gridTarget one cell from move.gridNext: 0 is y-1, 1 is x+1, 2 is y+1, 3 is x-1.
		/// Other non-negative values leave the target as it was, and a negative dir cancels.
		/// </summary>
		public void WantMove(int dir)
		{
			if (dir < 0)
			{
				CancelWantMove();
				return;
			}
			switch (dir)
			{
			case 0:
				gridTarget.x = move.gridNext.x;
				gridTarget.y = move.gridNext.y - 1;
				break;
			case 1:
				gridTarget.x = move.gridNext.x + 1;
				gridTarget.y = move.gridNext.y;
				break;
			case 2:
				gridTarget.x = move.gridNext.x;
				gridTarget.y = move.gridNext.y + 1;
				break;
			case 3:
				gridTarget.x = move.gridNext.x - 1;
				gridTarget.y = move.gridNext.y;
				break;
			}
			// During a step, the new target is left for ReachedNextGrid, which tests it itself
			// only when moveCtrl is null.
			if (pos.grid == move.gridNext)
			{
				TestMoveStateChange();
			}
		}

		public void ForceStop()
		{
			ForceStopAt(move.gridNext, true);
		}

		public void SetPosTo(int x, int y, int dir)
		{
			move.faceDir = dir;
			ForceStopAt(new GridPos(x, y));
		}

		public void ForceStopAt(GridPos newPos)
		{
			ForceStopAt(newPos, true);
		}

		/// <summary>
		/// Ends any step at once: pos.grid, gridNext and gridTarget all become newPos and moveAct
		/// returns to 0, so the next request starts from there. Passing false for notifyClient
		/// skips OnMoveStateChanged.
		/// </summary>
		public void ForceStopAt(GridPos newPos, bool notifyClient)
		{
			if (newPos != move.gridNext)
			{
				move.gridNext.Copy(newPos);
			}
			pos.grid.Copy(move.gridNext);
			gridTarget.Copy(move.gridNext);
			move.moveAct = 0;
			move.moving = false;
			if (notifyClient)
			{
				OnMoveStateChanged();
			}
		}

		/// <summary>
		/// The new controller replaces moveCtrl; the previous one is dropped without any call.
		/// </summary>
		public MoveCtrlFollow Follow(Entity who)
		{
			MoveCtrlFollow moveCtrlFollow = new MoveCtrlFollow();
			moveCtrlFollow.followEntity = who;
			moveCtrlFollow.SetOwner(this);
			moveCtrl = moveCtrlFollow;
			return moveCtrlFollow;
		}

		/// <summary>
		/// bLoop true gives loopMode 0 (wrap to the first point), false gives 2 (stop at the end).
		/// The current grid is added as the first point, so a later Pause(false) finds the owner
		/// already on index 0 and moves on to the next point at once.
		/// </summary>
		public EntityMoveOnPath SetMoveOnPath(bool bLoop)
		{
			EntityMoveOnPath entityMoveOnPath = new EntityMoveOnPath();
			entityMoveOnPath.SetOwner(this);
			entityMoveOnPath.loopMode = ((!bLoop) ? 2 : 0);
			entityMoveOnPath.AddPathPoint(pos.grid);
			moveCtrl = entityMoveOnPath;
			return entityMoveOnPath;
		}

		/// <summary>
		/// Example: from (2,2), MoveTo(4,5) gives the points (2,2),(2,3),(2,4),(2,5),(3,5),(4,5),
		/// because AddPathPoint fills cells along y first, then x.
		/// </summary>
		public EntityMoveOnPath MoveTo(int x, int y)
		{
			EntityMoveOnPath entityMoveOnPath = SetMoveOnPath(false);
			entityMoveOnPath.AddPathPoint(x, y);
			entityMoveOnPath.Pause(false);
			return entityMoveOnPath;
		}

		/// <summary>
		/// Unlike SetMoveOnPath, no start point is added here; loopMode 2 stops at the last point.
		/// </summary>
		public EntityMoveAi SetMoveAi()
		{
			EntityMoveAi entityMoveAi = new EntityMoveAi();
			entityMoveAi.SetOwner(this);
			entityMoveAi.loopMode = 2;
			moveCtrl = entityMoveAi;
			return entityMoveAi;
		}

		public EntityMoveAi AiMoveTo(int x, int y)
		{
			return AiMoveTo(x, y, -1);
		}

		public EntityMoveAi AiMoveTo(int x, int y, int finalDir)
		{
			EntityMoveAi entityMoveAi = SetMoveAi();
			entityMoveAi.FaceTo(finalDir);
			entityMoveAi.AddPathPoint(x, y);
			entityMoveAi.Pause(false);
			return entityMoveAi;
		}

		public EntityMoveAi MakePath(int path_id, int x, int y)
		{
			EntityMoveAi entityMoveAi = SetMoveAi();
			entityMoveAi.move_id = path_id;
			entityMoveAi.AddPathPoint(x, y);
			entityMoveAi.Pause(false);
			return entityMoveAi;
		}

		public EntityMoveAi MakePathToGrid(int path_id, GridPos grid)
		{
			return MakePath(path_id, grid.x, grid.y);
		}

		/// <summary>
		/// Notifies only when the facing really changes, so repeated calls with the same dir send
		/// nothing.
		/// </summary>
		public void FaceTo(int dir)
		{
			if (move.faceDir != dir)
			{
				move.faceDir = dir;
				OnMoveStateChanged();
			}
		}

		public void FaceTo(Entity ent)
		{
			FaceTo((int)pos.grid.GetDirTo(ent.pos.grid));
		}

		/// <summary>
		/// Returns true for ids in the 562000–562999 block (integer division by 1000), for the two
		/// listed ids, or when the item's z_a text contains the given character. A failing ItemInfo
		/// lookup is swallowed and counts as false.
		/// </summary>
		public bool IsWaterRide(int rideId)
		{
			if (rideId / 1000 == 562)
			{
				return true;
			}
			if (rideId == 563021 || rideId == 563022)
			{
				return true;
			}
			try
			{
				if (ItemInfo.GetInfo(rideId).z_a.Contains("水"))
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Only the 562 block is excluded, so 563021 and 563022 count as both water and land rides.
		/// </summary>
		public bool IsLandRide(int rideId)
		{
			return rideId / 1000 != 562;
		}

		public virtual int GetDefaultWaterRide()
		{
			return 562001;
		}

		/// <summary>
		/// Reads the terrain at move.gridNext: 562001 on a V2 cell, 0 anywhere else.
		/// </summary>
		public int GetNoRideForCurPos()
		{
			EWalkable zdAt = (EWalkable)myMap.info.GetZdAt(move.gridNext);
			if (zdAt == EWalkable.V2)
			{
				return 562001;
			}
			return 0;
		}

		/// <summary>
		/// Brings the ride in line with the terrain at move.gridNext. On V2, a non-water ride is
		/// swapped for GetDefaultWaterRide(). Elsewhere, a mounted entity is dismounted if its ride
		/// is not a land ride or the map's ride_type is 1.
		/// </summary>
		public virtual void CheckRide()
		{
			EWalkable zdAt = (EWalkable)myMap.info.GetZdAt(move.gridNext);
			if (zdAt == EWalkable.V2)
			{
				if (!IsWaterRide(move.ride))
				{
					ChangeRide(GetDefaultWaterRide());
				}
			}
			else if (move.ride > 0)
			{
				if (!IsLandRide(move.ride) || myMap.info.ride_type == 1)
				{
					ChangeRide(0);
				}
			}
		}

		/// <summary>
		/// Returns the ride in effect afterwards, which may differ from the request. A non-water
		/// mount on V2, or any mount off V2 on a ride_type 1 map, is refused and the current ride
		/// is returned. A request of 0 or less on V2 becomes GetDefaultWaterRide().
		/// </summary>
		public int ChangeRide(int newRideState)
		{
			if (move.ride != newRideState)
			{
				EWalkable zdAt = (EWalkable)myMap.info.GetZdAt(move.gridNext);
				if (newRideState > 0)
				{
					if (zdAt == EWalkable.V2)
					{
						if (!IsWaterRide(newRideState))
						{
							return move.ride;
						}
					}
					else if (myMap.info.ride_type == 1)
					{
						return move.ride;
					}
				}
				else if (zdAt == EWalkable.V2)
				{
					newRideState = GetDefaultWaterRide();
				}
				move.ride = newRideState;
				ResetSpeed();
				OnRideStateChanged();
			}
			return move.ride;
		}

		public virtual void OnRideStateChanged()
		{
		}

		public void WantMoveTo(int x, int y)
		{
			WantMoveTo(new GridPos(x, y));
		}

		public void WantMoveTo(GridPos target)
		{
			gridTarget.Copy(target);
			if (pos.grid == move.gridNext)
			{
				TestMoveStateChange();
			}
		}

		public void CancelWantMove()
		{
			gridTarget.Copy(move.gridNext);
		}

		/// <summary>
		/// Starts the step: gridNext becomes the whole target, not just a neighbouring cell, and
		/// the facing is worked out from the current grid to the target.
		/// </summary>
		public virtual void SetGridNextToTarget()
		{
			move.gridNext.Copy(gridTarget);
			move.moving = true;
			move.faceDir = GridPos.CalcFaceDir(pos.grid, gridTarget);
		}

		/// <summary>
		/// Decides whether the entity may step from pos.grid toward gridTarget, using the terrain
		/// value at both grids and pos.h. Passing branches call SetGridNextToTarget, and some
		/// record the new height in pos.h.
		/// </summary>
		public virtual void TestMoveStateChange()
		{
			// Acts only while idle, and only when a target other than the current grid is wanted.
			if (pos.grid != move.gridNext)
			{
				return;
			}
			if (move.gridNext == gridTarget)
			{
				return;
			}
			int newFaceDir = GridPos.CalcFaceDir(pos.grid, gridTarget);
			EWalkable zdNext = (EWalkable)myMap.info.GetZdAt(move.gridNext);
			EWalkable zdTarget = (EWalkable)myMap.info.GetZdAt(gridTarget);
			// A V1 target never allows a step, though the facing can still turn below.
			if (zdTarget == EWalkable.V1)
			{
			}
			else if (zdTarget == zdNext || (int)zdTarget == 0 || (int)zdNext == 0)
			{
				// Same terrain on both sides, or 0 on either side, needs only the map's leave and
				// enter checks.
				if (myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
				{
					SetGridNextToTarget();
					// Stepping off a 0 cell, or onto V3, V5, V6 or V14, stores the target value in
					// pos.h. The V2, V3, V5, V6 and V14 cases below need pos.h to match already.
					if ((int)zdNext == 0)
					{
						pos.h = (int)zdTarget;
					}
					if (zdTarget == EWalkable.V3 || zdTarget == EWalkable.V5 || zdTarget == EWalkable.V6 || zdTarget == EWalkable.V14)
					{
						pos.h = (int)zdTarget;
					}
				}
			}
			else
			{
				switch (zdTarget)
				{
				// Entering V2 from other terrain needs pos.h of 2. A ride outside the 562 block is
				// swapped for the default water ride before the step.
				case EWalkable.V2:
					if (pos.h == (int)zdTarget && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
					{
						if (move.ride / 1000 != 562)
						{
							ChangeRide(GetDefaultWaterRide());
						}
						SetGridNextToTarget();
					}
					break;
				case EWalkable.V3:
					// From V2 onto V3, no height check applies. ChangeRide(0) comes after
					// SetGridNextToTarget, so it reads the V3 target cell and dismounts instead of
					// putting a water ride back.
					if (zdNext == EWalkable.V2)
					{
						if (myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
						{
							SetGridNextToTarget();
							pos.h = (int)zdTarget;
							ChangeRide(0);
						}
					}
					else if (pos.h == (int)zdTarget && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
					{
						SetGridNextToTarget();
						pos.h = (int)zdTarget;
					}
					break;
				case EWalkable.V4:
					if (myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
					{
						SetGridNextToTarget();
					}
					break;
				case EWalkable.V5:
				case EWalkable.V6:
				case EWalkable.V14:
					if (pos.h == (int)zdTarget && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
					{
						SetGridNextToTarget();
						pos.h = (int)zdTarget;
					}
					break;
				case EWalkable.V7:
				case EWalkable.V8:
				case EWalkable.V9:
				case EWalkable.V10:
					// V7–V10 act only when moveAct is 0 and the step runs along the cell's push
					// direction (V7 +y, V8 -y, V9 +x, V10 -x); the target is then carried one cell
					// further. Example: at (5,5) wanting (5,6) on V7, the target becomes (5,7).
					// The step, tagged moveAct 2 and without occupancy checks, is taken only if
					// (5,7) is 0 or matches the current cell.
					if (move.moveAct == 0)
					{
						bool carried = false;
						if (zdTarget == EWalkable.V7 && move.gridNext.y < gridTarget.y)
						{
							gridTarget.y++;
							carried = true;
						}
						else if (zdTarget == EWalkable.V8 && move.gridNext.y > gridTarget.y)
						{
							gridTarget.y--;
							carried = true;
						}
						else if (zdTarget == EWalkable.V9 && move.gridNext.x < gridTarget.x)
						{
							gridTarget.x++;
							carried = true;
						}
						else if (zdTarget == EWalkable.V10 && move.gridNext.x > gridTarget.x)
						{
							gridTarget.x--;
							carried = true;
						}
						if (carried)
						{
							zdTarget = (EWalkable)myMap.info.GetZdAt(gridTarget);
							if ((int)zdTarget == 0 || zdTarget == zdNext)
							{
								move.moveAct = 2;
								SetGridNextToTarget();
							}
						}
					}
					break;
				// V11 needs pos.h 5, and V12 needs pos.h 3 plus moveAct 0. Neither runs the map's
				// leave/enter checks.
				case EWalkable.V11:
					if (pos.h == 5)
					{
						SetGridNextToTarget();
					}
					break;
				case EWalkable.V12:
					if (move.moveAct == 0 && pos.h == 3)
					{
						SetGridNextToTarget();
					}
					break;
				case EWalkable.V13:
					if (move.moveAct == 0 && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
					{
						SetGridNextToTarget();
					}
					break;
				}
			}
			// moving is true after SetGridNextToTarget above. It is also still true when this runs
			// from ReachedNextGrid, which clears it only afterwards, so the notification goes out
			// in both cases.
			if (newFaceDir != move.faceDir || move.moving)
			{
				if (move.ride == 0 && id.eType == EntityType.Role)
				{
					ResetSpeed();
				}
				move.faceDir = newFaceDir;
				OnMoveStateChanged();
			}
		}

		/// <summary>
		/// Ride 0 gives 100 and 562001 gives 200. Any other ride takes its item power, and stays at
		/// 200 if the ItemInfo lookup throws.
		/// </summary>
		public virtual void ResetSpeed()
		{
			if (move.ride == 0)
			{
				move.moveSpeed = 100;
			}
			else if (move.ride == 562001)
			{
				move.moveSpeed = 200;
			}
			else
			{
				move.moveSpeed = 200;
				try
				{
					move.moveSpeed = ItemInfo.GetInfo(move.ride).power;
				}
				catch (Exception)
				{
				}
			}
		}

		public List<PathFindingGrid> FindPath(int xFrom, int yFrom, int xTo, int yTo)
		{
			return myMap.FindPathFor(this, xFrom, yFrom, xTo, yTo);
		}

		/// <summary>
		/// Terrain-only form of the TestMoveStateChange rules, with no occupancy or moveAct checks,
		/// using the current pos.h. It differs in two ways: V3 is reachable from V2 at any height,
		/// and V7–V10 only test the direction, without carrying the target.
		/// </summary>
		public virtual bool CheckReachable(int xFrom, int yFrom, int xTo, int yTo)
		{
			int zdAt = myMap.info.GetZdAt(xFrom, yFrom);
			int zdAt2 = myMap.info.GetZdAt(xTo, yTo);
			if (zdAt2 == 1)
			{
				return false;
			}
			if (zdAt == 0 || zdAt2 == 0 || zdAt == zdAt2)
			{
				return true;
			}
			switch (zdAt2)
			{
			case 2:
				if (pos.h == zdAt2)
				{
					return true;
				}
				break;
			case 3:
				if (zdAt == 2)
				{
					return true;
				}
				if (pos.h == zdAt2)
				{
					return true;
				}
				break;
			case 4:
				return true;
			case 5:
			case 6:
			case 14:
				if (pos.h == zdAt2)
				{
					return true;
				}
				break;
			case 7:
				if (yFrom < yTo)
				{
					return true;
				}
				break;
			case 8:
				if (yFrom > yTo)
				{
					return true;
				}
				break;
			case 9:
				if (xFrom < xTo)
				{
					return true;
				}
				break;
			case 10:
				if (xFrom > xTo)
				{
					return true;
				}
				break;
			case 11:
				if (pos.h == 5)
				{
					return true;
				}
				break;
			case 12:
				if (pos.h == 3)
				{
					return true;
				}
				break;
			case 13:
				return true;
			}
			return false;
		}

		public List<PathFindingGrid> FindPathTo(int xTo, int yTo)
		{
			return FindPath(pos.grid.x, pos.grid.y, xTo, yTo);
		}

		/// <summary>
		/// Walks one cell at a time toward (xTo,yTo), re-aiming with GetDirTo after each cell. It
		/// stops at the target or at the first cell CheckReachable rejects. The list holds the
		/// reached cells without the start, so an empty list means the first step is blocked; pos.h
		/// is not updated along the way.
		/// </summary>
		public List<GridPos> GetLineTo(int xTo, int yTo)
		{
			List<GridPos> list = new List<GridPos>();
			GridPos gridPos = new GridPos(xTo, yTo);
			// Rebinding grid below does not change pos.grid.
			GridPos grid = pos.grid;
			int dirTo = (int)grid.GetDirTo(gridPos);
			GridPos posAt = grid.GetPosAt(dirTo, 1);
			while (CheckReachable(grid.x, grid.y, posAt.x, posAt.y))
			{
				list.Add(posAt);
				if (posAt == gridPos)
				{
					break;
				}
				grid = posAt;
				dirTo = (int)grid.GetDirTo(gridPos);
				posAt = grid.GetPosAt(dirTo, 1);
			}
			return list;
		}
	}
}
