/*
 * Models a role's PvP progress and the PvP shop. RolePvpData holds counters and twelve SlotData
 * box slots grouped four per mode (index 4*mode+i); PackSlot serializes them into the slot string
 * before every SQL insert or update and before ToJsonData, and UnpackSlot restores them after
 * FromJsonData. A slot moves from empty (box 0) to locked (box set, t_open 0) to unlocking (t_open
 * set), and its timings come from the box's h hours. PvpShopItemInfo rows are grouped by column in
 * Init and feed GetLvShop, which draws one weighted item per column into a PvpShop.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace DaldeDor
{
    public class SlotData : JsonableData
    {
        public int box; // box id. 0=empty
        /// <summary>
        /// Absolute finish time on the Timer.TimestampNow scale; 0 means unlocking has not started.
        /// </summary>
        public int t_open;
        public SlotData() { }
        /// <summary>
        /// Looked up again on every access.
        /// </summary>
        public PvpBoxInfo boxInfo
        {
            get
            {
                return PvpBoxInfo.GetInfo(box);
            }
        }

        ///////////////// JsonableData Impl /////////////////////// {
        public void FromJsonData(LitJson.JsonData json)
        {
            box = (int)json["b"];
            t_open = (int)json["t"];
        }
        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = new LitJson.JsonData()
            {
                ["b"] = (LitJson.JsonData)box,
                ["t"] = (LitJson.JsonData)t_open
            };
            return json;
        }
        ///////////////// JsonableData Impl /////////////////////// }

        public bool CanOpen() { return SecondsToOpen() <= 0; }
        /// <summary>
        /// Unlocking: the remaining time, which goes negative once passed. Locked: the full
        /// duration, e.g. h=3 gives 10800. Empty: int.MaxValue, so CanOpen is false.
        /// </summary>
        public int SecondsToOpen()
        {
            if (t_open > 0)
            {
                return t_open - Timer.TimestampNow();
            }
            else if (box > 0)
            {
                return PvpBoxInfo.GetInfo(box).h * 3600;
            }
            return int.MaxValue;
        }
        /// <summary>
        /// Stays true after the timer runs out, until the slot is reset.
        /// </summary>
        public bool BeUnlocking()
        {
            return box > 0 && t_open > 0;
        }
        /// <summary>
        /// Works only from the locked state and sets the deadline to now plus h*3600; it returns
        /// false for an empty slot or one that has already started.
        /// </summary>
        public bool Unlock()
        {
            if (box > 0 && t_open == 0)
            {
                t_open = Timer.TimestampNow()
                    + PvpBoxInfo.GetInfo(box).h * 3600;
                return true;
            }
            return false;
        }
        /// <summary>
        /// h*36*percent is percent% of h*3600 seconds, e.g. h=3 and percent 50 pull the deadline
        /// 5400 seconds earlier; nothing happens unless the slot is unlocking.
        /// </summary>
        public void DownTimePercent(int percent)
        {
            if (box > 0 && t_open > 0)
            {
                // percent is in [0, 100]
                t_open -= PvpBoxInfo.GetInfo(box).h * 36 * percent;
            }
        }
        /// <summary>
        /// Prices the remaining seconds at the per-hour rate from ConstVal (1000 given as the
        /// fallback argument), rounded by Convert.ToInt32 with a floor of 1. For example, 5400
        /// seconds at 1000 gives 1500. Empty or ready boxes cost 0; a locked box is priced for its
        /// full duration.
        /// </summary>
        public int OpenCost()
        {
            if (box == 0) { return 0; }
            int t = SecondsToOpen();
            if (t <= 0) { return 0; }
            
            float cost = ConstVal.GetVal("OpenBoxCostPerHour", 1000);
            cost /= 3600;
            return Math.Max(1, System.Convert.ToInt32( t * cost ) );
        }
    }
    public class RolePvpData : ISqlData , JsonableData
    {
        public int uid;
        public int lv = 1;
        public int exp;
        /// <summary>
        /// cup, cup1 and cup2 feed ArenaInfo.GetByCups as modes 0, 1 and 2.
        /// </summary>
        public int cup, cup1 = 1000, cup2 = 1000;
        public int star;
        public int t_spec;
        public int team;
        public int win;
        public string slot; // Content: int list
        public int dt; // day last pvp opponent

        /// <summary>
        /// Twelve slots, four per mode; a mode of 3 or more indexes past the end and throws.
        /// </summary>
        public SlotData[] slots = new SlotData[12];

        public RolePvpData() {
            for (int i = 0; i < slots.Length; i++ )
            {
                slots[i] = new SlotData();
            }
        }
        /// <summary>
        /// Calls PackSlot first so that the slot column matches the slots array; uid is argument
        /// {7} and sits in the where clause, and bp is always written as 0.
        /// </summary>
        public string GetSqlUpdate()
        {
            PackSlot();
            return string.Format("update pvp set lv={0},exp={1},bp={2},cup={3},star={4},t_spec={5},slot='{6}',team={8},win={9},cup1={10},cup2={11} where uid={7}", lv, exp, 0/*bp*/, cup, star, t_spec, slot, uid, team, win, cup1, cup2);
        }
        public string GetSqlInsert()
        {
            PackSlot();
            return   string.Format("insert into pvp set lv={0},exp={1},bp={2},cup={3},star={4},t_spec={5},slot='{6}',uid={7},team={8},win={9}", lv, exp, 0/*bp*/, cup, star, t_spec, slot, uid, team, win);
        }
        public string GetSqlDelete()
        {
            return string.Format("delete from pvp where uid={0}", uid);
        }
        // return whether has empty
        public bool HasEmptySlot(int mode)
        {
            for (int i = 0; i < 4; i++)
            {
                if (slots[4 * mode + i].box == 0)
                {
                    return true;
                }
            }
            return false;
        }
        // return false if no empty space
        public bool AddBox(int boxId, int mode)
        {
            for (int i = 0; i < 4; i++)
            {
                if (slots[4 * mode + i].box == 0)
                {
                    slots[4 * mode + i].box = boxId;
                    slots[4 * mode + i].t_open = 0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputed from the cups on every access.
        /// </summary>
        public ArenaInfo arenaInfo { get { return ArenaInfo.GetByCups(cup, 0); } }

        public  ArenaInfo arenaInfo1 { get { return ArenaInfo.GetByCups(cup1, 1); } }

        public ArenaInfo arenaInfo2 { get { return ArenaInfo.GetByCups(cup2, 2); } }

        public int arenaLevel {
            get
            {
                return arenaInfo.arena;
            }
        }

        public int arenaLevel1
        {
            get
            {
                return  arenaInfo1.arena;
            }
        }

        public int arenaLevel2
        {
            get
            {
                return arenaInfo2.arena;
            }
        }

        public int arenaSection {
            get
            {
                return arenaInfo.sec;
            }
        }

        public int arenaSection1
        {
            get
            {
                return arenaInfo1.sec;
            }
        }


        public int arenaSection2
        {
            get
            {
                return arenaInfo2.sec;
            }
        }

        /// <summary>
        /// Uses only the mode-0 arena, with color indexing its boxId.
        /// </summary>
        public int GetCurArenaBox(int color)
        {
            return arenaInfo.boxId[color];
        }
        public bool CanOpenSpecBox()
        {
            return star>=ConstVal.GetVal("pvp_box_star", 20);
        }
        /// <summary>
        /// Worked example: t_spec 1000, cooldown 43200 and now 40000 give 4200; a value of 0 or
        /// less means the cooldown has passed.
        /// </summary>
        public int SecondsToSpecBox()
        {
            return t_spec + ConstVal.GetVal("pvp_box_cd", 43200) - Timer.TimestampNow();
        }
        /// <summary>
        /// Puts a fresh empty slot in place (box 0, t_open 0).
        /// </summary>
        public void ResetSlot(int idx, int mode)
        {
            slots[4 * mode + idx] = new SlotData();
        }
        // return idx or -1
        public int BoxIdxUnlocking(int mode)
        {
            for (int i = 0; i < 4; i++)
            {
                if (slots[4 * mode + i].BeUnlocking())
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Allows only one unlocking box per mode; a box whose timer has already run out still
        /// blocks until ResetSlot.
        /// </summary>
        public bool UnlockBox(int idx, int mode)
        {
            if (BoxIdxUnlocking(mode) >= 0)
                return false;
            return slots[4 * mode + idx].Unlock();
        }
        public void DownBoxTimePercent(int idx, int percent, int mode)
        {
            slots[4 * mode + idx].DownTimePercent(percent);
        }

        ///////////////// JsonableData Impl /////////////////////// {
        public void FromJsonData(LitJson.JsonData json)
        {
            if (json.IsArray)
            {// call by db
                if (json.Count == 0)
                {
                    return;
                }
                json = json[0];
            }
            uid = (int)json["uid"];
            lv = (int)json["lv"];
            exp = (int)json["exp"];
            cup = (int)json["cup"];
            cup1 = (int)json["cup1"];
            cup2 = (int)json["cup2"];
            if (json.Keys.Contains("dt"))
            {
                dt = (int)json["dt"];
            }
            star = (int)json["star"];
            t_spec = (int)json["t_spec"];
            team = (int)json["team"];
            win = (int)json["win"];
            slot = (string)json["slot"];
            UnpackSlot();
        }
        /// <summary>
        /// Fills slots in array order; fewer than 12 entries leave the remaining slots as they
        /// were.
        /// </summary>
        public void UnpackSlot()
        {
            LitJson.JsonData json = LitJson.JsonMapper.ToObject(slot);
            if (null != json && json.IsArray)
            {
                for (int i = 0; i < json.Count; i++)
                {
                    slots[i].FromJsonData(json[i]);
                }
            }
        }

        public void PackSlot()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json.SetJsonType(LitJson.JsonType.Array);
            for (int i = 0; i < slots.Length; i ++)
            {
                json.Add(slots[i].ToJsonData());
            }
            slot = json.ToJson();
        }

        /// <summary>
        /// Slots travel as a packed JSON string inside the slot field, not as a nested array.
        /// </summary>
        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json["uid"] = (LitJson.JsonData)uid;
            json["lv"] = (LitJson.JsonData)lv;
            json["exp"] = (LitJson.JsonData)exp;
            json["dt"] = (LitJson.JsonData)dt;
            json["cup"] = (LitJson.JsonData)cup;
            json["cup1"] = (LitJson.JsonData)cup1;
            json["cup2"] = (LitJson.JsonData)cup2;
            json["star"] = (LitJson.JsonData)star;
            json["t_spec"] = (LitJson.JsonData)t_spec;
            json["team"] = (LitJson.JsonData)team;
            json["win"] = (LitJson.JsonData)win;
            PackSlot();
            json["slot"] = (LitJson.JsonData)slot;
            return json;
        }
        
        ///////////////// JsonableData Impl /////////////////////// }
    }
    public class PvpShopItemInfo : StaticInfo
    {
        /// <summary>
        /// Rows per column in load order; GetLvShop walks this order when it draws.
        /// </summary>
        public static Dictionary<int, List<PvpShopItemInfo>> col2items = new Dictionary<int, List<PvpShopItemInfo>>();
        /// <summary>
        /// Sum of rate over all rows of a column, whatever their lv.
        /// </summary>
        public static Dictionary<int, int> colTotalRate = new Dictionary<int, int>();
        public static int col_max = 0;

        public int col;
        public int item;
        public int cnt;
        public int t;
        public int price;
        public int lv;
        public int rate;

        public PvpShopItemInfo()
        {
        }
        /// <summary>
        /// The first row of a column creates both dictionary entries; col_max tracks the highest
        /// column seen.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if(!colTotalRate.ContainsKey(col))
            {
                col2items.Add(col, new List<PvpShopItemInfo>());
                colTotalRate.Add(col, 0);
            }
            colTotalRate[col] += rate;
            col2items[col].Add(this);
            if(col>col_max)
            {
                col_max = col;
            }
             
        }
        /// <summary>
        /// Every column builds its own MyRandom from the same seed, so a given level and seed
        /// always give the same shop. If the picked item repeats the previous shop's item for that
        /// column, the loop draws again, provided the column has another item at or below lv. A column with
        /// no item at or below lv never leaves the loop. Columns are expected to run from 1 to
        /// col_max with no gaps.
        /// </summary>
        public static PvpShop GetLvShop(int lv, int randomSeed, PvpShop shopLast)
        {
            PvpShop shop = new PvpShop();
            // The seed is stored as the shop's tRefresh.
            shop.tRefresh = randomSeed;
            for (int c = 1; c <= col_max;c++)
            {
                MyRandom r = new MyRandom(randomSeed);
                PvpShopItemInfo item = null;
                while(null==item)
                {
                    // idx falls below the column total, and every passed row subtracts its rate:
                    // with rates 2 and 3 and idx 3, row one is passed (idx becomes 1) and row two
                    // is taken. A draw that lands in a row above lv goes negative, so the next row
                    // at or below lv takes it; if no such row follows, the loop draws again.
                    int idx = r.Next(colTotalRate[c]);
                    foreach(PvpShopItemInfo it in col2items[c])
                    {
                        if (it.lv <= lv && idx < it.rate)
                        {
                            // Assumes shopLast holds one item per column in column order.
                            if (shopLast != null 
                                && shopLast.items[c - 1].item_id == it.item 
                                && col2items[c].Any(x => x.lv <= lv && x.rate > 0 && x.item != it.item))
                            {
                            // try-again
                            }
                            else
                            {
                                item = it; // OK
                            }
                            break;
                        }
                        idx -= it.rate;
                    }
                }
                if(null!=item)
                {
                    PvpShopItem i = new PvpShopItem();
                    i.item_id = item.item;
                    i.item_cnt = item.cnt;
                    i.price = item.price;
                    i.t = item.t;
                    shop.items.Add(i);
                }

            }
            return shop;
        }
        /// <summary>
        /// Clears the column groupings so the Init calls made during the reload rebuild them.
        /// </summary>
        public static bool ReloadInfoMgr()
        {
            col2items.Clear();
            colTotalRate.Clear();
            return InfoMgr<PvpShopItemInfo>.Reload();
        }

    }
    public class PvpShopItem : JsonableData
    {
        public int item_id;
        public int item_cnt;
        public int t;
        public int price;
        public PvpShopItem()
        {
        }
        public void FromJsonData(LitJson.JsonData json)
        {
            item_id = (int)json["si"];
            item_cnt = (int)json["sc"];
            t = (int)json["tp"];
            price = (int)json["pc"];
        }
        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = new LitJson.JsonData()
            {
                ["si"] = (LitJson.JsonData)item_id,
                ["sc"] = (LitJson.JsonData)item_cnt,
                ["pc"] = (LitJson.JsonData)price,
                ["tp"] = (LitJson.JsonData)t,
            };
            return json;
        }
    }

    public class PvpShop : JsonableData
    {
        public int tRefresh;
        public List<PvpShopItem> items = new List<PvpShopItem>();
        public PvpShop()
        {
        }
        /// <summary>
        /// Appends to items without clearing them first.
        /// </summary>
        public void FromJsonData(LitJson.JsonData json)
        {
            tRefresh = (int)json["tRefresh"];
            for (int i = 0; i < json["items"].Count; i ++ )
            {
                PvpShopItem item = new PvpShopItem();
                item.FromJsonData(json["items"][i]);
                items.Add(item);
            }
        }
        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json["tRefresh"] = (LitJson.JsonData)tRefresh;
            json["items"] = new LitJson.JsonData();
            json["items"].SetJsonType(LitJson.JsonType.Array);
            foreach (PvpShopItem item in items)
            {
                json["items"].Add(item.ToJsonData());
            }
            return json;
        }
    }

}
