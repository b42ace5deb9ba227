/*
 * Client-side map state: it holds four managers of entity proxies (roles, NPCs, areas, objects)
 * and updates them from JSON messages. Init stores the map's save data, resolves its MapInfo, and
 * builds NPCs, areas and objects from it. Later handlers change, move or remove entities, pick the
 * manager by the entity type in an id, and notify views through SendMsgToView. The path-mesh and
 * reachability overrides add map-specific blocking on top of the base Map rules, mostly for the
 * main role. NpcProxy reads its NPC attributes from its property manager.
 */
using System;
using System.Collections.Generic;
using SLua;
using LitJson;



//地图数据
namespace DaldeDor
{
    /// <summary>
    /// Map subclass exposed to Lua, where each entity kind lives in its own manager keyed by
    /// serial.
    /// </summary>
    [CustomLuaClass]
    public class MapProxy : Map
    {
        //地图中所有角色
        public EntityMgr<RoleProxy> roleMgr = new EntityMgr<RoleProxy>();
        public EntityMgr<NpcProxy> npcMgr = new EntityMgr<NpcProxy>();
        public EntityMgr<MapAreaProxy> areaMgr = new EntityMgr<MapAreaProxy>();
        public EntityMgr<MapObjProxy> objMgr = new EntityMgr<MapObjProxy>();


        /// <summary>
        /// Any type other than Role, Npc or MapArea is looked up in objMgr, so an unexpected type
        /// is treated as a map object.
        /// </summary>
        public EntityProxy FindEntity(EntityIdData id)
        {
            if (id.eType == EntityType.Role)
                return roleMgr.Find(id.serial);
            else if (id.eType == EntityType.Npc)
                return npcMgr.Find(id.serial);
            else if (id.eType == EntityType.MapArea)
                return areaMgr.Find(id.serial);
            else
                return objMgr.Find(id.serial);
        }
        /// <summary>
        /// Looks the entity up first so the removed proxy can be returned; when nothing is found it
        /// returns null and removes nothing.
        /// </summary>
        public EntityProxy RemoveEntity(EntityIdData id)
        {
            EntityProxy ret = FindEntity(id);
            if (ret != null)
            {
                if (id.eType == EntityType.Role)
                    roleMgr.Remove(id.serial);
                else if (id.eType == EntityType.Npc)
                    npcMgr.Remove(id.serial);
                else if (id.eType == EntityType.MapArea)
                    areaMgr.Remove(id.serial);
                else
                    objMgr.Remove(id.serial);
            }
            return ret;
        }

        /// <summary>
        /// Matches the config id read from the "npc" property, not the serial, so this is a scan
        /// over every NPC. The callback returns false once a match is stored and true to keep
        /// scanning.
        /// </summary>
        public NpcProxy FindNpcById(int npc_id)
        {
            NpcProxy npcFound = null;
            npcMgr.DoEach((NpcProxy npc) =>
            {
                if (npc.npc_id == npc_id) { npcFound = npc; return false; }
                return true;
            });
            return npcFound;
        }

        /// <summary>
        /// Only roles get the heartbeat here; NPCs, areas and objects are not ticked by this map.
        /// </summary>
        public void HeartBeat(int msDelta)
        {
            roleMgr.HeartBeat(msDelta);
        }

        /// <summary>
        /// Each grid cell is 32 pixels, so a map 40 cells wide is 1280 pixels wide.
        /// </summary>
        public int pixelWidth { get { return 32 * info.width; } }
        public int pixelHeight { get { return 32 * info.height; } }

        public void Init(MapData msd)
        {
            // Any exception is logged and swallowed, so a failure partway leaves the entities
            // added before it in place.
            try
            {
                saveData = msd;
                // The modulo keeps the last five decimal digits of the map id, so 1200305 looks up
                // info 305.
                info = MapInfo.GetInfo(saveData.mapId % 100000);

                for (int i = 0; i < saveData.npcs.Count; i++)
                {
                    OnMapNpcData(saveData.npcs[i]);
                }
                for (int i = 0; i < saveData.areas.Count; i++)
                {
                    OnMapArea(saveData.areas[i]);
                }
                for (int i = 0; i < saveData.objs.Count; i++)
                {
                    OnMapObjIn(saveData.objs[i]);
                }
            }
            catch (Exception exp)
            {
                UnityEngine.Debug.LogError(exp.Message);
                UnityEngine.Debug.LogError(exp.StackTrace);
            }
        }

        /// <summary>
        /// The serial alone selects the role; a role not yet in roleMgr is ignored without a
        /// warning.
        /// </summary>
        public void OnRoleVisualData(JsonData pro)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(pro["id"]);
            //更新该角色的性别，职业等
            RoleProxy role = roleMgr.Find(id.serial);
            if (role != null)
            {
                role.visual.FromJsonData(pro["visual"]);
                role.SendMsgToView("OnRoleVisualChanged");
            }
        }
        /// <summary>
        /// Each creation handler links the proxy back to this map, parses it, and only then adds it
        /// to its manager.
        /// </summary>
        public void OnMapNpcData(JsonData pro)
        {
            NpcProxy npc = new NpcProxy();
            npc.myMap = this;
            npc.FromJsonData(pro);
            npcMgr.Add(npc);
        }
        public void OnMapObjIn(JsonData pro)
        {
            MapObjProxy obj = new MapObjProxy();
            obj.myMap = this;
            obj.FromJsonData(pro);
            objMgr.Add(obj);
        }
        public void OnMapArea(JsonData pro)
        {
            MapAreaProxy area = new MapAreaProxy();
            area.myMap = this;
            area.FromJsonData(pro);
            areaMgr.Add(area);
        }

        /// <summary>
        /// The id fields sit at the top level of the message beside "prop" and "val"; the value is
        /// stored as a string.
        /// </summary>
        public void OnEntityProp(JsonData prot)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(prot);
            EntityProxy ent = FindEntity(id);
            if (ent == null)
            {
                UnityEngine.Debug.LogWarning("OnEntityProp, not found " + id.serial + "," + id.name);
                return;
            }
            string prop = (string)prot["prop"];
            string value = (string)prot["val"];
            ent.propMgr.SetProp(prop, value);

            // A title change on a role refreshes its name tag and, if a cached role card exists
            // for that serial, copies the new title into it.
            if(prop == "Honor" && ent.id.eType == EntityType.Role)
            {
                //称号发生变化马上改变各类UI显示地方的称号显示
                ent.SendMsgToView("RefreshNameTag");//地图上角色名牌
                if (WorldProxy.instance.roleCards.ContainsKey(ent.id.serial))
                {
                    WorldProxy.instance.roleCards[ent.id.serial].honor = value;
                }
            }

            // Prop-change logging runs only inside the editor.
            if (UnityEngine.Application.isEditor)
            {
                UnityEngine.Debug.Log("ent prop changed." + prop + "=" + value);
            }
        }


        public void OnEntityMove(JsonData moveData)
        {
            EntityBaseData ebd = new EntityBaseData();
            ebd.FromJsonData(moveData);

            // The whole move state (id, position, move) comes from the message, and only an entity
            // that is already known is updated.
            EntityProxy ent = FindEntity(ebd.id);            
            if (ent == null)
            {
                UnityEngine.Debug.LogWarning("EntityNotFound " + ebd.id.name + "(" + ebd.id.serial + ")");
                return;
            }

            bool applyMove = true;
            // For the main role, a server update is dropped when the role has not reached gridNext
            // and moveAct is neither 1 nor 3, unless the role's movement is server-controlled.
            // This keeps locally driven movement from being overwritten.
            if(ent.id.eType == EntityType.Role && ent.id.serial == WorldProxy.instance.mainRoleSerial)
            {
                if(ebd.move.gridNext != ebd.pos.grid && ebd.move.moveAct != 1 && ebd.move.moveAct != 3)
                {//不是移动指令就不应用                    
                    if((ent as RoleProxy).moveCtrlBy != EMoveCtrlBy.Server)
                        applyMove = false;
                }
            }

            if (applyMove)
            {
                // The ride value is saved before move is replaced, so a change of mount can still
                // be detected below.
                int oldRide = ent.move.ride;
                ent.pos = ebd.pos;
                ent.move = ebd.move;
                // moveAct 1 for the main role also cancels any pending tap-to-move.
                if (ebd.move.moveAct == 1 && ent.id.serial == WorldProxy.instance.mainRoleSerial)
                {
                    WorldProxy.instance.mainRole.StopMoveToTapGrid();
                }
                //已经移动到目标点了
                if (ebd.move.gridNext == ebd.pos.grid)
                {
                    ent.move.moveAct = 0;
                }
                // The view state is reset when the entity has arrived (moveAct was just cleared)
                // or when its ride value changed.
                if (ent.move.gridNext == ent.pos.grid || ent.move.ride != oldRide)
                {                    
                    ent.SendMsgToView("ResetEntityState");
                }
           
                // The main role's base data is backed up after every applied move.
                if (ent.id.serial == WorldProxy.instance.mainRoleSerial)
                {
                    WorldProxy.instance.mainRole.BackupBaseData();
                }
            }
        }
        /// <summary>
        /// The view is destroyed only if the entity was found, but removal from the matching
        /// manager is attempted either way.
        /// </summary>
        public void OnEntityLeaveMap(JsonData prot)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(prot);
            EntityProxy ent = FindEntity(id);
            if (ent != null)
            {
                ent.SendMsgToView("DestroyEntity");
            }
            if (id.eType == EntityType.Role)
                roleMgr.Remove(id.serial);
            else if (id.eType == EntityType.Npc)
                npcMgr.Remove(id.serial);
            else if (id.eType == EntityType.MapArea)
                areaMgr.Remove(id.serial);
            else
                objMgr.Remove(id.serial);
        }

        public void OnRoleStateChanged(JsonData pro)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(pro["id"]);
            RoleProxy role = roleMgr.Find(id.serial);
            if (role != null)
            {
                // The state arrives as an integer and replaces the stored one before the view is
                // told.
                role.stateInMap = (int)pro["state"];
                role.SendMsgToView("OnRoleStateChanged");
            }
        }
        //角色跟随的宠物发生变化
        public void OnRoleFollowPets(JsonData pro)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(pro["id"]);
            RoleProxy role = roleMgr.Find(id.serial);
            if (role != null)
            {
                role.OnPetFollowChanged((JsonData)pro["follow_pets"]);
            }
        }

        /// <summary>
        /// After the base adjustment, every NPC's current grid is marked as blocked in the path
        /// mesh.
        /// </summary>
        public override void AdjustPathMeshFor(Entity ent)
        {
            base.AdjustPathMeshFor(ent);
            npcMgr.DoEach((NpcProxy npc) =>
            {
                pathMesh.SetBlockByNpc(npc.pos.grid.x, npc.pos.grid.y);
                return true;
            });
        }
        /// <summary>
        /// The extra checks apply only to the main role and run in order: NPC targets, areas,
        /// objects, then pick points. The first rejection returns false at once; otherwise the base
        /// class decides.
        /// </summary>
        public override bool GridReachableForEntity(GridPos grid, Entity ent)
        {            
            if (ent.id.eType == EntityType.Role)
            {
                RoleProxy role = ent as RoleProxy;
                if (role.IsMainRole())
                {
                    bool bReachable = true;
                    // This tests each NPC's next grid (gridNext), not its current position, so a
                    // cell an NPC is heading into is blocked.
                    npcMgr.DoEach((NpcProxy npc) => {
                        if( npc.move.gridNext == grid )
                        {
                            bReachable = false;
                            return false;
                        }
                        return true;
                    });

                    if(bReachable)
                    {
                        areaMgr.DoEach((MapAreaProxy area) => {
                            // A grid is refused if it lies in any area the role may not enter.
                            if(area.GridInArea(grid) && !area.CanRoleEnter(role))
                            {
                                bReachable = false;
                                return false;
                            }
                            return true;
                        });
                    }
                    if (bReachable)
                    {
                        objMgr.DoEach((MapObjProxy obj) => {
                            // Objects block only their own grid, and only when they refuse this
                            // role.
                            if (obj.pos.grid == grid && !obj.CanRoleEnter(role))
                            {
                                bReachable = false;
                                return false;
                            }
                            return true;
                        });
                    }
                    if (bReachable)
                    {
                        // Each configured pick point on this grid is checked against the main
                        // role's pick manager.
                        foreach(MapPickInfo pi in info.pickList)
                        {
                            if(pi.x == grid.x && pi.y == grid.y)
                            {
                                if( WorldProxy.instance.mainRole.mapPickMgr.FindById(pi.id) == null)
                                {//可拾取物已拾取
                                    bReachable = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (!bReachable)
                        return false;
                }               
            }

            return base.GridReachableForEntity(grid, ent);
        }
    }

    /// <summary>
    /// Every attribute is read from propMgr by key on each access, so values follow property
    /// updates with no cached fields.
    /// </summary>
    [CustomLuaClass]
    public class NpcProxy : EntityProxy
    {
        public int sortingOrderDelta { get { return propMgr.GetPropInt("sod"); } }
        public int showShadow { get { return propMgr.GetPropInt("shadow"); } }
        public int npc_id { get { return propMgr.GetPropInt("npc"); } }        
        public int vType { get { return propMgr.GetPropInt("vType"); } }
        /// <summary>
        /// Resolved again on every access from the current "npc" property.
        /// </summary>
        public NpcBaseInfo infoBase { get { return InfoMgr<NpcBaseInfo>.GetInfo(npc_id); } }
        public int color { get { return propMgr.GetPropInt("cr"); } }
        public int interactiveType {get{ return propMgr.GetPropInt("opt"); }}
        public int mineRange{ get { return propMgr.GetPropInt("MineRange"); } }
        
        public override void FromJsonData(JsonData npcData)
        {
            base.FromJsonData(npcData);
            propMgr.FromJsonData(npcData["prop"]);
            // The after-set callback is attached only once the initial properties are loaded.
            propMgr.afterSetProp = this.OnPropChanged;
        }

        public void SetFaceDir(int dir)
        {
            move.faceDir = dir;
        }
        public void FaceToMainRole()
        {
            // Direction is computed from the NPC's grid to the main role's grid and stored as the
            // NPC's facing.
            int dir = pos.grid.GetDirTo(WorldProxy.instance.mainRole.pos.grid);
            SetFaceDir(dir);
        }
    }

}
