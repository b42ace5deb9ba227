/*
 * Stores, per role and NPC id, how many times the NPC was beaten or interacted with and when (dt).
 * Npc_History carries that count through JSON key "t" and SQL. It also reads the NPC's static base
 * and fight info for names and challenge cooldowns. NpcHistoryMgr creates or bumps these records
 * and derives elapsed minutes and cooldown checks from dt. Interactions and wins share one record,
 * so either one resets the other's timer and raises the count.
 */
using System;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    public class Npc_History : RoleObjData
    {
        public int times;
        public Npc_History()
        {

        }

        public override bool ValidTest()
        {
            // A record is valid only while static base info exists for its NPC id. GetNpcName
            // relies on that lookup succeeding.
            return NpcBaseInfo.GetInfo(id) != null;
        }

        public bool HasFightInfo()
        {
            return NpcFightInfo.GetInfo(id) != null;
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            times = (int)jData["t"];
        }
        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            jData["t"] = times;
            return jData;
        }

        public override string GetSqlInsert()
        {
            return base.GetSqlInsert() + ",t=" + times.ToString();
        }

        public override string GetSqlUpdate()
        {
            // Updates only dt and the count, keyed by both uid and NPC id.
            return string.Format("update {0} set dt={1},t={2} where uid={3} and id={4}",
                GetTableName(), dt, times, uid, id);
        }

        public string GetNpcName()
        {            
            return NpcBaseInfo.GetInfo(id).GetName();
        }

        /// <summary>
        /// Empty when the NPC has no fight info or its map_id is not positive.
        /// </summary>
        public string GetMapName()
        {
            NpcFightInfo fInfo = NpcFightInfo.GetInfo(id);
            if (fInfo != null)
            {
                int mapId = fInfo.map_id;
                if (mapId > 0)
                {
                    return MapInfo.GetInfo(mapId).GetName();
                }
            }
            return string.Empty;
        }

        public int MinutesToNextChallenge()
        {
            NpcFightInfo fInfo = NpcFightInfo.GetInfo(id);
            if (fInfo != null)
            {
                // Elapsed time is rounded up to whole minutes by adding 59 seconds: 61 seconds
                // gives 2 minutes, so a cd of 30 leaves 28. The result goes negative once the
                // cooldown has passed, and it is 65535 when there is no fight info.
                return fInfo.cd - (Timer.TimestampNow() + 59 - dt) / 60;
            }
            return UInt16.MaxValue;
        }

        public int CooldownMinutes()
        {
            NpcFightInfo fInfo = NpcFightInfo.GetInfo(id);
            if (fInfo != null)
            {
                return fInfo.cd;
            }
            return 0;
        }
    }

    public class NpcHistoryMgr : RoleObjDataMgr<Npc_History>
    {
        /// <summary>
        /// True for any stored record, even one reset by ClearNpc.
        /// </summary>
        public bool HaveWin(int npcId)
        {
            return table.ContainsKey(npcId);
        }
        public int WinTimes(int npcId)
        {
            Npc_History data = FindById(npcId);
            if (data == null)
            {
                return 0;
            }
            return data.times;
        }
        public int SinceLastWin(int npcId)
        {
            Npc_History data = FindById(npcId);
            if (data == null)
            {
                return -1;
            }
            // Same round-up as MinutesToNextChallenge; -1 means there is no record at all.
            return (Timer.TimestampNow() + 59 - data.dt) / 60;
        }

        public int SinceLastInteractive(int npcId)
        {
            return SinceLastWin(npcId);
        }

        public void RecordInteractive(int npcId)
        {
            WinNpc(npcId);
        }

        /// <summary>
        /// Uses the base info's cd, not the fight cd. It gives 0 for an NPC never met and goes
        /// negative once the cooldown is over; cd 10 with the last interaction 5 minutes ago gives
        /// 5.
        /// </summary>
        public int MinutesToNextInteractive(int npcId)
        {
            int last = SinceLastInteractive(npcId);
            if (last < 0) { return 0; }
            return (NpcBaseInfo.GetInfo(npcId).cd - last);
        }
        public bool CanInteractive(int npcId)
        {
            int last = SinceLastInteractive(npcId);
            if (last < 0 || last >= NpcBaseInfo.GetInfo(npcId).cd)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The first call creates a record with count 1; later calls restamp dt, increment the
        /// count and update it.
        /// </summary>
        public void WinNpc(int npcId)
        {
            Npc_History data = FindById(npcId);
            if (data == null)
            {
                data = new Npc_History();
                data.id = npcId;
                data.dt = Timer.TimestampNow();
                data.times = 1;
                AddData(data);
            }
            else
            {
                data.dt = Timer.TimestampNow();
                data.times++;
                UpdateData(data);
            }
        }
        /// <summary>
        /// The record and its count stay, but dt becomes 0, so the elapsed minutes become huge and
        /// CanInteractive returns true at once.
        /// </summary>
        public void ClearNpc(int npcId)
        {
            Npc_History data = FindById(npcId);
            if (data != null)
            {
                data.dt = 0;
                UpdateData(data);
            }
        }
    }
}
