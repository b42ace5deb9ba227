/*
 * Holds the client's state for one game session: the server connection, the controlled role, the
 * current map and fight, and caches for guilds, auctions, the item market, fight records, rankings
 * and other players' role cards. RegisterProtocols binds each server protocol name to a handler
 * that parses the JSON payload and either replaces a whole manager or updates one entry in it,
 * mostly on mainRole. Most handlers therefore expect EnterGameOK to have created mainRole first.
 * Each frame, Update lets tcpConn process received packets through CommHander, which queues every
 * packet as a WorldEvent under a lock for GetEvent to drain, and then fires map heartbeats at a
 * fixed step. Outgoing messages all pass through SendDataToServer, which stamps each one with the
 * command name, a time, a per-package counter and a hash.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Collections;
using MMONetworkFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Runtime.ConstrainedExecution;

namespace DaldeDor
{
    /// <summary>
    /// Exposed to Lua through the SLua attribute. Lua code and the static helpers reach the live
    /// object through the static instance field rather than a passed reference.
    /// </summary>
    [SLua.CustomLuaClass]
    public class WorldProxy
    {
        /// <summary>
        /// The constructor assigns this field, so the most recently constructed proxy is the one
        /// that static helpers and handlers using WorldProxy.instance operate on.
        /// </summary>
        public static WorldProxy instance;
        /// <summary>
        /// Both logging delegates are called by handlers without a null check, so the owner must
        /// assign them before Update starts delivering packets.
        /// </summary>
        public Log log;
        public LogError logError;
        public MapProxy curMap;
        /// <summary>
        /// Feeds the package signature in SendDataToServer and the ownership test in OnBidData.
        /// This class only ever resets it to 0, in OnDisconnect.
        /// </summary>
        public int mainRoleSerial;
        public RoleProxy mainRole;
        public FightProxy curFight;
        /// <summary>
        /// The adapter is created once with no fight. OnFightStart points its curFight at the new
        /// fight, and OnDisconnect clears it. The adapter's OnFightProtocol receives the six fight
        /// protocols registered in RegisterProtocols.
        /// </summary>
        public FightAdapter fightAdapter = new FightAdapter(null);
        public MMOClient tcpConn;
        public PvpShop pvpShop;
        public FightRecordProxy fightRecord;
        public Toplist toplistCur;
        public Toplist toplistLast;
        public List<FightRecord> myRecordList;
        public ItemMarket itemMarket;
        public Item_Sell stockInfo;
        public TimerManager timerMgr = new TimerManager();
        /// <summary>
        /// Keyed by fight mode * 20 + arena type, as computed in OnRecordList. Each list holds
        /// records with distinct guids.
        /// </summary>
        public Dictionary<int, List<FightRecord>> arenaRecordList = new Dictionary<int, List<FightRecord>>();
        /// <summary>
        /// Keyed by the activity type from RecordList payloads that carry no arena type.
        /// </summary>
        public Dictionary<int, List<FightRecord>> activityRecordList = new Dictionary<int, List<FightRecord>>();
        public HashSet<string> recordAlreadyView = new HashSet<string>();
        public Dictionary<int, RoleCard> roleCards = new Dictionary<int, RoleCard>();
        public Dictionary<int, RoleObjDataMgr<PetShowData>> rolePetShowMgrs = new Dictionary<int, RoleObjDataMgr<PetShowData>>();
        public Dictionary<string, Guild> guilds = new Dictionary<string, Guild>();
        public Dictionary<string, List<RoleGuild>> guildMembers = new Dictionary<string, List<RoleGuild>>();
        public AuctionMgr aucItemMgr = new AuctionMgr();
        public AuctionMgr aucPetMgr = new AuctionMgr();
        /// <summary>
        /// NotifyMonitor fills this queue and GetEvent drains it, and both take thisLock, so
        /// producer and consumer may run on different threads.
        /// </summary>
        private Queue<WorldEvent> eventQueue = new Queue<WorldEvent>();
        /// <summary>
        /// Carries leftover time between frames so heartbeats keep a steady average rate even when
        /// frame times vary.
        /// </summary>
        private float totalDeltaTime = 0.0f;
        /// <summary>
        /// Fixed heartbeat step of 0.05 s. HeartBeat passes it to the map as 50 ms.
        /// </summary>
        private float heartbeat_interval = 0.05f;//seconds
        /// <summary>
        /// Per-package counter. EnterGame resets it to 0, and SendDataToServer increments it before
        /// each send, so the first signed message of a session uses 1.
        /// </summary>
        private int PkgIdx;
        private DateTime dtSvr;
        /// <summary>
        /// Offset from the local clock to server time, set in OnEnterGameOK and added to
        /// DateTime.Now by SvrNow.
        /// </summary>
        private TimeSpan tsDiff;
        private object thisLock = new object();
		/// <summary>
		/// Uids whose RoleCard request is in flight. While a uid is here, GetRoleCard neither
		/// re-requests it nor returns data; OnRoleCard removes the uid when the card arrives.
		/// </summary>
		private HashSet<int> roleCardInLoading = new HashSet<int>();
        /// <summary>
        /// Same in-flight guard as roleCardInLoading, for pet show requests made by GetRolePetShow
        /// and answered through OnRolePetShow.
        /// </summary>
        private HashSet<int> rolePetShowInLoading = new HashSet<int>();

        public WorldProxy()
        {
            instance = this;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the proxy, so the socket is not shut down
        /// at any predictable moment. OnDisconnect does not call this.
        /// </summary>
        ~WorldProxy()
        {
            if (tcpConn != null)
                tcpConn.Shutdown();
        }

        public TimerManager GetTimerMgr()
        {
            return timerMgr;
        }

        /// <summary>
        /// Replaces both auction managers with empty ones. Any references to old BidData objects
        /// held elsewhere, such as mainRole.listSell, are no longer refreshed by later auction
        /// updates. Does nothing before a proxy exists.
        /// </summary>
        public static void ResetAuction()
        {
            if (instance != null)
            {
                instance.aucPetMgr = new AuctionMgr();
                instance.aucItemMgr = new AuctionMgr();
            }
        }

        /// <summary>
        /// Non-blocking poll that returns the oldest queued event, or null when the queue is empty.
        /// Callers are expected to loop until they get null.
        /// </summary>
        public WorldEvent GetEvent()
        {
            lock (thisLock)
            {
                if (eventQueue.Count > 0)
                {
                    WorldEvent evt = eventQueue.Dequeue();
                    return evt;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false whenever the proxy, the main role or its whisper manager is missing, so
        /// the UI may call it at any time during login.
        /// </summary>
        public static bool HasNewChat()
        {
            return instance != null && instance.mainRole != null && instance.mainRole.whisperMgr != null
                && instance.mainRole.whisperMgr.HasNewChat();
        }

        public void TestConnectionAlive()
        {
        }        

        #region register protocol

        /// <summary>
        /// Per-frame driver. Incoming packets are drained first, so any heartbeat in the same frame
        /// already sees map state changed by them.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (tcpConn != null)
            {
                tcpConn.ProcessReceivedPackets(CommHander);
            }
            
            // At most one heartbeat fires per call. For example, a 0.12 s frame leaves 0.07 after
            // subtracting 0.05 and fires once; a following 0.01 s frame raises the total to 0.08,
            // fires again and leaves 0.03.
            totalDeltaTime += deltaTime;
            if (totalDeltaTime < heartbeat_interval)
                return;
            totalDeltaTime -= heartbeat_interval;
            HeartBeat();
        }

        void HeartBeat()
        {
            if (curMap != null)
            {
                // Converts the 0.05 s step to 50 milliseconds. Without a current map no heartbeat
                // is sent.
                curMap.HeartBeat(System.Convert.ToInt32(1000 * heartbeat_interval));
            }
        }

        #region json handler

        /// <summary>
        /// Wraps a received payload as a WorldEvent and queues it. When the payload has an "id"
        /// field, the field is pre-parsed into evt.id, except for RefreshPetInFight payloads, which
        /// keep only the raw JSON.
        /// </summary>
        public void NotifyMonitor(string worldEventName, JsonData eventParam)
        {
            lock(thisLock)
            {
                var evt = new WorldEvent();
                evt.eventName = worldEventName;
                evt.json = eventParam;
                if (eventParam != null)
                {
                    if (eventParam.Keys.Contains("id") && (string)eventParam["proto"] != "RefreshPetInFight")
                    {
                        // A malformed id is only logged. The event is still queued with whatever
                        // evt.id holds, so one bad field does not drop the whole packet.
                        try
                        {
                            evt.id = new EntityIdData();
                            evt.id.FromJsonData(eventParam["id"]);
                        }
                        catch (System.Exception ex)
                        {
                            logError("invalid id field " + ex.Message);
                        }
                    }
                }
                eventQueue.Enqueue(evt);
            }
        }
        #endregion // json handler

        /// <summary>
        /// Sets the map monitor's loading flag before initialising the new map, then makes the new
        /// map current. Any previous curMap is simply dropped.
        /// </summary>
        MapProxy CreateMapRun(MapData msd)
        {
            MapMonitor.cs.bLoading = true;
            MapProxy map = new MapProxy();
            map.Init(msd);
            curMap = map;
            return map;
        }

        /// <summary>
        /// Requires tcpConn to be assigned first. Every name the server may send is registered, and
        /// names with a null handler are listed without any handler on this class.
        /// </summary>
        public void RegisterProtocols()
        {
            tcpConn.RegisterProtocol("Disconnect", this.OnDisconnect);
            tcpConn.RegisterProtocol("Json", this.OnJson);
            tcpConn.RegisterProtocol("Chat", this.OnChat);
            tcpConn.RegisterProtocol("EnterGameOK", this.OnEnterGameOK);
            tcpConn.RegisterProtocol("InitRole", null);
            tcpConn.RegisterProtocol("RolePets", this.OnRolePets);
            tcpConn.RegisterProtocol("RoleItems", this.OnRoleItems);
            tcpConn.RegisterProtocol("PetHistory", this.OnRolePetHistory);
            tcpConn.RegisterProtocol("ItemHistory", this.OnRoleItemHistory);
            tcpConn.RegisterProtocol("MapPickMgr", this.OnRoleMapPickData);
            tcpConn.RegisterProtocol("Map_Pick", this.OnRoleOnePickData);
            tcpConn.RegisterProtocol("MapPlant", this.OnRolePlantMgr);
            tcpConn.RegisterProtocol("BuffMgr", this.OnRoleBuffMgr);
            tcpConn.RegisterProtocol("PropMgr", this.OnRolePropMgr);
            tcpConn.RegisterProtocol("PlantData", this.OnRolePlantData);
            tcpConn.RegisterProtocol("TeamMgr", this.OnRoleTeamMgr);
            tcpConn.RegisterProtocol("MailMgr", this.OnRoleMailMgr);
            tcpConn.RegisterProtocol("Mail", this.OnMailData);
            tcpConn.RegisterProtocol("QuestMgr", this.OnRoleQuestMgr);
            tcpConn.RegisterProtocol("Quest", this.OnQuestData);
            tcpConn.RegisterProtocol("ClothMgr", this.OnRoleClothMgr);
            tcpConn.RegisterProtocol("RoleCloth", this.OnRoleCloth);
            tcpConn.RegisterProtocol("LihuiMgr", this.OnRoleLihuiMgr);
            tcpConn.RegisterProtocol("BadgeMgr", this.OnRoleBadgeMgr);
            tcpConn.RegisterProtocol("Badge", this.OnRoleBadge);
            tcpConn.RegisterProtocol("MedalMgr", this.OnRoleMedalMgr);
            tcpConn.RegisterProtocol("Medal", this.OnRoleMedal);
            tcpConn.RegisterProtocol("RoleLihui", this.OnRoleLihui);
            tcpConn.RegisterProtocol("lihui", this.OnLihuiData);
            tcpConn.RegisterProtocol("pvp", this.OnPvpData);
            tcpConn.RegisterProtocol("cookie", this.OnTieZhiMgr);
            tcpConn.RegisterProtocol("RoleCookie", this.OnRoleTieZhi);
            tcpConn.RegisterProtocol("PvpQuestMgr", this.OnPvpQuestMgr);
            tcpConn.RegisterProtocol("PvpQuest", this.OnRolePvpQuest);
            tcpConn.RegisterProtocol("today", this.OnRoleToday);
            tcpConn.RegisterProtocol("ActivityDataMgr", this.OnActivityDataMgr);
            tcpConn.RegisterProtocol("RoleActivityData", this.OnRoleActivityData);
            tcpConn.RegisterProtocol("TitleMgr", this.OnTitleMgr);
            tcpConn.RegisterProtocol("Title", this.OnRoleTitle);

            tcpConn.RegisterProtocol("FameMgr", this.OnRoleFameMgr);
            tcpConn.RegisterProtocol("Fame", this.OnRoleFame);
            tcpConn.RegisterProtocol("FriendMgr", this.OnFriendMgr);
            tcpConn.RegisterProtocol("Friend", this.OnFriendData);
            tcpConn.RegisterProtocol("Blacklist", this.OnBlackListMgr);
            tcpConn.RegisterProtocol("RoleCard", this.OnRoleCard);
            tcpConn.RegisterProtocol("RolePetShow", this.OnRolePetShow);
            tcpConn.RegisterProtocol("FriendReqMgr", this.OnFriendReqMgr);
            tcpConn.RegisterProtocol("FriendReq", this.OnFriendReq);
            tcpConn.RegisterProtocol("WhisperMgr", this.OnWhisperMgr);
            tcpConn.RegisterProtocol("WhisperHistory", this.OnWhisperHistory);
            tcpConn.RegisterProtocol("PetData", this.OnPetData);
            tcpConn.RegisterProtocol("ItemData", this.OnItemData);
            tcpConn.RegisterProtocol("RoleBuffData", this.OnRoleBuffData);
            tcpConn.RegisterProtocol("Prop", this.OnRoleProp);
            tcpConn.RegisterProtocol("Step", this.OnRoleStepInfo);
            tcpConn.RegisterProtocol("RoleVisualData", this.OnRoleVisualData);
            tcpConn.RegisterProtocol("EntityMove", this.OnEntityMove);
            tcpConn.RegisterProtocol("Lock", this.OnLockRole);
            tcpConn.RegisterProtocol("PlaySE", null);
            tcpConn.RegisterProtocol("PlaySnd", null);
            tcpConn.RegisterProtocol("RoleName", this.OnRoleName);
            tcpConn.RegisterProtocol("EnterMap", this.OnRoleEnterMap);
            tcpConn.RegisterProtocol("FollowPets", this.OnRoleFollowPets);
            tcpConn.RegisterProtocol("LeaveMap", this.OnEntityLeaveMap);
            tcpConn.RegisterProtocol("MapSaveData", this.OnMapSaveData);
            tcpConn.RegisterProtocol("StateInMap", this.OnRoleStateChanged);
            tcpConn.RegisterProtocol("MapNpcData", this.OnMapNpcData);
            tcpConn.RegisterProtocol("MapObjData", this.OnMapObjIn);
            tcpConn.RegisterProtocol("EntityProp", this.OnEntityProp);
            tcpConn.RegisterProtocol("MapProp", this.OnMapProp);
            tcpConn.RegisterProtocol("MoveCtrlBy", this.OnRoleMoveCtrlBy);
            tcpConn.RegisterProtocol("FlyToPos", null);

            tcpConn.RegisterProtocol("FightStart", this.OnFightStart);
            tcpConn.RegisterProtocol("PvpFightTeamData", this.OnPvpFightTeamData);

            tcpConn.RegisterProtocol("PlayFightRecord", this.OnPlayFightRecord);

            //fight protocols
            tcpConn.RegisterProtocol("FightRoundBegin", fightAdapter.OnFightProtocol);
            // All six fight protocols share one adapter entry point, which works on the fight that
            // OnFightStart attached to the adapter.
            tcpConn.RegisterProtocol("FightEnd", fightAdapter.OnFightProtocol);
            tcpConn.RegisterProtocol("FightNodes", fightAdapter.OnFightProtocol);
            tcpConn.RegisterProtocol("FightRefreshPets", fightAdapter.OnFightProtocol);
            tcpConn.RegisterProtocol("FighterStateChanged", fightAdapter.OnFightProtocol);
            tcpConn.RegisterProtocol("FighterTime", fightAdapter.OnFightProtocol);
            
            tcpConn.RegisterProtocol("LoginRes", null);

            tcpConn.RegisterProtocol("PetEvo", null);

            tcpConn.RegisterProtocol("Fishing", this.OnRoleFishing);

            tcpConn.RegisterProtocol("toplist", this.OnToplist);
            tcpConn.RegisterProtocol("RecordList", this.OnRecordList);
            tcpConn.RegisterProtocol("MyRecordList", this.OnMyRecordList);
            tcpConn.RegisterProtocol("ShowPvpShop", this.OnPvpShop);

            tcpConn.RegisterProtocol("NowPvpMode", this.OnNowPvpMode);

            tcpConn.RegisterProtocol("AucPetMgr", this.OnAucPetMgr);
            tcpConn.RegisterProtocol("AucItemMgr", this.OnAucItemMgr);
            tcpConn.RegisterProtocol("AuctionMyBid", this.OnBidResMgr);
            tcpConn.RegisterProtocol("AuctionMySell", this.OnMySell);
            tcpConn.RegisterProtocol("RefreshBid", this.OnBidData);
            tcpConn.RegisterProtocol("RefreshBidRes", this.OnBidRes);

            
            tcpConn.RegisterProtocol("ItemMarket", this.OnItemMarket);
            tcpConn.RegisterProtocol("MyItemSell", this.OnMyItemSell);
            tcpConn.RegisterProtocol("MyDSell", this.OnMyDSell);
            tcpConn.RegisterProtocol("SyncItemSell", this.OnSyncItemSell);
            tcpConn.RegisterProtocol("SyncMyItemSell", this.OnSyncMyItemSell);
            tcpConn.RegisterProtocol("EggMgr", this.OnEggMgr);
            tcpConn.RegisterProtocol("PetEgg",this.OnPetEgg);
            tcpConn.RegisterProtocol("ConstVal", this.OnConstVal);
            // The server's ReportData request is answered immediately by ReportMyItemMgr with a
            // snapshot of the role's items and pets.
            tcpConn.RegisterProtocol("ReportData", this.ReportMyItemMgr);
            tcpConn.RegisterProtocol("RideChanged", this.OnRideChanged);
            // Echo requests are answered by sending the same payload back.
            tcpConn.RegisterProtocol("Echo", this.OnEcho);
            tcpConn.RegisterProtocol("SafeCodeOK", this.OnSafeCodeOK);

            tcpConn.RegisterProtocol("RoleGuild", this.OnRoleGuild);
            tcpConn.RegisterProtocol("GuildData", this.OnGuildData);
            tcpConn.RegisterProtocol("RemoveMember", this.OnRemoveGuildMember);
            tcpConn.RegisterProtocol("MemberData", this.OnGuildMemberData);
            tcpConn.RegisterProtocol("Guilds", this.OnGuilds);
            tcpConn.RegisterProtocol("GuildChange", this.OnGuildChange);
            tcpConn.RegisterProtocol("CustomActivityMgr", this.OnCustomActivityMgr);
            tcpConn.RegisterProtocol("CustomActivityData", this.OnCustomActivityData);
            tcpConn.RegisterProtocol("PetShowMgr", this.OnPetShowMgr);
            tcpConn.RegisterProtocol("PetShowData", this.OnPetShowData);
            tcpConn.RegisterProtocol("PetSkinMgr", this.OnPetSkinMgr);
            tcpConn.RegisterProtocol("PetSkinData", this.OnPetSkinData);
        }

        /// <summary>
        /// The single-entry handlers below follow one pattern: parse prot["data"] into a new object
        /// and pass it to the matching manager's ReplaceData. They need the manager from the
        /// corresponding Mgr protocol to exist already.
        /// </summary>
        private void OnPetSkinData(JsonData prot)
        {
            if (mainRole != null)
            {
                PetSkinData skin = new PetSkinData();
                skin.FromJsonData(prot["data"]);
                mainRole.petSkinMgr.ReplaceData(skin);
            }
        }

        /// <summary>
        /// The full-list handlers below follow one pattern: build a fresh manager and load it from
        /// prot["data"], discarding the previous manager and any references to it.
        /// </summary>
        private void OnPetSkinMgr(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.petSkinMgr = new RoleObjDataMgr<PetSkinData>();
                mainRole.petSkinMgr.FromJsonData(prot["data"]);
            }
        }

        private void OnPetShowData(JsonData prot)
        {
            if (mainRole != null)
            {
                PetShowData data = new PetShowData();
                data.FromJsonData(prot["data"]);
                mainRole.petShowMgr.ReplaceData(data);
            }
        }

        private void OnPetShowMgr(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.petShowMgr = new RoleObjDataMgr<PetShowData>();
                mainRole.petShowMgr.FromJsonData(prot["data"]);
            }
        }

        private void OnCustomActivityData(JsonData prot)
        {
            if (mainRole != null)
            {
                CustomActivityData data = new CustomActivityData();
                data.FromJsonData(prot["data"]);
                mainRole.customActivityMgr.ReplaceData(data);
            }
        }

        private void OnCustomActivityMgr(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.customActivityMgr = new GuidObjDataMgr<CustomActivityData>();
                mainRole.customActivityMgr.FromJsonData(prot["data"]);
            }
        }

        /// <summary>
        /// Closes both guild dialogs and clears the role's guild data so nothing stale is shown. It
        /// then asks the server to reload, sending the current timestamp in the "t" field; the
        /// reply comes back through OnRoleGuild.
        /// </summary>
        private void OnGuildChange(JsonData prot)
        {
            if (mainRole !=null)
            {
                DlgUtil.HideDlg("Dlg/DlgGuild");
                DlgUtil.HideDlg("Dlg/DlgGuildInfo");
                //do the refresh
                mainRole.guildData = null;
                mainRole.myGuild = null;
                SendDataToServer("LoadMyGuild", "t", Timer.TimestampNow());
            }
        }

        /// <summary>
        /// Adds or overwrites guilds by gid. Guilds already cached but absent from this payload are
        /// kept.
        /// </summary>
        private void OnGuilds(JsonData prot)
        {
            for (int i=0; i<prot["data"].Count; i++)
            {
                Guild newguild = new Guild();
                newguild.FromJsonData(prot["data"][i]);
                guilds[newguild.gid] = newguild;
            }
        }

        /// <summary>
        /// Parses the whole payload as a RoleGuild to get its gid and uid, and removes only the
        /// first member with that uid. An unknown gid is ignored.
        /// </summary>
        private void OnRemoveGuildMember(JsonData prot)
        {
            RoleGuild member = new RoleGuild();
            member.FromJsonData(prot);
            if (guildMembers.ContainsKey(member.gid))
            {
                for (int i=0; i<guildMembers[member.gid].Count; i++)
                {
                    if (member.uid == guildMembers[member.gid][i].uid)
                    {
                        guildMembers[member.gid].RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates a cached member in place from the payload, so list order and object identity are
        /// kept. A member not yet cached is not added.
        /// </summary>
        private void OnGuildMemberData(JsonData prot)
        {
            RoleGuild member = new RoleGuild();
            member.FromJsonData(prot);
            if (guildMembers.ContainsKey(member.gid))
            {
                for (int i = 0; i < guildMembers[member.gid].Count; i++)
                {
                    if (member.uid == guildMembers[member.gid][i].uid)
                    {
                        guildMembers[member.gid][i].FromJsonData(prot);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The gid of the first member decides which list is recreated, and every member is then
        /// appended to the list under its own gid.
        /// </summary>
        private void OnGuildMember(JsonData prot)
        {
            for (int i = 0; i < prot["members"].Count; i++)
            {
                RoleGuild newmember = new RoleGuild();
                newmember.FromJsonData(prot["members"][i]);
                if (i == 0)
                    guildMembers[newmember.gid] = new List<RoleGuild>();
                guildMembers[newmember.gid].Add(newmember);
            }
        }

        /// <summary>
        /// Caches the guild by gid. When it is the main role's guild, myGuild also points at it,
        /// which completes the LoadGuild request sent by OnRoleGuild.
        /// </summary>
        private void OnGuildData(JsonData prot)
        {
            Guild newguild = new Guild();
            newguild.FromJsonData(prot);
            guilds[newguild.gid] = newguild;
            if (newguild.gid == mainRole.guildData.gid)
                mainRole.myGuild = newguild;
        }

        /// <summary>
        /// Stores the role's guild membership and immediately requests that guild's details by gid.
        /// </summary>
        private void OnRoleGuild(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.guildData = new RoleGuild();
                mainRole.guildData.FromJsonData(prot);
                SendDataToServer("LoadGuild", "gid", mainRole.guildData.gid);
            }
        }

        private void OnSafeCodeOK(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.SafeCodeOK = true;
            }
        }

        /// <summary>
        /// SendDataToServer writes proto, tick, rnd and sign into the same JsonData object, so the
        /// echoed payload carries this client's stamps in place of any the server sent.
        /// </summary>
        private void OnEcho(JsonData prot)
        {
            SendDataToServer("Echo", prot);
        }

        private void OnRideChanged(JsonData prot)
        {
            int rid = (int)prot["num"];
            if (mainRole != null)
                mainRole.ChangeRide(rid);
        }

        /// <summary>
        /// Server-pushed constants are stored globally through ConstVal. Values read with
        /// ConstVal.GetVal elsewhere in this class, such as RoleCardExpire and MaxChatHis, can be
        /// overridden this way.
        /// </summary>
        private void OnConstVal(JsonData prot)
        {
            string key = (string)prot["key"];
            int val = (int)prot["val"];
            ConstVal.SetVal(key, val);
        }

        private void OnEggMgr(JsonData prot)
        {
            mainRole.eggMgr = new EggMgr();
            mainRole.eggMgr.FromJsonData(prot["data"]);
        }

        private void OnPetEgg(JsonData prot)
        {
            PetEgg egg = new PetEgg();
            egg.FromJsonData(prot["data"]);
            mainRole.eggMgr.ReplaceData(egg);
        }

        /// <summary>
        /// Reuses the market object and clears its list before reloading, so each ItemMarket
        /// payload is a full snapshot rather than a delta.
        /// </summary>
        private void OnItemMarket(JsonData prot)
        {
            if (itemMarket == null)
                itemMarket = new ItemMarket();
            itemMarket.listItems.Clear();
            for (int i = 0; i < prot["data"].Count; i++)
            {
                Item_Sell newitem = new Item_Sell();
                newitem.FromJsonData(prot["data"][i]);
                itemMarket.AddItem(newitem);
            }
        }

        private void OnSyncItemSell(JsonData prot)
        {
            Item_Sell newitem = new Item_Sell();
            newitem.FromJsonData(prot["data"]);
            // Entries whose id equals 990002 are kept separately in stockInfo and never enter the
            // market list.
            if (newitem.id == 990002)
            {
                stockInfo = newitem;
            }
            else
            {
                itemMarket.SyncItem(newitem);
            }
        }

        /// <summary>
        /// Routes an update to one of the player's own sell entries. Id 990002 goes to myDSell,
        /// which is created on demand; every other id goes to myItemSell.
        /// </summary>
        private void OnSyncMyItemSell(JsonData prot)
        {
            log(prot.ToJson());
            MyItemSell myitem = new MyItemSell();
            myitem.FromJsonData(prot["data"]);
            if (mainRole != null)
            {
                if (myitem.id == 990002)
                {
                    if (mainRole.myDSell == null)
                    {
                        mainRole.myDSell = new MyItemSellList();
                    }
                    mainRole.myDSell.SyncItem(myitem);
                }
                else
                {
                    mainRole.myItemSell.SyncItem(myitem);
                }
            }
        }

        private void OnMyItemSell(JsonData prot)
        {
            if (mainRole != null)
            {
                if (mainRole.myItemSell == null)
                    mainRole.myItemSell = new MyItemSellList(); 
                mainRole.myItemSell.FromJsonData(prot["data"]);
            }
        }

        private void OnMyDSell(JsonData prot)
        {
            if (mainRole != null)
            {
                if (mainRole.myDSell == null)
                {
                    mainRole.myDSell = new MyItemSellList();
                }
                mainRole.myDSell.FromJsonData(prot["data"]);
            }
        }

        /// <summary>
        /// Updates the pet or item auction manager with the bid. If the main role owns the bid, the
        /// manager's own stored object, looked up by guid, is added to listSell rather than the
        /// freshly parsed copy. The Contains check stops the same object being listed twice.
        /// </summary>
        private void OnBidData(JsonData prot)
        {
            BidData bid = new BidData();
            bid.FromJsonData(prot["bid"]);
            if (bid.IsPet())
                aucPetMgr.Update(bid);
            else
                aucItemMgr.Update(bid);
            if (bid.uid == mainRoleSerial && mainRole != null)
            {
                if (mainRole.listSell == null)
                    mainRole.listSell = new List<BidData>();
                BidData storeditem = null;
                if (bid.IsPet())
                    storeditem = aucPetMgr.Find(bid.guid);
                else
                    storeditem = aucItemMgr.Find(bid.guid);
                if(storeditem != null && !mainRole.listSell.Contains(storeditem))
                    mainRole.listSell.Add(storeditem);
            }
        }

        /// <summary>
        /// An unknown guid is appended as a new result. A known one is overwritten in place through
        /// a ToJsonData and FromJsonData round trip, so references to that BidRes object stay
        /// valid.
        /// </summary>
        private void OnBidRes(JsonData prot)
        {
            BidRes res = new BidRes();
            res.FromJsonData(prot["res"]);
            BidRes mystuff = mainRole.FindBidRes(res.guid);
            if (mystuff == null)
            {
                mainRole.listBidRes.Add(res);
            }
            else
            {
                mystuff.FromJsonData(res.ToJsonData());
            }
        }

        /// <summary>
        /// Rebuilds listSell from scratch. Each bid is first merged into its auction manager, and
        /// the manager's instance is listed; a bid the manager cannot find after the update is left
        /// out.
        /// </summary>
        private void OnMySell(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.listSell = new List<BidData>();
                List<BidData> list = GenericJsonable<BidData>.Json2Arr(prot["bid"]);
                foreach (BidData bid in list)
                {
                    if (bid.IsPet())
                    {
                        aucPetMgr.Update(bid);
                        BidData petbid = aucPetMgr.Find(bid.guid);
                        if (petbid != null)
                            mainRole.listSell.Add(petbid);
                    }
                    else
                    {
                        aucItemMgr.Update(bid);
                        BidData itembid = aucItemMgr.Find(bid.guid);
                        if (itembid != null)
                            mainRole.listSell.Add(itembid);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the role's bid results wholesale and merges the accompanying bids into the pet
        /// or item manager, chosen per bid by IsPet.
        /// </summary>
        private void OnBidResMgr(JsonData prot)
        {
            if (mainRole != null)
            {
                mainRole.listBidRes = GenericJsonable<BidRes>.Json2Arr(prot["res"]);
                List<BidData> bidlist = GenericJsonable<BidData>.Json2Arr(prot["bid"]);
                foreach (BidData bid in bidlist)
                {
                    if (bid.IsPet())
                        aucPetMgr.Update(bid);
                    else
                        aucItemMgr.Update(bid);
                }
            }
        }

        /// <summary>
        /// The item manager is reused and refreshed, like the pet manager below, so references
        /// held by the sell list keep receiving updates.
        /// </summary>
        private void OnAucItemMgr(JsonData prot)
        {
            if (aucItemMgr == null)
                aucItemMgr = new AuctionMgr();
            aucItemMgr.Refresh((JsonData)prot["data"]);
        }

        private void OnAucPetMgr(JsonData prot)
        {
            if (aucPetMgr == null)
                aucPetMgr = new AuctionMgr();
            aucPetMgr.Refresh((JsonData)prot["data"]);
        }

        /// <summary>
        /// Stamps the shop with the local timestamp at arrival, so callers can judge how old the
        /// shop data is.
        /// </summary>
        private void OnPvpShop(JsonData prot)
        {
            PvpShop shop = new PvpShop();
            shop.FromJsonData(prot);
            shop.tRefresh = Timer.TimestampNow();
            WorldProxy.instance.pvpShop = shop;
        }

        public void LoadPvpShop()
        {
            SendDataToServer("PvpShop", "shop", 0);
        }

        private void OnWhisperMgr(JsonData prot)
        {
            WhisperMgr mgr = new WhisperMgr();
            mgr.FromJsonData(prot["data"]);
            mgr.SetOwner(mainRole);
            mainRole.whisperMgr = mgr;
        }

        /// <summary>
        /// Replays each stored whisper through the same OnChat path as a live whisper, so history
        /// and live messages end up in the same conversations.
        /// </summary>
        private void OnWhisperHistory(JsonData prot)
        {
            JsonData data = prot["his"];
            for (int i=0; i<data.Count; i++)
            {
                ProtocolChat chatItem = new ProtocolChat();
                chatItem.FromJsonData(data[i]);
                mainRole.whisperMgr.OnChat(chatItem);
            }
        }

        private void OnFriendReqMgr(JsonData prot)
        {
            RoleObjDataMgr<FriendReq> mgr = new RoleObjDataMgr<FriendReq>();
            mgr.FromJsonData(prot["data"]);
            WorldProxy.instance.mainRole.friendReqMgr = mgr;
        }

        private void OnFriendReq(JsonData prot)
        {
            FriendReq req = new FriendReq();
            req.FromJsonData(prot["data"]);
            WorldProxy.instance.mainRole.friendReqMgr.ReplaceData(req);
        }

        /// <summary>
        /// Returns a cached card or null. Null means the card is either already being fetched or
        /// was just requested, and callers poll again later. With the default expiry of 180, a card
        /// stamped 1000 read at timestamp 1200 is 200 old, so it is re-requested and null is
        /// returned, even though a stale card exists.
        /// </summary>
        public RoleCard GetRoleCard(int uid)
        {
            if (roleCardInLoading.Contains(uid))
            {
                return null;
            }
            else if (!roleCards.ContainsKey(uid) || (Timer.TimestampNow() - roleCards[uid].timestamp) > ConstVal.GetVal("RoleCardExpire", 180))
            {
                SendDataToServer("RoleCard", "role", uid);
                roleCardInLoading.Add(uid);
                return null;
            }
            else
            {
                return roleCards[uid];
            }
        }

        /// <summary>
        /// Same request-and-poll cache as GetRolePetShow's sibling GetRoleCard, but without expiry:
        /// once a uid's pet show has loaded it is served from memory until the dictionary is
        /// cleared.
        /// </summary>
        public RoleObjDataMgr<PetShowData> GetRolePetShow(int uid)
        {
            if (rolePetShowInLoading.Contains(uid))
            {
                return null;
            }
            else if (!rolePetShowMgrs.ContainsKey(uid))
            {
                SendDataToServer("LoadPetShow", "role", uid);
                rolePetShowInLoading.Add(uid);
                return null;
            }
            else
            {
                return rolePetShowMgrs[uid];
            }
        }

        /// <summary>
        /// Stores the card under its own serial and clears that serial's loading flag. Requests are
        /// matched to replies only by that serial.
        /// </summary>
        private void OnRoleCard(JsonData prot)
        {
            RoleCard card = new RoleCard();
            card.FromJsonData(prot["data"]);
            roleCards[card.id.serial] = card;
            roleCardInLoading.Remove(card.id.serial);
        }
        /// <summary>
        /// A reply without "data" still stores an empty manager. That marks the uid as loaded, so
        /// GetRolePetShow stops asking for it.
        /// </summary>
        private void OnRolePetShow(JsonData prot)
        {
            RoleObjDataMgr<PetShowData> mgr = new RoleObjDataMgr<PetShowData>();
            if (prot.Keys.Contains("data"))
            {
                mgr.FromJsonData(prot["data"]);
            }
            int role = (int)prot["role"];
            rolePetShowMgrs[role] = mgr;
            rolePetShowInLoading.Remove(role);
        }

        private void OnBlackListMgr(JsonData prot)
        {
            RoleObjDataMgr<BlackList> mgr = new RoleObjDataMgr<BlackList>();
            mgr.FromJsonData(prot["data"]);
            WorldProxy.instance.mainRole.blacklist = mgr;
        }

        private void OnFriendMgr(JsonData prot)
        {
            FriendMgr fmgr = new FriendMgr();
            fmgr.FromJsonData(prot["data"]);
            WorldProxy.instance.mainRole.friendMgr = fmgr;
        }

        private void OnFriendData(JsonData prot)
        {
            Friend f = new Friend();
            f.FromJsonData(prot["data"]);
            WorldProxy.instance.mainRole.friendMgr.ReplaceData(f);
        }

        private void OnRoleTitle(JsonData prot)
        {
            Title title = new Title();
            title.FromJsonData(prot["data"]);
            mainRole.titleMgr.ReplaceData(title);
        }

        private void OnTitleMgr(JsonData prot)
        {
            if (mainRole == null)
                return;

            mainRole.titleMgr = new RoleObjDataMgr<Title>();
            mainRole.titleMgr.FromJsonData(prot["data"]);
        }

        private void OnActivityDataMgr(JsonData prot)
        {
            if (mainRole == null)
                return;

            mainRole.activityDataMgr = new RoleObjDataMgr<RoleActivityData>();
            mainRole.activityDataMgr.FromJsonData(prot["data"]);
            if (Application.isEditor)
                Debug.Log("ActivityDataCount=" + mainRole.activityDataMgr.table.Count);
        }

        private void OnRoleActivityData(JsonData prot)
        {
            RoleActivityData data = new RoleActivityData();
            data.FromJsonData(prot["data"]);
            mainRole.activityDataMgr.ReplaceData(data);
        }

        /// <summary>
        /// Arena records, where arena is above 0, are grouped by mode * 20 + arena type; for
        /// example, mode 2 in arena 3 gives key 43, and keys stay distinct per pair while the arena
        /// type is below 20. Otherwise, records with an activity type go to activityRecordList.
        /// Records with neither are dropped, and guids already present are skipped, so repeated
        /// pages can be merged safely.
        /// </summary>
        private void OnRecordList(JsonData prot)
        {
            int type = (int)prot["arena"];
            int atype = 0;
            if (prot.Keys.Contains("activity"))
            {
                atype = (int)prot["activity"];
            }
            for (int i=0; i<prot["data"].Count; i++)
            {
                FightRecord rcd = new FightRecord();
                rcd.FromJsonData(prot["data"][i]);
                if (type > 0)
                {
                    int key = rcd.mode * 20 + type;
                    if (!arenaRecordList.ContainsKey(key))
                        arenaRecordList.Add(key, new List<FightRecord>());
                    bool inlist = false;
                    foreach (FightRecord inrcd in arenaRecordList[key])
                    {
                        if (inrcd.guid == rcd.guid)
                            inlist = true;
                    }
                    if (!inlist)
                        arenaRecordList[key].Add(rcd);
                }
                else if (atype > 0)
                {
                    if (!activityRecordList.ContainsKey(atype))
                        activityRecordList.Add(atype, new List<FightRecord>());
                    bool inlist = false;
                    foreach (FightRecord inrcd in activityRecordList[atype])
                    {
                        if (inrcd.guid == rcd.guid)
                            inlist = true;
                    }
                    if (!inlist)
                        activityRecordList[atype].Add(rcd);
                }
            }
        }

        /// <summary>
        /// Appends the player's own records, skipping guids already present. The list is created
        /// lazily on the first record, so an empty payload leaves it null.
        /// </summary>
        private void OnMyRecordList(JsonData prot)
        {
            for (int i = 0; i < prot["data"].Count; i++)
            {
                FightRecord rcd = new FightRecord();
                rcd.FromJsonData(prot["data"][i]);
                if (myRecordList == null)
                    myRecordList = new List<FightRecord>();
                bool inlist = false;
                foreach (FightRecord inrcd in myRecordList)
                {
                    if (inrcd.guid == rcd.guid)
                        inlist = true;
                }
                if (!inlist)
                    myRecordList.Add(rcd);
            }
        }

        /// <summary>
        /// A non-zero "cur" flag stores the ranking as the current period; zero stores it as the
        /// previous one.
        /// </summary>
        private void OnToplist(JsonData prot)
        {
            Toplist list = new Toplist();
            list.FromJsonData(prot["data"]);
            if ((int)prot["cur"] != 0)
            {
                toplistCur = list;
            }
            else
            {
                toplistLast = list;
            }
        }

        /// <summary>
        /// Updates the fishing tool on the entity in the current map and, separately, on mainRole
        /// when the serial matches, so the main role is kept current even without a map.
        /// </summary>
        private void OnRoleFishing(JsonData prot)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(prot);
            if (curMap != null)
            {
                RoleProxy role = curMap.FindEntity(id) as RoleProxy;
                if (role != null)
                {
                    role.fishingWith = (int)prot["tool"];
                }
            }
            if (mainRole != null && mainRole.id.serial == id.serial)
            {
                mainRole.fishingWith = (int)prot["tool"];
            }
        }

        /// <summary>
        /// When a map is loaded, only the entity found in that map is renamed; mainRole is renamed
        /// directly only when no map exists.
        /// </summary>
        void OnRoleName(JsonData prot)
        {
            EntityIdData entityId = new EntityIdData();
            entityId.FromJsonData(prot);
            if (curMap != null)
            {
                var ent = curMap.FindEntity(entityId);
                RoleProxy role = ent as RoleProxy;
                if (role != null)
                    role.id.name = entityId.name;
            }
            else if (mainRole != null && mainRole.id == entityId)
            {
                mainRole.id.name = entityId.name;
            }
        }

        /// <summary>
        /// A positive lock count hands movement control to the server; zero or less returns it to
        /// the client. Both branches snap the next grid to the current one and cancel any pending
        /// move, so the role does not resume a path planned under the other mode.
        /// </summary>
        void OnLockRole(JsonData prot)
        {
            mainRole.lockByScript = (int)prot["num"];
            if (mainRole.lockByScript > 0)
            {
                mainRole.moveCtrlBy = EMoveCtrlBy.Server;
                mainRole.move.gridNext.Copy(mainRole.pos.grid);
                mainRole.CancelWantMove();
            }
            else
            {
                mainRole.moveCtrlBy = EMoveCtrlBy.Client;
                mainRole.move.gridNext.Copy(mainRole.pos.grid);
                mainRole.CancelWantMove();
            }
            //recalc move remain time
            mainRole.BackupBaseData();
        }

        private void OnRolePlantMgr(JsonData prot)
        {
            mainRole.plantMgr.listPlant.Clear();
            mainRole.plantMgr.FromJsonData(prot["data"]);
        }

        /// <summary>
        /// Plants are identified by map and x, y position. A new position is appended, while an
        /// existing plant has only its p, t and w fields overwritten.
        /// </summary>
        private void OnRolePlantData(JsonData prot)
        {
            MapPlantData plant = new MapPlantData();
            plant.FromJsonData(prot);
            MapPlantData findPlant = mainRole.plantMgr.GetPlantAt(plant.m, plant.x, plant.y);
            if (findPlant == null)
            {
                mainRole.plantMgr.listPlant.Add(plant);
            }
            else
            {
                findPlant.p = plant.p;
                findPlant.t = plant.t;
                findPlant.w = plant.w;
            }
        }

        private void OnRoleVisualData(JsonData prot)
        {
            curMap.OnRoleVisualData(prot);
        }

        private void OnRolePetHistory(JsonData prot)
        {
            mainRole.petHistoryMgr = new PetHistoryMgr();
            mainRole.petHistoryMgr.FromJsonData(prot["data"]);
        }
        private void OnRoleItemHistory(JsonData prot)
        {
            mainRole.itemHistoryMgr = new ItemHistoryMgr();
            mainRole.itemHistoryMgr.FromJsonData(prot["data"]);
            mainRole.itemHistoryMgr.SetOwner(mainRole);
        }

        private void OnRoleMapPickData(JsonData prot)
        {
            mainRole.mapPickMgr = new MapPickMgr();
            mainRole.mapPickMgr.FromJsonData(prot["data"]);
        }

        private void OnRoleBuffMgr(JsonData prot)
        {
            mainRole.buffMgr = new RoleObjDataMgr<RoleBuffData>();
            mainRole.buffMgr.FromJsonData(prot["data"]);
        }

        private void OnRoleBuff(JsonData prot)
        {
            var buff = new RoleBuffData();
            buff.FromJsonData(prot["data"]);
            mainRole.buffMgr.ReplaceData(buff);
        }

        void OnMapProp(JsonData prot)
        {
            // Map-level properties are written into the current map's save data as string pairs,
            // so this needs a map loaded by MapSaveData first.
            curMap.saveData.propMgr.SetProp((string)prot["prop"], (string)prot["val"]);
        }

        void OnEntityProp(JsonData prot)
        {
            curMap.OnEntityProp(prot);
        }

        /// <summary>
        /// The shortcut bar is restored after the property manager is rebuilt, because shortcut
        /// state is read from these properties.
        /// </summary>
        void OnRolePropMgr(JsonData prot)
        {
            mainRole.propMgr = new PropMgr();
            mainRole.propMgr.FromJsonData(prot["data"]);
            mainRole.RestoreShortcut();
        }
        void OnRoleOnePickData(JsonData prot)
        {
            var aPick = new Map_Pick();
            aPick.FromJsonData(prot["data"]);
            mainRole.mapPickMgr.ReplaceData(aPick);
        }

        void UploadViewToServer(Item_History his)
        {
            SendDataToServer("ViewItem", his.ToJsonData());
        }

        void OnRoleStepInfo(JsonData prot)
        {
            mainRole.propMgr.SetProp("step", (int)prot["step"]);
            mainRole.propMgr.SetProp("play", (int)prot["play"]);
        }

        /// <summary>
        /// Besides storing the property, a few names trigger side effects: Invisible refreshes the
        /// role's visuals, shortcut rebuilds the shortcut bar, and Honor refreshes the name tag.
        /// Honor also patches the main role's cached RoleCard so it matches without a new request.
        /// </summary>
        void OnRoleProp(JsonData prot)
        {
            if (mainRole != null)
            {
                string p = (string)prot["prop"];
                string v = (string)prot["val"];
                mainRole.propMgr.SetProp(p, v);
                if (p == "Invisible")
                    mainRole.SendMsgToView("OnRoleVisualChanged");
                if (p == "shortcut")
                    mainRole.RestoreShortcut();
                if (p == "Honor")
                {
                    mainRole.SendMsgToView("RefreshNameTag");
                    if (instance.roleCards.ContainsKey(mainRole.id.serial))
                    {
                        instance.roleCards[mainRole.id.serial].honor = v;
                    }
                }
            }
            else
            {
                log("OnRoleProp before mainrole init.\n" + prot.ToJson());
            }
        }

        void OnPetData(JsonData prot)
        {
        }

        void OnMailData(JsonData prot)
        {
            Mail newMail = new Mail();
            newMail.FromJsonData(prot["data"]);
            mainRole.mailMgr.ReplaceData(newMail);
        }
        void OnItemData(JsonData prot)
        {
            ItemData item = new ItemData();
            item.FromJsonData(prot["data"]);
            ItemData preItem = mainRole.itemMgr.FindItem(item.id);
            mainRole.itemMgr.ReplaceData(item);
        }

        private void OnRoleBuffData(JsonData prot)
        {
            RoleBuffData buff = new RoleBuffData();
            buff.FromJsonData(prot["data"]);
            mainRole.buffMgr.ReplaceData(buff);
        }

        #region PlayerProtocols

        /// <summary>
        /// Sends the login message directly through tcpConn, bypassing the signing in
        /// SendDataToServer, and resets the package counter so signatures in the new session start
        /// again from 1.
        /// </summary>
        public void EnterGame(JsonData data)
        {
            data["proto"] = "EnterGame";
            data["ver"] = ResMgr.ver_game;
            data["os"] = ResMgr.cs.os;

            PkgIdx = 0;
            tcpConn.SendJson(data);
        }

        /// <summary>
        /// Creates the main role from the reply and prepares the two public chat histories, index 0
        /// for world and 1 for GM. The server time in "dt" is compared with UTC shifted by 8 hours
        /// to give the clock offset. Auction, guild and member caches from any earlier session are
        /// cleared.
        /// </summary>
        void OnEnterGameOK(JsonData prot)
        {
            mainRole = new RoleProxy();
            mainRole.id.FromJsonData(prot);
            mainRole.chatHistory[0] = new List<ProtocolChat>();
            mainRole.chatHistory[1] = new List<ProtocolChat>();
            long dtTicks = (long)prot["dt"];
            dtSvr = new DateTime(dtTicks);
            tsDiff = dtSvr - DateTime.UtcNow.AddHours(8);
            Timer.TimeDiff = tsDiff;
            if (Application.isEditor)
                Debug.Log("TimeDiff=" + Convert.ToInt32(Timer.TimeDiff.TotalSeconds));
            ResetAuction();
            guilds.Clear();
            guildMembers.Clear();
        }

        /// <summary>
        /// Server time expressed as a Timer timestamp, derived from SvrNow.
        /// </summary>
        public int SvrTimeStamp
        {
            get
            {
                return Timer.ToTimestamp(SvrNow);
            }
        }

        /// <summary>
        /// Applies the offset measured at login to the local clock. Before EnterGameOK the offset
        /// is zero, and this returns local time.
        /// </summary>
        public DateTime SvrNow
        {
            get
            {
                return DateTime.Now + tsDiff;
            }
        }

        void OnRoleQuestMgr(JsonData prot)
        {
            mainRole.questMgr = new QuestMgr();
            mainRole.questMgr.FromJsonData(prot["data"]);
        }
        void OnQuestData(JsonData prot)
        {
            Quest newQuest = new Quest();
            newQuest.FromJsonData(prot["data"]);
            mainRole.questMgr.ReplaceData(newQuest);
        }
        void OnRoleClothMgr(JsonData prot)
        {
            mainRole.clothMgr = new RoleObjDataMgr<RoleCloth>();
            mainRole.clothMgr.FromJsonData(prot["data"]);
        }
        void OnRoleCloth(JsonData prot)
        {
            RoleCloth newCloth = new RoleCloth();
            newCloth.FromJsonData(prot["data"]);
            if (mainRole != null)
            {
                mainRole.clothMgr.ReplaceData(newCloth);
            }
        }

        void OnRoleBadgeMgr(JsonData prot)
        {
            mainRole.badgeMgr = new RoleObjDataMgr<Badge>();
            mainRole.badgeMgr.FromJsonData(prot["data"]);
        }
        void OnRoleBadge(JsonData prot)
        {
            Badge badge = new Badge();
            badge.FromJsonData(prot["data"]);
            mainRole.badgeMgr.ReplaceData(badge);
        }

        /// <summary>
        /// Medal updates that arrive before the MedalMgr list are ignored rather than stored.
        /// </summary>
        void OnRoleMedal(JsonData prot)
        {
            if (mainRole.medalMgr != null)
            {
                Medal data = new Medal();
                data.FromJsonData(prot["data"]);
                mainRole.medalMgr.ReplaceData(data);
            }
        }

        void OnRoleMedalMgr(JsonData prot)
        {
                mainRole.medalMgr = new RoleObjDataMgr<Medal>();
                mainRole.medalMgr.FromJsonData(prot["data"]);
        }

        void OnRoleFameMgr(JsonData prot)
        {
            mainRole.fameMgr = new RoleObjDataMgr<Fame>();
            mainRole.fameMgr.FromJsonData(prot["data"]);
        }

        void OnRoleFame(JsonData prot)
        {
            var data = new Fame();
            data.FromJsonData(prot["data"]);
            mainRole.fameMgr.ReplaceData(data);
        }

        void OnRoleLihuiMgr(JsonData prot)
        {
            mainRole.lihuiMgr = new RoleObjDataMgr<RoleLihui>();
            mainRole.lihuiMgr.FromJsonData(prot["data"]);
        }

        void OnRoleLihui(JsonData prot)
        {
            RoleLihui newLihui = new RoleLihui();
            newLihui.FromJsonData(prot["data"]);
            if (mainRole != null)
                mainRole.lihuiMgr.ReplaceData(newLihui);
        }

        void OnLihuiData(JsonData prot)
        {
            WorldProxy.instance.mainRole.lihui.FromJsonData(prot["data"]);
        }

        void OnRoleToday(JsonData prot)
        {
            RoleToday today = new RoleToday();
            today.FromJsonData(prot["data"]);
            if (mainRole != null)
                WorldProxy.instance.mainRole.today = today;
        }

        /// <summary>
        /// Creates the PvP data object only once and reloads it in place afterwards, so references
        /// to it stay valid across updates.
        /// </summary>
        void OnPvpData(JsonData prot)
        {
            if (WorldProxy.instance.mainRole.pvpData == null)
                WorldProxy.instance.mainRole.pvpData = new RolePvpData();
            WorldProxy.instance.mainRole.pvpData.FromJsonData(prot["data"]);
        }

        void OnRoleTieZhi(JsonData prot)
        {
            RoleCookie data = new RoleCookie();
            data.FromJsonData(prot["data"]);
            if (mainRole != null)
            {
                mainRole.cookieMgr.ReplaceData(data);
            }
        }

        void OnTieZhiMgr(JsonData prot)
        {
            mainRole.cookieMgr = new RoleObjDataMgr<RoleCookie>();
            mainRole.cookieMgr.FromJsonData(prot["data"]);
        }

        void OnRolePvpQuest(JsonData prot)
        {
            PvpQuest data = new PvpQuest();
            data.FromJsonData(prot["data"]);
            if (mainRole != null)
            {
                mainRole.pvpQuestMgr.ReplaceData(data);
            }
        }

        void OnPvpQuestMgr(JsonData prot)
        {
            mainRole.pvpQuestMgr = new PvpQuestMgr();
            mainRole.pvpQuestMgr.FromJsonData(prot["data"]);
        }

        void OnRoleMailMgr(JsonData prot)
        {
            mainRole.mailMgr = new MailMgr();
            mainRole.mailMgr.FromJsonData(prot["data"]);
        }

        /// <summary>
        /// The team manager receives the pet manager present at this moment, before parsing, so
        /// team entries can refer to the role's pets. If RolePets arrives later, this team manager
        /// keeps the old pet manager.
        /// </summary>
        void OnRoleTeamMgr(JsonData prot)
        {
            mainRole.teamMgr = new TeamMgr();
            mainRole.teamMgr.petMgr = mainRole.petMgr;
            mainRole.teamMgr.FromJsonData(prot["data"]);
        }

        void OnRolePets(JsonData prot)
        {
            mainRole.petMgr = new PetMgr();
            mainRole.petMgr.FromJsonData(prot["data"]);
        }

        void OnRoleItems(JsonData prot)
        {
            mainRole.itemMgr = new ItemMgr();
            mainRole.itemMgr.FromJsonData(prot["data"]);
        }

        /// <summary>
        /// Drops chat from blacklisted senders. World and GM lines go into their history list,
        /// trimmed from the oldest so at most MaxChatHis lines remain (default 32, so a 33rd line
        /// removes the first); a notice is shown if chat is enabled, and the chat dialog is updated
        /// if open. Whispers go through the whisper manager and light the new-chat indicator.
        /// </summary>
        void OnChat(JsonData proto)
        {
            var chatLine = new ProtocolChat();
            chatLine.FromJsonData(proto);
            if (mainRole.blacklist.FindById(chatLine.sender.serial) != null)
            {
                if (UnityEngine.Application.isEditor)
                    Debug.Log("sender in blacklist." + chatLine.sender.name);
                return;
            }
            if (chatLine.channel == EChannel.GM || chatLine.channel == EChannel.World)
            {
                int hisIdx = (chatLine.channel == EChannel.GM) ? 1:0;
                mainRole.chatHistory[hisIdx].Add(chatLine);
                while (mainRole.chatHistory[hisIdx].Count > ConstVal.GetVal("MaxChatHis", 32))
                {
                    mainRole.chatHistory[hisIdx].RemoveAt(0);
                }

                if (GameSetting.enableChat)
                {
                    UINotice.ShowNotice(chatLine.sender.name + ": " + chatLine.content);
                }
                if (DlgChat.cs != null)
                    DlgChat.cs.OnChatPublic(chatLine);

            }//public channle
            else if (chatLine.channel == EChannel.Whisper && mainRole.whisperMgr!=null)
            {
                WhisperData wd = mainRole.whisperMgr.OnChat(chatLine);
                if (DlgChat.cs != null && wd != null)
                {
                    DlgChat.cs.OnChatPrivate(wd, chatLine);
                }
                UINotice.cs.goNewChat.SetActive(true);
            }
        }

        void OnJson(JsonData proto)
        {

        }

        void OnMapObjIn(JsonData proto)
        {
            curMap.OnMapObjIn(proto);
        }

        void OnRoleMoveCtrlBy(JsonData proto)
        {
            mainRole.moveCtrlBy = (EMoveCtrlBy)(int)proto["num"];
        }

        void OnEntityLeaveMap(JsonData proto)
        {
            curMap.OnEntityLeaveMap(proto);
        }

        void OnMapNpcData(JsonData proto)
        {
            curMap.OnMapNpcData(proto);
        }

        void OnRoleStateChanged(JsonData proto)
        {
            curMap.OnRoleStateChanged(proto);
        }


        /// <summary>
        /// Clears only per-session state. Cached role cards, pet shows, guilds, auctions and arena
        /// or activity records survive until they are overwritten or, for auctions and guilds,
        /// reset by the next EnterGameOK.
        /// </summary>
        void OnDisconnect(JsonData json)
        {
            curMap = null;
            mainRoleSerial = 0;
            mainRole = null;
            curFight = null;
            fightAdapter.curFight = null;
            myRecordList = null;
            toplistCur = null;
            toplistLast = null;

            log("OnDisconnect");
        }

        void OnEntityMove(JsonData proto)
        {
            curMap.OnEntityMove(proto);
        }

        /// <summary>
        /// A full map payload replaces the current map through CreateMapRun. Entity protocols such
        /// as EnterMap and EntityMove then act on this new map.
        /// </summary>
        void OnMapSaveData(JsonData proto)
        {
            MapData mapData = new MapData();
            mapData.FromJsonData((JsonData)proto["map"]);
            CreateMapRun(mapData);
        }

        void OnRoleFollowPets(JsonData proto)
        {
            curMap.OnRoleFollowPets(proto);
        }

        /// <summary>
        /// Roles matching the main role's id reuse the existing mainRole object; any other id
        /// creates a new RoleProxy in the current map. Errors are logged and the packet is skipped,
        /// including the NullReferenceException raised when mainRole does not exist yet.
        /// </summary>
        void OnRoleEnterMap(JsonData proto)
        {
            EntityIdData newId = new EntityIdData();
            newId.FromJsonData(proto["id"]);
            try
            {
                if (newId == mainRole.id)
                {
                    mainRole.Create(proto, curMap);
                    mainRole.stateInMap = (int)proto["st"];

                    mainRole.BackupBaseData();
                }
                else
                {
                    RoleProxy newRole = new RoleProxy();
                    newRole.Create(proto, curMap);
                    newRole.stateInMap = (int)proto["st"];
                }
            }
            catch (System.Exception ex)
            {
                logError(ex.Message);
            }
        }

        /// <summary>
        /// Ignored before login. Otherwise it attaches the new fight to the adapter, works out
        /// which side the main role watches from, and, for fightType 0, records the pet of the
        /// fighter returned by GetUpFighter(0) in pet history. Any tap-to-move walk is stopped.
        /// </summary>
        void OnFightStart(JsonData proto)
        {
            if (mainRole == null)
                return;
            curFight = new FightProxy();
            fightAdapter.curFight = curFight;
            curFight.FromJsonData(proto);            
            curFight.CalcMonitorFightPos(mainRole.id.serial);
            if (curFight.fightType == 0 && mainRole.petHistoryMgr!=null)
            {
                var upFighter = curFight.GetUpFighter(0);
                if (upFighter != null && upFighter.curPet != null)
                {
                    mainRole.petHistoryMgr.MeetPet(upFighter.curPet.info);
                }
            }
            mainRole.StopMoveToTapGrid();
        }
        /// <summary>
        /// Reloads both teams, sides 0 and 1, from "team0" and "team1", clearing each pet list
        /// first so pets from the earlier payload do not remain.
        /// </summary>
        void OnPvpFightTeamData(JsonData proto)
        {
            if (mainRole == null)
                return;
            if (curFight == null)
            {
                UnityEngine.Debug.LogError("InvalidPvpFightTeamData");
                return;
            }
            for (int i = 0; i < 2; i++)
            {
                FightTeam ft = curFight.GetFighterAt(i).team;
                ft.pets.Clear();
                ft.FromJsonData((JsonData)proto["team" + i]);
            }
        }
        /// <summary>
        /// Parse errors only go to the Unity console, and fightRecord may already hold the new,
        /// partly parsed proxy.
        /// </summary>
        public void OnPlayFightRecord(JsonData proto)
        {
            try
            {
                if (mainRole == null)
                    return;

                fightRecord = new FightRecordProxy();
                fightRecord.Parse(proto);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                Debug.Log(ex.StackTrace);
            }
        }

        /// <summary>
        /// Stores the server's current PvP mode and its description in static fields of the PvP
        /// dialog.
        /// </summary>
        public void OnNowPvpMode(JsonData proto)
        {
            UnityEngine.Debug.Log(proto.ToJson());
            DlgPvp.svrPvpMode = (int)proto["mode"];
            DlgPvp.modeDesc = (string)proto["desc"];
        }
        #endregion //player protocols

        public void SendMessageToServer(string cmd, string cmdParam)
        {
            JsonData data = new JsonData();
            data["message"] = cmdParam;
            SendDataToServer(cmd, data);
        }

        /// <summary>
        /// The convenience overloads wrap one named value into a new JsonData and pass it to the
        /// signing overload.
        /// </summary>
        public void SendDataToServer(string cmd, string paramName, int param)
        {
            JsonData data = new JsonData();
            data[paramName] = param;
            SendDataToServer(cmd, data);
        }

        public void SendDataToServer(string cmd, string paramName, string param)
        {
            JsonData data = new JsonData();
            data[paramName] = param;
            SendDataToServer(cmd, data);
        }

        /// <summary>
        /// Stamps the message with proto, a UTC tick and rnd derived from the role serial plus the
        /// counter. The sign field is set to a fixed text, the payload is serialized, and then sign
        /// is replaced by an MD5 of the role serial, a constant, that serialized text and the
        /// counter padded to seven digits; for example, counter 42 is written as 0000042. The
        /// hashed text, which is also what the editor logs, still holds the fixed sign text.
        /// </summary>
        public void SendDataToServer(string cmd, JsonData pro)
        {
            // A null payload becomes an empty object, so callers can send a bare command.
            if (pro == null)
            {
                pro = new JsonData();
            }
            ++PkgIdx;
            pro["proto"] = cmd;
            pro["tick"] = DateTime.UtcNow.ToBinary();
            pro["rnd"] = Cryption.GenVersionSign(mainRoleSerial + PkgIdx);
            pro["sign"] = "signed";
            string json = pro.ToJson();
            pro["sign"] = Cryption.getMd5Hash(mainRoleSerial.ToString() + "<SIGN_SALT>" + json + PkgIdx.ToString("D7"));
            if (UnityEngine.Application.isEditor && cmd != "Ping")
                log("send: " + json);

            tcpConn.SendJson(pro);
        }

        /// <summary>
        /// Wraps arbitrary JSON under a "json" field and sends it as the Json command, with the
        /// usual stamping.
        /// </summary>
        public void SendJsonToServer(JsonData jData)
        {
            JsonData data = new JsonData();
            data["json"] = jData;
            SendDataToServer("Json", data);
        }

        /// <summary>
        /// Does nothing outside a fight. Otherwise it sends the action together with the fight id
        /// and the side the main role is watching from, as set by OnFightStart.
        /// </summary>
        public void SetFightAction(FightAction fa)
        {
            if (curFight == null)
                return;

            JsonData prot = new JsonData();
            prot["fight"] = curFight.fightId;
            prot["act"] = fa.ToJsonData();
            prot["pos"] = curFight.monitorFightSide;
            SendDataToServer("FightAction", prot);
        }

        /// <summary>
        /// The incoming request payload is not read. The reply is a full serialization of the
        /// role's item and pet managers.
        /// </summary>
        public void ReportMyItemMgr(JsonData protIn)
        {
            JsonData prot = new JsonData();
            prot["items"] = mainRole.itemMgr.ToJsonData();
            prot["pets"] = mainRole.petMgr.ToJsonData();
            SendDataToServer("MyData", prot);
        }
        #endregion //register protocol.

        /// <summary>
        /// Entry point for each received packet. High-frequency protocols (EntityMove, Step, Ping)
        /// skip debug logging, and every packet is then queued by NotifyMonitor. Any exception,
        /// such as a missing proto field, is logged with the full payload instead of propagating
        /// into the connection's processing loop.
        /// </summary>
        private void CommHander(JsonData json)
        {
            try
            {
                string proto = (string)json["proto"];

                if (proto == "EntityMove" || proto == "Step" || proto == "Ping")
                {
                    //pass
                }
                else if (Application.isEditor && Application.platform == RuntimePlatform.WindowsEditor && SystemInfo.deviceName.ToLower().Contains("dev_box"))
                {
                    log("recv:" + (string)json["proto"] + "\n" + json.ToJson());
                    if (proto == "FightStart")
                    {
                        var filepath = Application.dataPath + "/../fight/" + DateTime.Now.ToString("yyyMMdd_HHmmss") + ".txt";
                        System.IO.File.WriteAllText(filepath, json.ToJson());
                    }
                    else if (proto.Contains("FightRecord"))
                    {
                        var filepath = Application.dataPath + "/../fight/fr" + DateTime.Now.ToString("yyyMMdd_HHmmss") + ".txt";
                        System.IO.File.WriteAllText(filepath, json.ToJson());
                    }
                }
                
                NotifyMonitor(proto, json);              
            }
            catch (System.Exception ex)
            {
                logError("handler message exception:" + ex.Message + "\n"+ ex.StackTrace + "\n" + json.ToJson());
            }
        }

    }
}
