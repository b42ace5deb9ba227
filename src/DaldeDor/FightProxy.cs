/*
 * Restores a battle snapshot from JSON into FightProxy, its participants (FighterOwner) and one
 * FighterProxy per slot, then keeps it current from server protocols that FightAdapter routes.
 * FightProxy.FromJsonData fills personList before fighters, because each fighter finds its owner
 * through GetPerson; each fighter also needs SetFight before its own FromJsonData, since owner
 * lookup, buff lookup and fightType all go through myFight. Buffs live in one buffTable on the
 * fight, and fighters filter it by slot and side. Effect node batches play one at a time, and when
 * none remain the client sends FightNodesPlayed to the server.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using SLua;

namespace DaldeDor
{
    // Sent as "tp"; 0 is left to the NPC, which FighterOwner's comment names first.
    public enum FighterType
    {
        role = 1,
    }

    /// <summary>
    /// Values of FighterProxy.myState besides FightAction.Wait and Change; fight_close_all takes 4,
    /// the first value the code gives no other meaning (it compares with 1, 2 and 3).
    /// </summary>
    public static class FighterState
    {
        public const int fight_close_all = 4;
    }

    /// <summary>
    /// A participant that owns fighters, read from the fight's persons array; it carries its own
    /// item manager and optional portrait data.
    /// </summary>
    public class FighterOwner : Entity
    {
        public FighterType fighterType; //NPC, player
        public RoleLihuiData lihui;

        public FighterOwner()
        {
            
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            // Unlike lihui, tp is read without checking the key first, so every person entry must
            // include it.
            fighterType = (FighterType)(int)jData["tp"];

            if (jData.Keys.Contains("lihui"))
            {
                lihui = new RoleLihuiData();
                lihui.FromJsonData(jData["lihui"]);
            }
            
        }

        public ItemMgr itemMgr = new ItemMgr();

    };

    [CustomLuaClass]
    public class FighterProxy
    {
        public int curTeam;
        public List<FightTeam> teamList = new List<FightTeam>();
        /// <summary>
        /// Indexes teamList directly, so curTeam must be a valid index whenever team is read.
        /// </summary>
        public FightTeam team { get { return teamList[curTeam]; } }
        public int myPos;       //0~1, 2~3
        /// <summary>
        /// Even slots belong to side 0 and odd slots to side 1, so slot 3 is side 1.
        /// </summary>
        public int mySide { get { return myPos % 2; } }

        public FightProxy myFight;

        private FighterOwner owner;
        public FighterOwner GetOwner()
        {
            return owner;
        }
        public void SetOwner(FighterOwner person)
        {
            owner = person;
        }

        public void SetFight(FightProxy fight)
        {
            myFight = fight;
        }

        public void SetPos(int side, int idx)
        {
            // Interleaves the sides. Example: side 1 at index 1 gives slot 1 + 1*2 = 3; myPos / 2
            // gives back the index and myPos % 2 the side.
            myPos = side + idx * 2;
        }

        public bool CanMegaEvo()
        {
            // Requires a pet on the field that allows it and megaEvo still at 0, so a nonzero
            // megaEvo blocks any further mega evolution.
            return curPet != null && curPet.CanMegaEvo() && megaEvo == 0;
        }

        public int myState;
        /// <summary>
        /// Seconds on this fighter's fight and round clocks; they are read from JSON only when
        /// fightType is 2.
        /// </summary>
        public int secFight;
        public int secRound;

        public FightAction act;
        public PetData curPet;
        /// <summary>
        /// A positive value overrides the pet's own maximum HP; zero or less falls back to curPet.
        /// </summary>
        public int maxHp;

        /// <summary>
        /// Stat stage changes, where 0 means unchanged; RefreshTempData fills them from index 0, so
        /// the server list must hold at most 7 entries.
        /// </summary>
        public int[] stat_level = new int[7];
        public int curSpecAttr = 0;  // 0 means the pet's own spec attr

        /// <summary>
        /// When tempAttr is set, attr0 takes its id and attr1 reads 0. tempAttrEx only fills attr1
        /// when the pet has no second attribute and tempAttr is empty.
        /// </summary>
        public string tempAttr = null;
        public string tempAttrEx = null;

        public int GetHpMax()
        {
            if (maxHp > 0)
            {
                return maxHp;
            }
            return curPet.GetHpMax();
        }
        //temp spec attr, slow_start
        public int attr0
        {
            get {
                if (!string.IsNullOrEmpty(tempAttr)){
                    return AttrInfo.Name2Id(tempAttr);
                }
                return curPet.info.attr_i[0]; 
            }
        }
        public int attr1 { 
            get {
                if (!string.IsNullOrEmpty(tempAttr)){
                    return 0;
                }
                if(curPet.info.attr_i[1] == 0 && !string.IsNullOrEmpty(tempAttrEx))
                {
                    return AttrInfo.Name2Id(tempAttrEx);
                }
                return curPet.info.attr_i[1]; 
            } 
        }

        public int megaEvo = 0;
        public int zSkill;

        /// <summary>
        /// Uses the pet's own info unless buff 94 applies to this fighter; then the buff's look_ID
        /// picks which PetInfo to show.
        /// </summary>
        public PetInfo lookInfo
        {
            get
            {
                PetInfo look_info = curPet.info;
                BuffData buff = GetBuff(94);
                if (buff != null)
                {
                    int lookId = buff.propMgr.GetPropInt("look_ID");
                    look_info = PetInfo.GetInfo(lookId);
                }
                return look_info;
            }
        }

        public string GetAtlasPrefix(string face)
        {
            int look_id = curPet.id;
            int look_idex = curPet.idex;
            int look_sg = curPet.sg;
            int sex = curPet.sex;
            BuffData buff = GetBuff(94);
            if(buff != null)
            {
                int lookId = buff.propMgr.GetPropInt("look_ID");
                // look_ID packs id and index as id*100 + index; for example 2503 gives look_id 25
                // and look_idex 3.
                look_id = lookId / 100;
                look_idex = lookId % 100;
                look_sg = buff.propMgr.GetPropInt("look_sg");
                sex =  buff.propMgr.GetPropInt("look_sex");
            }

            string strFriend = PetVisualData.GetAtlasPrefix(look_id, look_idex, look_sg) + face;
            // Only a sex of 0 can add the "_f" suffix, and only when that species has sex_diff
            // above 0.
            if (sex == 0) //native gender
            {
                if (PetInfo.GetInfo(look_id, look_idex).sex_diff > 0)
                {
                    strFriend += "_f";
                }
            }
            return strFriend;
        }

        /// <summary>
        /// A positive curSpecAttr overrides the pet's own tx; 0 falls back to it.
        /// </summary>
        public int GetCurSpecAttr() { if (curSpecAttr > 0) { return curSpecAttr; } return curPet.tx; }
        public string CurSpecAttrName { get { return SpecAttrInfo.GetInfo(GetCurSpecAttr()).GetName(); } }

        /// <summary>
        /// The look_name of buff 94 takes priority over the pet's name; with neither, the result is
        /// an empty string.
        /// </summary>
        public string GetName()
        {
            string rst = string.Empty;
            if (curPet != null)
            {
                rst = curPet.GetName();
            }
            BuffData buff = GetBuff(94);
            if (buff != null)
            {
                rst = buff.propMgr.GetProp("look_name");
            }
            return rst;
        }

        // buff1 - buff 6
        public bool HasBuff1_6()
        {
            // Checks each buff id from 1 through BUFF_sp inclusive and stops at the first one that
            // applies to this fighter.
            for (int i = 1; i <= (int)BuffInfo.ENUM_BUFF.BUFF_sp; ++i)
            {
                if (HasBuff(i))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasBuff(int buffId)
        {
            return GetBuff(buffId) != null;
        }

        /// <summary>
        /// A buff applies when it sits on this slot, targets the whole field, or is enemy-type with
        /// its slot on this fighter's side. Example: an enemy-type buff at slot 3 counts for the
        /// fighters at slots 1 and 3.
        /// </summary>
        public bool BuffValid(BuffData bf)
        {
            if (bf.pos == myPos)
            {
                return true;
            }
            if (BuffInfo.GetInfo(bf.buffId).target_type == (int)BuffInfo.TargetType.whole)
            {
                return true;
            }
            if (BuffInfo.GetInfo(bf.buffId).target_type == (int)BuffInfo.TargetType.enemy &&
                bf.pos % 2 == mySide)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first matching buff in buffTable order. Because that table holds the JSON
        /// list reversed, the last applicable entry the server sent wins.
        /// </summary>
        public BuffData GetBuff(int buffId)
        {
            foreach (BuffData bf in myFight.buffTable)
            {
                if (bf.buffId == buffId)
                {
                    if (BuffValid(bf))
                    {
                        return bf;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Needs SetFight first and myFight.personList already filled; GetOwner stays null when no
        /// person matches owner_type and owner.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            if (Application.isEditor)
            {
                Debug.Log("restore fighterProxy ");
            }
            // Full snapshots send every team plus curTeam. Otherwise one "team" entry is added to
            // teamList, and curTeam keeps its current value.
            if (jsonData.Keys.Contains("teams"))
            {
                Debug.Log("restore fighterProxy teams");
                teamList = GenericJsonable<FightTeam>.Json2Arr(jsonData["teams"]);
                curTeam = (int)jsonData["curTeam"];
                for(int i =0; i<teamList.Count; ++i)
                {
                    if (Application.isEditor)
                    {
                        Debug.Log("team " + i);
                    }
                    for (int j = 0; j < teamList[i].pets.Count; ++j)
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log("pet " + j + "=" + teamList[i].pets[j].guid);
                        }
                    }
                }
            }
            else
            {
                if (Application.isEditor)
                {
                    Debug.Log("restore fighterProxy team");
                }
                FightTeam newTeam = new FightTeam();
                newTeam.FromJsonData(jsonData["team"]);
                teamList.Add(newTeam);
            }

            myState = (int)jsonData["state"];
            myPos = (int)jsonData["pos"];

            string strPet = (string)jsonData["pet"];
            FighterType owner_type = (FighterType)(int)jsonData["owner_type"];
            int owner_serial = (int)jsonData["owner"];
            SetOwner(myFight.GetPerson(owner_type, owner_serial));

            // curPet becomes null if the guid is not in the current team.
            curPet = team.Find(strPet);
            Debug.Log("curpet="+strPet);

            RefreshTempData(jsonData["temp"]);

            if (myFight.fightType == 2)
            {
                secFight = (int)jsonData["sf"];
                secRound = (int)jsonData["sr"];
            }
        }

        /// <summary>
        /// Expects the keys stat, spec, attr, attrex and maxHp. Stat slots past the length of the
        /// sent list keep their old values.
        /// </summary>
        public void RefreshTempData(JsonData jsonData)
        {
            JsonData jStat = jsonData["stat"];
            for (int i = 0; i < jStat.Count; ++i)
            {
                stat_level[i] = (int)jStat[i];
            }
            curSpecAttr = (int)jsonData["spec"];
            tempAttr = (string)jsonData["attr"];
            tempAttrEx = (string)jsonData["attrex"];
            maxHp = (int)jsonData["maxHp"];
        }

        public void ChangePet(string newPetGuid)
        {
            if (Application.isEditor)
            {
                Debug.Log("ChangePet to " + newPetGuid);
            }
            // Looks only in the current team, so curTeam must already point at the team holding
            // the new pet.
            curPet = team.Find(newPetGuid);
            if (Application.isEditor)
            {
                Debug.Log("ChangePet to " + newPetGuid + " @team" + curTeam + "," +curPet);
            }
            if(curPet == null)
            {
                if (Application.isEditor)
                {
                    Debug.Log("team" +curTeam + "=" + team.ToJsonData().ToJson());
                }
            }
        }

        /// <summary>
        /// Reports whether anything would be shown as a stat change: any nonzero stat stage, or any
        /// visible buff with an id above BUFF_sp that applies to this fighter.
        /// </summary>
        public bool StatChanged()
        {
            for (int i = 0; i < stat_level.Length; ++i)
            {
                if (stat_level[i] != 0)
                {
                    return true;
                }
            }
            foreach (BuffData bd in myFight.buffTable)
            {
                if (bd.buffId > (int)BuffInfo.ENUM_BUFF.BUFF_sp && BuffValid(bd) &&
                    BuffInfo.GetInfo(bd.buffId).visible > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [CustomLuaClass]
    public class FightProxy
    {
        public string fightId;
        public int fightType;
        public string music;
        /// <summary>
        /// Starts at -1, which is neither side 0 nor side 1.
        /// </summary>
        public int winnerSide = -1;
        public int round;
        public string state;
        /// <summary>
        /// Milliseconds accumulated by OnUpdate since the value was last set.
        /// </summary>
        public int stateMs;

        public BattleFieldData field = new BattleFieldData();   //服务器
        public PropMgr propMgr = new PropMgr();

        public List<FighterProxy> fighters = new List<FighterProxy>();

        public List<FighterOwner> personList = new List<FighterOwner>();
        public List<string> fightreports = new List<string>();

        public int maxFighter { get { return propMgr.GetPropInt("vs"); } }
        public int npcId { get { return propMgr.GetPropInt("npc"); } }

        public string GetSideTimeStr(int side)
        {
            int downSeconds = GetFighterAt(side).secFight;
            // Formats a countdown as MM:SS. Example: 125 seconds gives "02:05"; the minutes can
            // grow past two digits. The side is used as a slot number, so this reads the fighter
            // at slot 0 or 1.
            return (downSeconds / 60).ToString("D2") + ":" + (downSeconds % 60).ToString("D2");
        }

        public string GetSideRoundTimeStr(int side)
        {
            int downSeconds = GetFighterAt(side).secRound;
            return (downSeconds / 60).ToString("D2") + ":" + (downSeconds % 60).ToString("D2");
        }

        /// <summary>
        /// A person matches only when both the type and the serial are equal, so a role and an NPC
        /// can share a serial.
        /// </summary>
        public FighterOwner GetPerson(FighterType pType, int pSerial)
        {
            foreach (FighterOwner p in personList)
            {
                if (p.fighterType == pType && p.id.serial == pSerial)
                {
                    return p;
                }
            }
            return null;
        }

        public FighterProxy GetFighterAt(int pos)
        {
            foreach (FighterProxy f in fighters)
            {
                if (f.myPos == pos)
                {
                    return f;
                }
            }
            return null;
        }

        public int monitorFightSide;     //down side
        public int enemyFightSide;     //up side
        public FighterProxy myFighter;

        /// <summary>
        /// Both checks are false while myFighter is null, for example when no fighter belongs to
        /// the main role.
        /// </summary>
        public bool MyFighterWaitAction() { return myFighter != null && myFighter.myState == FightAction.Wait; }
        public bool MyFighterWaitSelPet() { return myFighter != null && myFighter.myState == FightAction.Change; }

        public void OnUpdate( int deltaMs) {
            stateMs += deltaMs;
        }

        /// <summary>
        /// Order matters: persons before fighters, because fighters look up owners, and buffs last.
        /// Each fighter's owner is used without a null check, so every fighter needs a matching
        /// person.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            fightId = (string)jsonData["fid"];
            fightType = (int)jsonData["type"];
            field.FromJsonData(jsonData["field"]);
            propMgr.FromJsonData(jsonData["propMgr"]);

            round = (int)jsonData["round"];
            state = (string)jsonData["state"];

            JsonData jPersons = jsonData["persons"];
            for (int i = 0; i < jPersons.Count; ++i )
            {
                FighterOwner newPerson = new FighterOwner();
                newPerson.FromJsonData(jPersons[i]);
                personList.Add(newPerson);
            }
            JsonData jFighters = jsonData["fighters"];
            for (int i = 0; i < jFighters.Count; ++i)
            {
                FighterProxy newFighter = new FighterProxy();
                newFighter.SetFight(this);
				newFighter.FromJsonData(jFighters[i]);
                fighters.Add(newFighter);

                // If several fighters belong to the main role, the last one in the list becomes
                // myFighter.
                if(newFighter.GetOwner().id == WorldProxy.instance.mainRole.id)
                {
                    myFighter = newFighter;
                }
            }

            RefreshBuffList(jsonData);
        }

        public List<BuffData> buffTable = new List<BuffData>();
        public void RefreshBuffList(JsonData jsonData)
        {
            buffTable.Clear();
            JsonData jBuffTable = jsonData["buff"];
            for (int i = 0; i < jBuffTable.Count; ++i)
            {
                BuffData newBuffData = new BuffData();
                newBuffData.FromJsonData(jBuffTable[i]);
                // Inserting at the front reverses the server order. For example [A,B,C] is stored
                // as [C,B,A], so the buff lookups return the latest-listed match.
                buffTable.Insert(0, newBuffData);
            }
        }

        public void RefreshTempData(JsonData json)
        {            
            foreach (FighterProxy f in fighters)
            {
                // Keys are slot numbers as strings, such as "2", and every fighter's slot must be
                // present.
                f.RefreshTempData(json[f.myPos.ToString()]);
            }
        }

        /// <summary>
        /// Errors from parsing or from FromJsonData are logged and not rethrown; fields filled
        /// before the error keep their values.
        /// </summary>
        public void FromString(string jsonStr)
        {
            try
            {
                JsonData jsonData = LitJson.JsonMapper.ToObject(jsonStr);
                FromJsonData(jsonData);
            }catch(Exception e)
            {
                Debug.Log(jsonStr);
                WorldProxy.instance.log(e.Message);
            }
        }

        /// <summary>
        /// Reads the down-side fighter at index 0, which must exist.
        /// </summary>
        public int myFighterState { get { return GetDownFighter(0).myState; } }

        public BuffData FindBuff(int bfId, int pos)
        {
            foreach (BuffData bf in buffTable)
            {
                if (bf.buffId == bfId && bf.pos == pos)
                {
                    return bf;
                }
            }
            return null;
        }

        public int GetWeather()
        {
            foreach (BuffData bf in buffTable)
            {
                if (bf.buffId >= (int)FightSkill.EffectType.weather_overcast &&
                    bf.buffId <= (int)FightSkill.EffectType.weather_clear)
                {
                    // Maps the weather buff range to a 1-based number. Example: weather_overcast
                    // itself gives 1, and weather_overcast+2 gives 3. With no weather buff it
                    // returns the NONE value.
                    return bf.buffId - (int)FightSkill.EffectType.weather_overcast + 1;
                }
            }
            return (int)BuffInfo.ENUM_WEATHER.BUFF_WEATHER_NONE;
        }
        public float nodeTimeBegin;

        public List<FightVisualEffectNode> nodesToPlay;
        public FVENodeMgr nodeMgr = new FVENodeMgr();
        /// <summary>
        /// Takes the oldest queued batch into nodesToPlay and stamps its start time. With nothing
        /// queued it hands off to AllNodesPlayed.
        /// </summary>
        public void PlayNodes()
        {
            if(nodeMgr.nodes.Count > 0)
            {
                nodeTimeBegin = UnityEngine.Time.time;
                nodesToPlay = nodeMgr.nodes[0];
                nodeMgr.nodes.RemoveAt(0);
            }
            else
            {
                AllNodesPlayed();
            }
        }

        /// <summary>
        /// Goes back to PlayNodes while nodeMgr.Count is positive; otherwise it tells the server,
        /// by fight id, that this client finished playing.
        /// </summary>
        public void AllNodesPlayed()
        {
            if (nodeMgr.Count > 0)
            {
                PlayNodes();
            }
            else
                {
                    JsonData sendData = new JsonData();
                    sendData["fight"] = fightId;
                    WorldProxy.instance.SendDataToServer("FightNodesPlayed", sendData);
                }
        }

        /// <summary>
        /// Defaults to side 0 at the bottom and side 1 at the top. If the main role owns a fighter,
        /// that fighter's side goes to the bottom; for example slot 3 gives monitor side 1 and
        /// enemy side 0.
        /// </summary>
        public void CalcMonitorFightPos(int mainRoleSerial)
        {
            monitorFightSide = 0;
            enemyFightSide = 1;

            foreach (FighterProxy t in fighters)
            {
                if (t.GetOwner().fighterType == FighterType.role && t.GetOwner().id.serial == mainRoleSerial)
                {
                    monitorFightSide = t.mySide;
                    enemyFightSide = 1 - monitorFightSide;
                    break;
                }
            }
        }

        /// <summary>
        /// idx is the slot's index within its side. Example: with monitor side 1, idx 1 finds slot
        /// 3.
        /// </summary>
        public FighterProxy GetDownFighter(int idx) {
            foreach (FighterProxy t in fighters)
            {
                if(t.mySide == monitorFightSide && t.myPos/2 == idx)
                {
                    return t;
                }
            }
            return null;
        }
        public FighterProxy GetUpFighter(int idx)
        {
            foreach (FighterProxy t in fighters)
            {
                if (t.myPos % 2 != monitorFightSide && t.myPos / 2 == idx)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies each incoming pet, by guid, into the matching slot of every fighter's current
        /// team, then rebuilds the buff table from the same message.
        /// </summary>
        public void RefreshPetsAndBuff(JsonData json)
        {
            Debug.LogWarning("RefreshPetsAndBuff");
            JsonData ary = json["pets"];
            for(int i=0; i < ary.Count; ++i)
            {
                PetData pet = new PetData();
                pet.FromJsonData(ary[i]);
                foreach(FighterProxy f in fighters) {
                    // Only slots 0 to 5 of each fighter's current team are searched.
                    for(int t=0; t<6; ++t)
                    {
                        PetData p2 = f.team.GetByIdx(t);
                        if(p2 != null && p2.guid == pet.guid)
                        {
                            p2.CloneFrom(pet);
                        }
                    }
                }
            }

            RefreshBuffList(json);
        }

        public List<PetData> petsToRefresh;
        /// <summary>
        /// petsToRefresh must be set first; OnFightRefreshPets assigns it right before calling
        /// this.
        /// </summary>
        public void RefreshPetsOnNodesEnd()
        {
            foreach (PetData pet in petsToRefresh)
            {
                foreach (FighterProxy f in fighters)
                {
                    for (int t = 0; t < 6; ++t)
                    {
                        PetData p2 = f.team.GetByIdx(t);
                        if (p2 != null && p2.guid == pet.guid)
                        {
                            p2.CloneFrom(pet);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Routes server fight messages, by their "proto" field, to updates of one FightProxy; any
    /// other proto value is ignored.
    /// </summary>
    public class FightAdapter
    {
        public FightProxy curFight;

        public FightAdapter(FightProxy f)
        {
            curFight = f;
        }

        public void OnFightProtocol(JsonData json)
        {
            string proto = (string)json["proto"];
            if (proto == "FightRoundBegin")
            {
                OnFightRoundBegin(json);
            }
            else if (proto == "FightNodes")
            {
                OnFightNodes(json);
            }
            else if (proto == "FightRefreshPets")
            {
                OnFightRefreshPets(json);
            }
            else if (proto == "FighterStateChanged")
            {
                OnFighterState(json);
            }
            else if (proto == "FightEnd")
            {
                OnFightEnd(json);
            }
        }

        void OnFightEnd(JsonData proto)
        {
            curFight.state = "End";
        }

        void OnFightRoundBegin(JsonData proto)
        {
            curFight.round = (int)proto["num"];
        }

        void OnFightNodes(JsonData proto)
        {
            // Clears the queue before loading so no batch left from the previous message plays.
            curFight.nodeMgr.Clear();
            curFight.nodeMgr.FromJsonData(proto["nodes"]);
            curFight.PlayNodes();
        }

        void OnFightRefreshPets(JsonData proto)
        {
            // Builds a fresh list for each message, then rebuilds the buffs and copies the pets in
            // the same call.
            curFight.petsToRefresh = new List<PetData>();
            for (int i = 0; i < proto["pets"].Count; ++i)
            {
                PetData pet = new PetData();
                pet.FromJsonData(proto["pets"][i]);
                curFight.petsToRefresh.Add(pet);
            }

            curFight.RefreshBuffList(proto);
            curFight.RefreshPetsOnNodesEnd();
        }

        void OnFighterState(JsonData proto)
        {
            // State updates are dropped when no fighter belongs to the main role.
            if (curFight.myFighter != null)
            {
                curFight.myFighter.myState = (int)proto["num"];
            }
        }
    }
}
