/*
 * Holds the client-side model of a player role: its data managers, its grid movement, the pets
 * that follow it, item shortcuts and queries about what lies in front of it. Most changes are
 * applied locally and then sent to the server through WorldProxy.instance.SendDataToServer. For
 * the main role, each grid step runs in three phases: SetGridNextToTarget starts it,
 * ReachedNextGrid finishes it, and OnReachedNextGrid pops the next grid off tapMovePath. Both step
 * methods check the position against a hashed JSON snapshot before changing it and take a new
 * snapshot afterwards. WorldEvent pairs an event name with a JSON payload and reads fields from it
 * with defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace DaldeDor
{
    /// <summary>
    /// Has no members; it only tags types as roles.
    /// </summary>
    public interface IRole
    {
    }

    /// <summary>
    /// The server sends these as numbers ("MoveCtrlBy"). Client is 0 so that a role no packet has
    /// set yet can move; Local is Client, as the joystick and the map buttons need it in plain play.
    /// </summary>
    public enum EMoveCtrlBy
    {
        Client = 0,
        Server = 1,
        ClientScript = 2,
        Local = Client,
    }

    /// <summary>
    /// MANUAL is the same value as EMoveCtrlBy.Client, which is 0.
    /// </summary>
    public static class MOVECTRLBY
    {
        public const EMoveCtrlBy MANUAL = EMoveCtrlBy.Client;
    }

    public static class MAPROLESTATE
    {
        public const int NORMAL = 0;
    }

    /// <summary>
    /// Role entity proxy. Only the main role submits moves to the server, walks tap paths and keeps
    /// the position snapshot; the other roles only hold data and drive their follow pets.
    /// </summary>
    [SLua.CustomLuaClass]
    public class RoleProxy : EntityProxy, IRole, ISqlDataOwner
    {
        public static int mainRoleMoveDir = -1;

        public RoleVisualData visual = new RoleVisualData();
        public RoleLihuiData lihui = new RoleLihuiData();

        public PetMgr petMgr;
        public ItemMgr itemMgr;
        public int stateInMap;
        /// <summary>
        /// Defaults to Client (0). Server disables SubmitMoveToServer. Client is needed by
        /// StartMoveOnPath and WantMoveToTapGrid. ClientScript is handed back to Client in
        /// OnMoveOnPathReachedEnd.
        /// </summary>
        public EMoveCtrlBy moveCtrlBy;
        public ItemHistoryMgr itemHistoryMgr;
        public PetHistoryMgr petHistoryMgr;
        public MapPickMgr mapPickMgr;

        /// <summary>
        /// Stays null until OnPetFollowChanged creates it. OnHeartBeat and GetFollowPet use it
        /// without a null check, so Create, which calls OnPetFollowChanged, must run before either
        /// of them.
        /// </summary>
        public EntityMgr<FollowPet> followPetMgr;
        FollowPetsData followPets = new FollowPetsData();

        public MapPlantDataMgr plantMgr = new MapPlantDataMgr();
        public TeamMgr teamMgr;

        public int lockByScript;

        public MailMgr mailMgr;
        public QuestMgr questMgr;

        public RoleObjDataMgr<RoleCloth> clothMgr;
        public RoleObjDataMgr<RoleLihui> lihuiMgr;
        public RoleObjDataMgr<Medal> medalMgr;
        public RoleObjDataMgr<Badge> badgeMgr;
        public RoleObjDataMgr<Title> titleMgr;
        public RoleObjDataMgr<Fame> fameMgr;
        public RoleObjDataMgr<RoleCookie> cookieMgr;

        public RoleObjDataMgr<RoleBuffData> buffMgr = new RoleObjDataMgr<RoleBuffData>();
        public PvpQuestMgr pvpQuestMgr;

        public int fishingWith;

        public List<int> shortcutItems = new List<int>();

        public RolePvpData pvpData;
        public RoleToday today;
        public RoleObjDataMgr<RoleActivityData> activityDataMgr;
        public GuidObjDataMgr<CustomActivityData> customActivityMgr = new GuidObjDataMgr<CustomActivityData>();

        public FriendMgr friendMgr;
        public RoleObjDataMgr<BlackList> blacklist;
        public RoleObjDataMgr<FriendReq> friendReqMgr;

        public WhisperMgr whisperMgr;
        /// <summary>
        /// The two slots of this array start as null. Only the array is created here.
        /// </summary>
        public List<ProtocolChat>[] chatHistory = new List<ProtocolChat>[2];

        public List<BidData> listSell;
        public List<BidRes> listBidRes;
        public MyItemSellList myItemSell;
        public MyItemSellList myDSell;

        public EggMgr eggMgr;

        public bool SafeCodeOK = false;

        public RoleGuild guildData;
        public Guild myGuild;

        /// <summary>
        /// Linear scan that returns the first entry whose guid matches. It returns null when the
        /// list has not been set or nothing matches.
        /// </summary>
        public BidRes FindBidRes(string guid)
        {
            if (listBidRes == null)
            {
                return null;
            }

            foreach (var bidres in listBidRes)
            {
                if (bidres.guid == guid)
                {
                    return bidres;
                }
            }
            return null;
        }

        // 首次进入地图的时间
        public int tsFirtEnterMap = 0;

        public RoleProxy()
        {
        }

        public RoleObjDataMgr<PetShowData> petShowMgr;
        public RoleObjDataMgr<PetSkinData> petSkinMgr;

        /// <summary>
        /// Never returns null. When the manager is missing or has no entry, it builds a fresh
        /// RoleActivityData with only its id set. That object is not added to the manager, so
        /// changes to it are not kept.
        /// </summary>
        public RoleActivityData GetActivityData(int activityId)
        {
            RoleActivityData activity = null;
            if (activityDataMgr != null)
            {
                activity = activityDataMgr.FindById(activityId);
            }

            if (activity == null)
            {
                activity = new RoleActivityData();
                activity.id = activityId;
            }

            return activity;
        }

        /// <summary>
        /// myMap must be set before roleMgr.Add so the role is already bound to its map when it
        /// joins the map's role list. Follow pets are built last, after pos and move have been read
        /// from proto. moveCtrl is cleared, so the role starts with no path controller.
        /// </summary>
        public void Create(JsonData proto, MapProxy curMap)
        {
            this.myMap = curMap;

            id.FromJsonData(proto["id"]);
            pos.FromJsonData(proto["pos"]);
            move.FromJsonData(proto["move"]);

            visual.FromJsonData(proto["visual"]);

            curMap.roleMgr.Add(this);
            moveCtrl = null;

            OnPetFollowChanged(proto["follow_pets"]);
        }

        /// <summary>
        /// Runs the base tick, then forwards the same delta to every follow pet. Returning true
        /// from the delegate keeps DoEach going; GetAreaFaced returns false to stop early.
        /// </summary>
        public override void OnHeartBeat(int msDelta)
        {
            base.OnHeartBeat(msDelta);
            followPetMgr.DoEach(delegate(FollowPet pet)
            {
                pet.OnHeartBeat(msDelta);
                return true;
            });
        }

        public bool PetIsFollowing(string guid)
        {
            return followPets.PetIsFollowing(guid);
        }

        /// <summary>
        /// Snaps each follow pet to its follow position and tells its view to reset. A role that
        /// has no follow pet manager yet is skipped.
        /// </summary>
        public void ResetFollowPetsPos()
        {
            if (followPetMgr != null)
            {
                followPetMgr.DoEach(delegate(FollowPet pet)
                {
                    pet.ForceStopAt(pet.MyFollowPos());
                    pet.SendMsgToView("ResetEntityState");
                    return true;
                });
            }
        }

        /// <summary>
        /// Rebuilds the follow pets from scratch. Each old pet's view gets DestroyEntity before the
        /// list is cleared, so no view is left orphaned. Then one FollowPet is created per entry,
        /// with its index as the slot: with two pets following, the slots are 0 and 1. The manager
        /// is created on the first call, which makes this the only place that sets followPetMgr.
        /// </summary>
        public void OnPetFollowChanged(JsonData jsonFollowPets)
        {
            followPets.FromJsonData(jsonFollowPets);

            if (followPetMgr != null)
            {
                followPetMgr.DoEach(delegate(FollowPet pet)
                {
                    pet.SendMsgToView("DestroyEntity");
                    return true;
                });
                followPetMgr.entities.Clear();
            }
            else
            {
                followPetMgr = new EntityMgr<FollowPet>();
            }

            for (int i = 0; i < followPets.Count; i++)
            {
                FollowPet pet = new FollowPet();
                pet.SetFollowPet(this, i, followPets.followPets[i]);
                followPetMgr.Add(pet);
            }

            this.SendMsgToView("OnPetFollowChanged");
        }

        /// <summary>
        /// Throws NullReferenceException when OnPetFollowChanged has not run yet.
        /// </summary>
        public FollowPet GetFollowPet(int idx)
        {
            return followPetMgr.Find(idx);
        }

        /// <summary>
        /// Reference comparison against the world's single main role.
        /// </summary>
        public bool IsMainRole()
        {
            return this == WorldProxy.instance.mainRole;
        }

        /// <summary>
        /// Main role only. The move is submitted unless the server controls movement. If the role
        /// already stands on gridNext, moveAct is zeroed and the view is told it stopped; that zero
        /// also sends the later check down the else branch. moveAct 2 triggers the jump message;
        /// any other value is reset to 0 along with the speed.
        /// </summary>
        public override void OnMoveStateChanged()
        {
            base.OnMoveStateChanged();
            if (IsMainRole())
            {
                if (moveCtrlBy != EMoveCtrlBy.Server)
                {
                    SubmitMoveToServer();
                }
                if (pos.grid == move.gridNext)
                {
                    move.moveAct = 0;
                    this.SendMsgToView("OnMainRoleStop");
                }
                if (move.moveAct == 2)
                {
                    this.SendMsgToView("OnMainRoleJump");
                }
                else
                {
                    move.moveAct = 0;
                    ResetSpeed();
                }
            }
        }

        /// <summary>
        /// Tap target used by WantMoveToTapGrid. It is cleared when the target is reached, when no
        /// step can be taken, during a fight or by StopMoveToTapGrid.
        /// </summary>
        GridPos tapMoveTarget = null;

        /// <summary>
        /// Clears both tap-move states and redraws the target marker when the map monitor exists.
        /// </summary>
        public void StopMoveToTapGrid()
        {
            tapMoveTarget = null;
            tapMovePath.Clear();
            if (MapMonitor.cs != null)
            {
                MapMonitor.cs.RefreshTapMoveTarget();
            }
        }

        /// <summary>
        /// Returns the pixel position of the last grid in the path. When the path is empty it
        /// returns the pixel position of grid (-100,-100).
        /// </summary>
        public Vector3 GetTapMoveTargetPixelPos()
        {
            if (tapMovePath.Count > 0)
            {
                return GetPixelPos(tapMovePath[tapMovePath.Count - 1]);
            }
            return GetPixelPos(new GridPos(-100, -100));
        }

        /// <summary>
        /// Queue of grids still to walk, consumed from the front by StartMoveOnPath. FindPathTo may
        /// replace the list object itself, so any outside reference to it can go stale.
        /// </summary>
        public List<GridPos> tapMovePath = new List<GridPos>();
        /// <summary>
        /// Plans from move.gridNext, the grid the role is heading to or standing on, and builds the
        /// path mesh on first use. A found path is kept only if it ends exactly on t; otherwise
        /// GetLineTo supplies a line to t. A leading grid equal to gridNext is dropped. For
        /// example, from gridNext (3,3) to (5,3), a path [(3,3),(4,3),(5,3)] becomes [(4,3),(5,3)].
        /// If nothing is left, the role only turns toward t.
        /// </summary>
        public void FindPathTo(GridPos t)
        {
            tapMovePath.Clear();
            if (myMap.pathMesh == null)
            {
                myMap.BuildPathMesh();
            }
            var paths = myMap.FindPathFor(this, move.gridNext.x, move.gridNext.y, t.x, t.y);
            if (paths != null && paths.Count > 0 && paths[paths.Count - 1].x == t.x && paths[paths.Count - 1].y == t.y)
            {
                for (int i = 0; i < paths.Count; i++)
                {
                    tapMovePath.Add(new GridPos(paths[i].x, paths[i].y));
                }
            }
            else
            {
                tapMovePath = GetLineTo(t.x, t.y);
            }
            if (tapMovePath.Count > 0 && tapMovePath[0] == move.gridNext)
                tapMovePath.RemoveAt(0);
            if (tapMovePath.Count == 0)
                FaceTo(t);
            if (MapMonitor.cs != null)
            {
                MapMonitor.cs.RefreshTapMoveTarget();
            }
        }

        /// <summary>
        /// The direction is taken from pos.grid, not from gridNext.
        /// </summary>
        public void FaceTo(GridPos t)
        {
            FaceTo(pos.grid.GetDirTo(t));
        }

        /// <summary>
        /// Takes one path step. OnReachedNextGrid calls it after each grid is reached, so a path is
        /// walked one grid per call. It does nothing unless movement is client-controlled, the role
        /// is idle and no fight is running. The head is dropped if the role already stands on it.
        /// The direction is measured from gridNext to the new head, which is popped once WantMove
        /// has been requested.
        /// </summary>
        public void StartMoveOnPath()
        {
            if (moveCtrlBy != EMoveCtrlBy.Client)
                return;
            if (move.moveAct != 0)
                return;
            if (WorldProxy.instance.curFight != null)
                return;
            if (tapMovePath.Count <= 0)
            {
                CancelWantMove();
                return;
            }
            if (tapMovePath[0] == pos.grid)
                tapMovePath.RemoveAt(0);
            if (tapMovePath.Count > 0)
            {
                move.moveAct = 0;
                int dir = move.gridNext.GetDirTo(tapMovePath[0]);
                WantMove(dir);
                tapMovePath.RemoveAt(0);
            }
            else
            {
                CancelWantMove();
            }
        }

        /// <summary>
        /// Greedy single step toward tapMoveTarget. The direction codes are 0 for y decreasing, 1
        /// for x increasing, 2 for y increasing and 3 for x decreasing. The axis with the larger
        /// gap wins, and a tie goes to y: from (2,2) to (5,3), |dy|=1 &lt; |dx|=3 gives dir 1. If
        /// gridNext did not change after WantMove, the other axis is tried once. The target is
        /// cleared on arrival, when both tries leave the role in place, when already on the target
        /// (dir -1) or during a fight.
        /// </summary>
        void WantMoveToTapGrid()
        {
            if (tapMoveTarget == null)
                return;
            if (move.moveAct != 0)
                return;
            if (moveCtrlBy == EMoveCtrlBy.Client)
            {
                if (WorldProxy.instance.curFight == null)
                {
                    int dir = -1;
                    if (Math.Abs(pos.grid.y - tapMoveTarget.y) < Math.Abs(pos.grid.x - tapMoveTarget.x))
                    {
                        if (pos.grid.y < tapMoveTarget.y)
                        {
                            dir = 2;
                        }
                        else if (pos.grid.y > tapMoveTarget.y)
                        {
                            dir = 0;
                        }
                        if (pos.grid.x < tapMoveTarget.x)
                        {
                            dir = 1;
                        }
                        else if (pos.grid.x > tapMoveTarget.x)
                        {
                            dir = 3;
                        }
                    }
                    else
                    {
                        if (pos.grid.x < tapMoveTarget.x)
                        {
                            dir = 1;
                        }
                        else if (pos.grid.x > tapMoveTarget.x)
                        {
                            dir = 3;
                        }
                        if (pos.grid.y < tapMoveTarget.y)
                        {
                            dir = 2;
                        }
                        else if (pos.grid.y > tapMoveTarget.y)
                        {
                            dir = 0;
                        }
                    }
                    if (dir >= 0)
                    {
                        WantMove(dir);
                        if (move.gridNext == tapMoveTarget)
                        {
                            tapMoveTarget = null;
                        }
                        else
                        {
                            if (move.gridNext == pos.grid)
                            {
                                if (dir % 2 == 1)
                                {
                                    dir = -1;
                                    if (pos.grid.y < tapMoveTarget.y)
                                    {
                                        dir = 2;
                                    }
                                    else if (pos.grid.y > tapMoveTarget.y)
                                    {
                                        dir = 0;
                                    }
                                }
                                else
                                {
                                    dir = -1;
                                    if (pos.grid.x < tapMoveTarget.x)
                                    {
                                        dir = 1;
                                    }
                                    else if (pos.grid.x > tapMoveTarget.x)
                                    {
                                        dir = 3;
                                    }
                                }
                                if (dir >= 0)
                                {
                                    WantMove(dir);
                                }
                                if (move.gridNext == tapMoveTarget || move.gridNext == pos.grid)
                                {
                                    tapMoveTarget = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        tapMoveTarget = null;
                    }
                }
                else
                {
                    tapMoveTarget = null;
                }
            }
        }

        /// <summary>
        /// JSON of the main role's base data and its MD5 sign over a fixed prefix, the role serial
        /// and that JSON. Both are written together by BackupBaseData.
        /// </summary>
        string mainRoleBaseStr = string.Empty;
        string mainRoleBaseStrSign = string.Empty;

        /// <summary>
        /// Recomputes the sign from the stored JSON. It returns the parsed snapshot only when that
        /// sign equals the stored one, and null otherwise.
        /// </summary>
        public EntityBaseData GetBackupBaseData()
        {
            if (mainRoleBaseStrSign == Cryption.getMd5Hash("poke.plus.backup" + id.serial + mainRoleBaseStr))
            {
                EntityBaseData backupBaseData = new EntityBaseData();
                backupBaseData.FromJsonData(JsonMapper.ToObject(mainRoleBaseStr));
                return backupBaseData;
            }
            return null;
        }

        /// <summary>
        /// Main role only. If a valid snapshot's grid or gridNext differs from the live values, the
        /// editor logs both states. The snapshot's pos and move are copied back only when ConstVal
        /// BaseDataFix is above 0, but the snapshot is reported to the server as baseDataMod either
        /// way.
        /// </summary>
        public void CheckBackupBaseData()
        {
            if (!IsMainRole())
                return;

            bool fixit = ConstVal.GetVal("BaseDataFix", 0) > 0;

            EntityBaseData backupBaseData = GetBackupBaseData();
            if (backupBaseData != null)
            {
                if (backupBaseData.pos.grid != this.pos.grid || backupBaseData.move.gridNext != this.move.gridNext)
                {
                    if (UnityEngine.Application.isEditor)
                    {
                        UnityEngine.Debug.Log("BackupBaseData=" + mainRoleBaseStr);
                        UnityEngine.Debug.Log("BaseData=" + GetBaseData().ToJson());
                        UnityEngine.Debug.LogError("baseDataMod.");
                    }

                    if (fixit)
                    {
                        this.pos = backupBaseData.pos;
                        this.move = backupBaseData.move;
                    }
                    WorldProxy.instance.SendDataToServer("baseDataMod", backupBaseData.ToJsonData());
                }
            }
        }

        /// <summary>
        /// Main role only. It must run after every legitimate change to pos or move, or the next
        /// check would treat that change as a mismatch.
        /// </summary>
        public void BackupBaseData()
        {
            if (IsMainRole())
            {
                mainRoleBaseStr = GetBaseData().ToJson();
                mainRoleBaseStrSign = Cryption.getMd5Hash("poke.plus.backup" + id.serial + mainRoleBaseStr);
                if (UnityEngine.Application.isEditor)
                {
                    UnityEngine.Debug.Log("BackupBaseData " + mainRoleBaseStr);
                }
            }
        }

        /// <summary>
        /// The check runs before gridNext moves to the target and the backup after it. Reversing
        /// that order would flag the role's own step. faceDir is derived from the current grid
        /// toward the target.
        /// </summary>
        public override void SetGridNextToTarget()
        {
            if (UnityEngine.Application.isEditor)
            {
                UnityEngine.Debug.Log("SetGridNextToTarget " + gridTarget.ToString());
            }

            CheckBackupBaseData();

            move.gridNext.Copy(gridTarget);
            move.moving = true;
            move.faceDir = GridPos.CalcFaceDir(pos.grid, gridTarget);
            BackupBaseData();
        }

        /// <summary>
        /// Follows the same check, change, backup order for pos.grid. Then either the path
        /// controller is told, or a move-state test runs when the target lies beyond this grid. If
        /// no new step was started and the role still stands on gridNext, movement ends and
        /// OnMoveStateChanged fires.
        /// </summary>
        public override void ReachedNextGrid()
        {
            if (UnityEngine.Application.isEditor)
            {
                UnityEngine.Debug.Log("ReachedNextGrid " + this.GetBaseData().ToJson());
            }

            CheckBackupBaseData();

            pos.grid.Copy(move.gridNext);

            BackupBaseData();

            if (moveCtrl != null)
            {
                moveCtrl.OnEntityReachedGrid();
            }
            else if (gridTarget != move.gridNext)
            {
                TestMoveStateChange();
            }
            this.OnReachedNextGrid();
            if (pos.grid == move.gridNext)
            {
                move.moving = false;
                OnMoveStateChanged();
            }
        }

        /// <summary>
        /// For the main role, this advances the tap path by one grid, notifies the view and
        /// refreshes the target marker.
        /// </summary>
        public override void OnReachedNextGrid()
        {
            if (UnityEngine.Application.isEditor)
            {
                UnityEngine.Debug.Log("OnReachedNextGrid " + this.GetBaseData().ToJson());
            }

            base.OnReachedNextGrid();
            if (IsMainRole())
            {
                StartMoveOnPath();
                this.SendMsgToView("OnReachedNextGrid");
                if (MapMonitor.cs != null)
                {
                    MapMonitor.cs.RefreshTapMoveTarget();
                }
            }
        }

        /// <summary>
        /// When unmounted, speed is set to 150 if the fengsuxie prop is above 0 or at least one
        /// item 231015 is held. ResetSpeed checks only the prop.
        /// </summary>
        public override void OnRideStateChanged()
        {
            base.OnRideStateChanged();
            if (move.ride == 0)
            {
                if (propMgr.GetPropInt("fengsuxie") > 0 || itemMgr.GetItemCount(231015) > 0)
                {
                    move.moveSpeed = 150;
                }
            }
            SendMsgToView("OnRideChanged");
        }

        public int ShortcutCount()
        {
            return shortcutItems.Count;
        }

        /// <summary>
        /// Returns -1 for a duplicate and -2 when the list is full; the cap is 5 plus the
        /// exShortcut prop, so exShortcut 2 allows 7 entries. On 0 the list is saved locally and
        /// sent to the server.
        /// </summary>
        public int AddShortcut(int itemId)
        {
            if (shortcutItems.Contains(itemId))
                return -1;
            if (shortcutItems.Count >= 5 + propMgr.GetPropInt("exShortcut"))
                return -2;
            shortcutItems.Add(itemId);
            SaveShortcut();
            return 0;
        }

        /// <summary>
        /// Saves and sends the list even when itemId was not in it.
        /// </summary>
        public void RemoveShortcut(int itemId)
        {
            shortcutItems.Remove(itemId);
            SaveShortcut();
        }

        public bool HasShortcut(int itemId)
        {
            return shortcutItems.Contains(itemId);
        }

        /// <summary>
        /// The local prop holds a JSON array. The server message instead carries that array
        /// serialised to a string under "shortcut".
        /// </summary>
        void SaveShortcut()
        {
            JsonData types = new JsonData();
            types.SetJsonType(JsonType.Array);
            for (int i = 0; i < shortcutItems.Count; i++)
            {
                types.Add(shortcutItems[i]);
            }
            propMgr.SetProp("shortcut", types);

            JsonData data = new JsonData();
            data["shortcut"] = types.ToJson();
            WorldProxy.instance.SendDataToServer("Shortcut", data);
        }

        /// <summary>
        /// Rebuilds the list from the shortcut prop, keeping only the ids of items still held. The
        /// prop itself is not rewritten here.
        /// </summary>
        public void RestoreShortcut()
        {
            shortcutItems.Clear();
            JsonData sc = propMgr.GetPropJson("shortcut");
            if (sc != null && sc.IsArray)
            {
                for (int i = 0; i < sc.Count; i++)
                {
                    int itemId = (int)sc[i];
                    if (itemMgr.GetItemCount(itemId) > 0)
                    {
                        shortcutItems.Add(itemId);
                    }
                }
            }
        }

        /// <summary>
        /// Choosing the current ride again dismounts (ride 0) and leaves visual.ride as it was. Any
        /// other ride mounts it and records it in visual.ride for ToggleRide. Unlike ToggleRide,
        /// nothing is submitted to the server here.
        /// </summary>
        public void SetRide(int newRide)
        {
            if (move.ride == newRide)
            {
                ChangeRide(0);
            }
            else
            {
                ChangeRide(newRide);
                visual.ride = newRide;
            }
        }

        /// <summary>
        /// Switches between unmounted and the remembered visual.ride: with visual.ride 7, a
        /// move.ride of 7 becomes 0 and a move.ride of 0 becomes 7. The result is then submitted.
        /// </summary>
        public void ToggleRide()
        {
            ChangeRide(move.ride == visual.ride ? 0 : visual.ride);
            SubmitMoveToServer();
        }

        /// <summary>
        /// Main role only and not under server control. While a step is in progress, faceDir is
        /// recomputed toward gridNext before the whole entity JSON is sent.
        /// </summary>
        public void SubmitMoveToServer()
        {
            if (this.IsMainRole() && moveCtrlBy != EMoveCtrlBy.Server)
            {
                if (move.gridNext != pos.grid)
                {
                    move.faceDir = GridPos.CalcFaceDir(pos.grid, move.gridNext);
                }
                WorldProxy.instance.SendDataToServer("EntityMove", this.ToJsonData());
            }
        }

        public GridPos GetGridFaced()
        {
            return pos.grid.GetPosAt(move.faceDir, 1); ;
        }

        /// <summary>
        /// Scans up to 3 grids ahead. A grid with no NPC is passed over only when its zd value is
        /// 1; any other value ends the scan with null. For example, an empty zd 1 grid followed by
        /// an NPC returns that NPC.
        /// </summary>
        public NpcProxy GetNpcFaced()
        {
            if (curMap == null || curMap.npcMgr == null)
            {
                return null;
            }

            for (int i = 1; i <= 3; i++)
            {
                GridPos faceVal = pos.grid.GetPosAt(move.faceDir, i);
                NpcProxy npc = curMap.npcMgr.FindByPos(faceVal);
                if (npc == null)
                {
                    int pass = curMap.info.GetZdAt(faceVal);
                    if (pass == 1)
                    {
                        continue;
                    }
                    return null;
                }
                return npc;
            }

            return null;
        }

        /// <summary>
        /// Returns the first area containing the grid directly ahead. The delegate returns false to
        /// end the walk at that match.
        /// </summary>
        public MapAreaProxy GetAreaFaced()
        {
            if (curMap == null || curMap.areaMgr == null)
            {
                return null;
            }
            GridPos facedGrid = pos.grid.GetPosAt(move.faceDir, 1);
            MapAreaProxy ret = null;
            curMap.areaMgr.DoEach(delegate (MapAreaProxy area)
            {
                if (area.GridInArea(facedGrid))
                {
                    ret = area;
                    return false;
                }
                return true;
            });
            return ret;
        }

        public MapObjProxy GetObjFaced()
        {
            if (curMap == null || curMap.objMgr == null)
            {
                return null;
            }
            MapObjProxy ret = curMap.objMgr.FindByPos(pos.grid.GetPosAt(move.faceDir, 1));
            return ret;
        }

        /// <summary>
        /// Returns 0 when there is no current map.
        /// </summary>
        public int GetMapPickFaced()
        {
            if (curMap == null)
            {
                return 0;
            }
            return curMap.info.GetPickAt(GetGridFaced());
        }

        /// <summary>
        /// Returns 0 when the faced pick id is already recorded in mapPickMgr. Otherwise it returns
        /// the map's value unchanged, including 0 and negative values.
        /// </summary>
        public int GetValidPickFaced()
        {
            int id = GetMapPickFaced();
            if (id > 0 && mapPickMgr != null && mapPickMgr.FindById(id) != null)
            {
                return 0;
            }
            return id;
        }

        /// <summary>
        /// Returns EWalkable.V1 when there is no map; otherwise the raw zd value is cast to
        /// EWalkable.
        /// </summary>
        public EWalkable GetTileFaced()
        {
            if (curMap == null)
            {
                return EWalkable.V1;
            }
            return (EWalkable)curMap.info.GetZdAt(pos.grid.GetPosAt(move.faceDir, 1));
        }

        /// <summary>
        /// Returns -1 when there is no map.
        /// </summary>
        public int GetYdFaced()
        {
            if (curMap == null)
            {
                return -1;
            }
            return curMap.info.GetYdAt(pos.grid.GetPosAt(move.faceDir, 1));
        }

        public EWalkable GetTileCur()
        {
            if (curMap == null)
            {
                return EWalkable.V1;
            }
            return (EWalkable)curMap.info.GetZdAt(pos.grid);
        }

        /// <summary>
        /// The held items are swapped locally first; the server only receives the two pet guids.
        /// </summary>
        public void SwapPetItem(PetData p1, PetData p2)
        {
            int item = p1.item;
            p1.item = p2.item;

            p2.item = item;

            JsonData jd = new JsonData();
            jd["pet1"] = p1.guid;
            jd["pet2"] = p2.guid;
            WorldProxy.instance.SendDataToServer("SwapPetItem", jd);
        }

        /// <summary>
        /// One unit of itemId is removed from the main role's item manager, not from this role's.
        /// An itemId of 0 or less removes nothing.
        /// </summary>
        public void SetPetItem(PetData curPet, int itemId)
        {
            curPet.item = itemId;
            if (itemId > 0)
            {
                WorldProxy.instance.mainRole.itemMgr.RemoveItem(itemId, 1);
            }

            JsonData jd = new JsonData();
            jd["guid"] = curPet.guid;
            jd["item"] = itemId;
            WorldProxy.instance.SendDataToServer("SetPetItem", jd);
        }

        /// <summary>
        /// The local order changes first; the server is then told which two pets swapped.
        /// </summary>
        public void SwapPetPos(PetData p1, PetData p2)
        {
            petMgr.SwapPet(p1, p2);

            JsonData jd = new JsonData();
            jd["pet1"] = p1.guid;
            jd["pet2"] = p2.guid;
            WorldProxy.instance.SendDataToServer("SwapPet", jd);
        }

        /// <summary>
        /// Sends pet.pos as read after SetPos, so the server gets the position petMgr actually
        /// assigned.
        /// </summary>
        public void SetPetPos(PetData pet, int newPos)
        {
            petMgr.SetPos(pet, newPos);

            JsonData jd = new JsonData();
            jd["pet"] = pet.guid;
            jd["pos"] = pet.pos;
            WorldProxy.instance.SendDataToServer("SetPetPos", jd);
        }

        /// <summary>
        /// When a script-driven path finishes while its controller is paused, the controller is
        /// dropped and control returns to the client. The view is notified in every case.
        /// </summary>
        public override void OnMoveOnPathReachedEnd()
        {
            if (moveCtrlBy == EMoveCtrlBy.ClientScript && moveCtrl != null && moveCtrl.paused != 0)
            {
                moveCtrl = null;
                moveCtrlBy = EMoveCtrlBy.Client;
            }
            this.SendMsgToView("OnMoveOnPathReachedEnd");
        }

        /// <summary>
        /// Looks up the plant on the faced grid of the role's current map id.
        /// </summary>
        public MapPlantData GetPlantDataFaced()
        {
            if (plantMgr == null)
            {
                return null;
            }
            MapPlantData ret = plantMgr.GetPlantAt(pos.mapId, GetGridFaced());
            return ret;
        }

        public void RenamePet(string petGuid, string newName, int useItem)
        {
            JsonData rcdata = new JsonData();
            rcdata["v"] = newName;
            rcdata["p"] = petGuid;
            rcdata["i"] = useItem;
            WorldProxy.instance.SendDataToServer("RenamePet", rcdata);
        }

        /// <summary>
        /// Uses the same message fields as RenamePet, but sent under the "Rename" command.
        /// </summary>
        public void Rename(string newName, int useItem)
        {
            JsonData rcdata = new JsonData();
            rcdata["v"] = newName;
            rcdata["p"] = "";
            rcdata["i"] = useItem;
            WorldProxy.instance.SendDataToServer("Rename", rcdata);
        }

        public int GetUID()
        {
            return id.serial;
        }

        /// <summary>
        /// Main role only. Any data whose full type name contains "ItemData" is sent as ViewItem.
        /// The cast to JsonableData throws if such a type does not derive from it.
        /// </summary>
        public void OnDataNew(ISqlData data)
        {
            if (IsMainRole())
            {
                if (data.GetType().ToString().Contains("ItemData"))
                {
                    WorldProxy.instance.SendDataToServer("ViewItem", ((JsonableData)data).ToJsonData());
                }
            }
        }

        public void OnDataUpdate(ISqlData data)
        {
            if (IsMainRole())
            {
                if (data.GetType().ToString().Contains("ItemData"))
                {
                    WorldProxy.instance.SendDataToServer("ViewItem", ((JsonableData)data).ToJsonData());
                }
            }
        }

        /// <summary>
        /// Removals need no action for roles.
        /// </summary>
        public void OnDataRemove(ISqlData data)
        {

        }

        public ItemMgr GetItemMgr()
        {
            return itemMgr;
        }

        public PetMgr GetPetMgr()
        {
            return petMgr;
        }

        public int GetCurStep()
        {
            return propMgr.GetPropInt("step");
        }

        public int GetPlayTime()
        {
            return propMgr.GetPropInt("play");
        }

        public int GetMapId()
        {
            return pos.mapId;
        }

        /// <summary>
        /// Sends a request only when the wanted state differs from the current one. The local
        /// follow list is rebuilt only by OnPetFollowChanged.
        /// </summary>
        public void SetPetFollow(PetData pet, bool follow)
        {
            if (pet == null)
                return;
            if (!IsMainRole())
                return;
            if (followPets.PetIsFollowing(pet.guid) != follow)
            {
                JsonData jd = new JsonData();
                jd["pet"] = pet.guid;
                jd["f"] = (follow ? 1 : 0);
                WorldProxy.instance.SendDataToServer("PetFollow", jd);
            }
        }

        /// <summary>
        /// Throws NullReferenceException when teamId is unknown. Guids with no matching pet are
        /// skipped and the team order is kept.
        /// </summary>
        public List<PetData> GetTeam(int teamId)
        {
            Team team = teamMgr.FindById(teamId);
            List<PetData> ret = new List<PetData>();
            foreach (string guid in team.pets)
            {
                PetData pet = petMgr.Find(guid);
                if (pet != null)
                {
                    ret.Add(pet);
                }
            }
            return ret;
        }

        /// <summary>
        /// The name is resolved from the role card, then from a role on the current map, and
        /// finally from the id written as text. The server is told first, then the entry is added
        /// to the local blacklist.
        /// </summary>
        public void AddBlacklist(int roleId)
        {
            JsonData jso = new JsonData();
            jso["roleid"] = roleId;

            string rolename = string.Empty;
            RoleCard card = WorldProxy.instance.GetRoleCard(roleId);
            if (card != null)
            {
                rolename = card.id.name;
            }

            if (string.IsNullOrEmpty(rolename))
            {
                RoleProxy friendRole = WorldProxy.instance.curMap.roleMgr.Find(roleId);
                if (friendRole != null)
                {
                    rolename = friendRole.id.name;
                }
            }

            if (string.IsNullOrEmpty(rolename))
            {
                rolename = roleId.ToString();
            }

            jso["rolename"] = rolename;

            WorldProxy.instance.SendDataToServer("AddBlacklist", jso);


            BlackList black = new BlackList();
            black.uid = id.serial;
            black.id = roleId;
            black.name = rolename;

            blacklist.AddData(black);
        }

        public void RemoveBlacklist(int roleId)
        {
            blacklist.RemoveData(roleId);

            WorldProxy.instance.SendDataToServer("RemoveBlacklist", "roleid", roleId);
        }

        public void SavePropToServer(string prop)
        {
            JsonData jso = new JsonData();
            jso["prop"] = prop;
            jso["val"] = propMgr.GetProp(prop);
            WorldProxy.instance.SendDataToServer("SaveProp", jso);
        }

        /// <summary>
        /// After the base reset, an unmounted role with the fengsuxie prop above 0 gets speed 150.
        /// </summary>
        public override void ResetSpeed()
        {
            base.ResetSpeed();
            if (move.ride == 0)
            {
                if (propMgr.GetPropInt("fengsuxie") > 0)
                {
                    move.moveSpeed = 150;
                }
            }
        }

        /// <summary>
        /// A negative stored rate falls back to ConstVal TaxRate, which defaults to 20.
        /// </summary>
        public int GetTaxRate()
        {
            int ret = propMgr.GetPropInt("TaxRate");
            if (ret < 0)
            {
                ret = ConstVal.GetVal("TaxRate", 20);
            }
            return ret;
        }

        /// <summary>
        /// Starts from ConstVal InitPetLevelInControl (default 15) and raises it to the highest
        /// level_max among badges whose alliance matches the current map's. Base 15 with matching
        /// badges of 20 and 30 yields 30. An exception is written to the console, and the value
        /// reached so far is returned.
        /// </summary>
        public int GetPetLevelInControl()
        {
            int maxLevel = ConstVal.GetVal("InitPetLevelInControl", 15);
            try
            {
                badgeMgr.DoEach(delegate (Badge badge)
                {
                    if (badge.info.alliance == myMap.info.GetAlliance())
                    {
                        if (maxLevel < badge.info.level_max)
                        {
                            maxLevel = badge.info.level_max;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("GetPetLevelInControlException:{0}\n{1}", e.Message, e.StackTrace);
            }
            return maxLevel;
        }
    }

    /// <summary>
    /// A named world event with a JSON payload. The getters return 0, an empty string or null for
    /// keys that are not present.
    /// </summary>
    [SLua.CustomLuaClass]
    public class WorldEvent
    {
        public string eventName;
        public JsonData json;
        public EntityIdData id;

        /// <summary>
        /// Throws if json is null. The cast throws when the stored value is not an int.
        /// </summary>
        public int GetJsonInt(string key)
        {
            if (json.Keys.Contains(key))
            {
                return (int)json[key];
            }
            return 0;
        }

        public string GetJsonStr(string key)
        {
            if (json.Keys.Contains(key))
            {
                return (string)json[key];
            }
            return string.Empty;
        }

        public JsonData GetJsonData(string key)
        {
            if (json.Keys.Contains(key))
            {
                return json[key];
            }
            return null;
        }
    }
}
