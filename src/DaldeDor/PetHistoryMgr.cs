/*
 * Tracks a role's pet handbook with one Pet_History per pet id. Each record lists the variants
 * obtained, keyed by idex, shiny and sex, together with the time and map of each. The variant list
 * is packed into the JSON string d before every SQL or JSON output and unpacked from d on load, so
 * d is current only right after PackSubToJson. PetHistoryMgr counts pets as met (a record exists),
 * got (at least one variant) or shiny (any variant with shiny>0), either over all records or over
 * a region's handbook. It also records encounters and captures, writing an update only when a
 * record changed.
 */
using System;
using System.Collections.Generic;
using LitJson;
using SLua;

namespace DaldeDor
{
    public class PetHistorySub
    {
        public int idex;
        public int shiny;
        public int sex;
        public int get_time;
        public int map_id;
        public PetHistorySub() : base()
        {

        }

        public void FromJsonData(JsonData json)
        {
            idex = (int)json["i"];
            shiny = (int)json["s"];
            sex = (int)json["x"];
            get_time = (int)json["t"];
            map_id = (int)json["m"];
        }

        public JsonData ToJsonData()
        {
            // Assigning string keys makes jData a JSON object with the short keys i, s, x, m and
            // t, the same keys FromJsonData reads.
            JsonData jData = new JsonData();
            jData["i"] = idex;
            jData["s"] = shiny;
            jData["x"] = sex;
            jData["m"] = map_id;
            jData["t"] = get_time;
            return jData;
        }

    }

    [SLua.CustomLuaClass]
    public class Pet_History : RoleObjData
    {
        public string d;
        public List<PetHistorySub> listData = new List<PetHistorySub>();
        public Pet_History() : base()
        {

        }

        public override string GetSqlInsert()
        {
            PackSubToJson();
            // PackSubToJson runs first, so the inserted d matches the current listData.
            return base.GetSqlInsert() + ",d='" + this.d + "'";
        }

        public override string GetSqlUpdate()
        {
            PackSubToJson();
            // The update writes only the packed d column.
            return string.Format("update {0} set d='{1}' where uid={2} and id={3}",
                GetTableName(), d, uid, id);
        }

        public void PackSubToJson()
        {
            JsonData petArr = new JsonData();
            petArr.SetJsonType(JsonType.Array);
            for (int i = 0; i < listData.Count; i++)
            {
                petArr.Add(listData[i].ToJsonData());
            }
            this.d = petArr.ToJson();
        }

        public void UnpackSubFromJson()
        {
            listData.Clear();
            // d must hold a JSON array, and each element is read by PetHistorySub.FromJsonData.
            JsonData data = JsonMapper.ToObject(this.d);
            for (int i = 0; i < data.Count; i++)
            {
                PetHistorySub sub = new PetHistorySub();
                sub.FromJsonData(data[i]);
                listData.Add(sub);
            }
        }

        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            this.d = (string)json["d"];
            // listData is rebuilt from d after the base fields load, replacing any earlier
            // variants.
            UnpackSubFromJson();
        }

        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            PackSubToJson();
            jData["d"] = this.d;
            return jData;
        }

        // 查找图鉴子结构，-1表示性别不限制
        public PetHistorySub GetSub(int idex, int shiny, int sex)
        {
            foreach (PetHistorySub sub in listData)
            {
                if (sub.idex == idex && sub.shiny == shiny)
                {
                    // The sex must match unless the PetInfo for this pet id and idex has sex_diff
                    // 0, in which case a variant of any sex matches.
                    if (sub.sex == sex || PetInfo.GetInfo(this.id, idex).sex_diff == 0)
                        return sub;
                }
            }
            return null;
        }

        // 先按编号，然后性别,公->母->无，最后异色
        public void SortSubData()
        {
            // Variants are ordered by idex ascending, then sex descending, then shiny ascending.
            // For example (1,sex 2,shiny 0), then (1,1,0), then (1,1,1), then (2,…).
            this.listData.Sort(delegate(PetHistorySub left, PetHistorySub right)
            {
                if (left.idex < right.idex)
                    return -1;
                if (left.idex > right.idex)
                    return 1;

                if (left.sex > right.sex)
                    return -1;
                if (left.sex < right.sex)
                    return 1;

                if (left.shiny < right.shiny)
                    return -1;
                if (left.shiny > right.shiny)
                    return 1;

                return 0;
            });
        }
    }

    // 精灵图鉴管理
    public class PetHistoryMgr : RoleObjDataMgr<Pet_History>
    {
        public PetHistoryMgr()
        {

        }

        public int CountMeet
        {
            get
            {
                // A record counts as met even when its variant list is empty, for example after
                // MeetPet.
                return table.Count;
            }
        }
        public int CountGet
        {
            get
            {
                int cnt = 0;
                foreach (Pet_History pet in this.table.Values)
                {
                    if (pet.listData.Count > 0)
                        cnt++;
                }
                return cnt;
            }
        }

        public int CountGetShiny
        {
            get
            {
                int cnt = 0;
                foreach (Pet_History pet in this.table.Values)
                {
                    foreach (PetHistorySub sub in pet.listData)
                    {
                        if (sub.shiny > 0)
                        {
                            cnt++;
                            // The break counts a pet once, however many shiny variants it has.
                            break;
                        }
                    }
                }
                return cnt;
            }
        }

        public int CountMeetInRegion(RegionInfo region)
        {
            int cnt = 0;
            // Only pets listed in region.handbook are examined. A pet listed twice there is
            // counted twice.
            foreach (PetInfo petInfo in region.handbook)
            {
                if (table.ContainsKey(petInfo.id))
                    cnt++;
            }
            return cnt;
        }

        public int CountGetInRegion(RegionInfo region)
        {
            int cnt = 0;
            foreach (PetInfo petInfo in region.handbook)
            {
                if (table.ContainsKey(petInfo.id) && table[petInfo.id].listData.Count > 0)
                    cnt++;
            }
            return cnt;
        }

        public int CountGetShinyInRegion(RegionInfo region)
        {
            int cnt = 0;
            foreach (PetInfo petInfo in region.handbook)
            {
                if (table.ContainsKey(petInfo.id))
                {
                    foreach (PetHistorySub sub in table[petInfo.id].listData)
                    {
                        if (sub.shiny > 0)
                        {
                            cnt++;
                            break;
                        }
                    }
                }
            }
            return cnt;
        }

        // 某个地区按属性统计精灵数
        public int CountGetInRegionByAttr(RegionInfo region, int attrId)
        {
            int cnt = 0;
            foreach (PetInfo petInfo in region.handbook)
            {
                // A pet whose two attribute slots both equal attrId is still counted once, because
                // the two tests are combined with OR.
                if (petInfo.attr_i[0] == attrId || petInfo.attr_i[1] == attrId)
                {
                    if (table.ContainsKey(petInfo.id) && table[petInfo.id].listData.Count>0)
                        cnt++;
                }
            }
            return cnt;
        }

        public int CountGetInReginByAttrAndShiny(RegionInfo region, int attrId)
        {
            int cnt = 0;
            foreach (PetInfo petInfo in region.handbook)
            {
                if (petInfo.attr_i[0] == attrId || petInfo.attr_i[1] == attrId)
                {
                    if (table.ContainsKey(petInfo.id))
                    {
                        foreach (PetHistorySub sub in table[petInfo.id].listData)
                        {
                            if (sub.shiny > 0)
                            {
                                cnt++;
                                break;
                            }
                        }
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// The caller's dictionaries are added to, not cleared, so calls for several regions
        /// accumulate totals. An obtained pet with attr_i {3,5} and one shiny variant adds 1 to
        /// attr2cnt[3], attr2cnt[5], attr2shiny_cnt[3] and attr2shiny_cnt[5]. Slots with value 0 or
        /// below are skipped.
        /// </summary>
        public void SumGetInRegionByAttr(RegionInfo region, ref Dictionary<int, int> attr2cnt, ref Dictionary<int, int> attr2shiny_cnt)
        {
            foreach (PetInfo petInfo in region.handbook)
            {
                if (table.ContainsKey(petInfo.id) && table[petInfo.id].listData.Count > 0)
                {
                    if (petInfo.attr_i[0] > 0)
                    {
                        if (attr2cnt.ContainsKey(petInfo.attr_i[0]))
                            attr2cnt[petInfo.attr_i[0]] += 1;
                        else
                            attr2cnt.Add(petInfo.attr_i[0], 1);
                    }
                    if (petInfo.attr_i[1] > 0)
                    {
                        if (attr2cnt.ContainsKey(petInfo.attr_i[1]))
                            attr2cnt[petInfo.attr_i[1]] += 1;
                        else
                            attr2cnt.Add(petInfo.attr_i[1], 1);
                    }
                    foreach (PetHistorySub sub in table[petInfo.id].listData)
                    {
                        if (sub.shiny > 0)
                        {
                            if (petInfo.attr_i[0] > 0)
                            {
                                if (attr2shiny_cnt.ContainsKey(petInfo.attr_i[0]))
                                    attr2shiny_cnt[petInfo.attr_i[0]] += 1;
                                else
                                    attr2shiny_cnt.Add(petInfo.attr_i[0], 1);
                            }
                            if (petInfo.attr_i[1] > 0)
                            {
                                if (attr2shiny_cnt.ContainsKey(petInfo.attr_i[1]))
                                    attr2shiny_cnt[petInfo.attr_i[1]] += 1;
                                else
                                    attr2shiny_cnt.Add(petInfo.attr_i[1], 1);
                            }
                            // Only the first shiny variant counts, so each attribute gains at most
                            // 1 shiny per pet.
                            break;
                        }
                    }
                }
            }


        }

        public bool AlreadyMeet(int petId)
        {
            return FindById(petId) != null;
        }

        public bool AlreadyGet(int petId, int idex, int shiny, int sex)
        {
            Pet_History history = FindById(petId);
            if (history == null)
                return false;
            PetHistorySub sub = history.GetSub(idex, shiny, sex);
            if (sub == null)
                return false;
            // A matching variant counts as obtained only when its get_time is positive.
            return sub.get_time > 0;
        }

        // 邂逅精灵
        public void MeetPet(PetInfo petInfo)
        {
            Pet_History history = FindById(petInfo.id);
            if (history == null)
            {
                history = new Pet_History();
                history.id = petInfo.id;
                history.dt = Timer.TimestampNow();
                // The record starts with no variants, so the pet counts as met but not as got.
                this.AddData(history);
            }
        }

        public void UpdatePetHistory(PetData pet, int mapId)
        {
            Pet_History history = FindById(pet.id);
            if (history == null)
            {
                history = new Pet_History();
                history.id = pet.id;
                history.dt = Timer.TimestampNow();

                PetHistorySub sub = new PetHistorySub();
                sub.idex = pet.info.idex;
                sub.sex = pet.sex;
                sub.shiny = pet.sg;
                // The map is recorded only when pet.cx equals the owner's UID. Otherwise map_id
                // stays 0.
                if(GetOwner()!=null && pet.cx == GetOwner().GetUID())
                    sub.map_id = mapId;
                sub.get_time = Timer.TimestampNow();
                history.listData.Add(sub);

                this.AddData(history);
            }
            else
            {
                bool bUpdate = false;
                // 如果不存在，则需要创建，这样就能判断性别了
                PetHistorySub sub = history.GetSub(pet.idex, pet.sg, pet.sex);
                if (sub == null)
                {
                    sub = new PetHistorySub();
                    bUpdate = true;
                    sub.idex = pet.idex;
                    sub.sex = pet.sex;
                    sub.shiny = pet.sg;
                    sub.get_time = Timer.TimestampNow();
                    // Without an owner, map_id keeps its default of 0.
                    if (GetOwner() != null)
                    {
                        if (pet.cx == GetOwner().GetUID())
                            sub.map_id = mapId;
                        else
                            sub.map_id = 0;
                    }
                    history.listData.Add(sub);
                    // Sorting right after the insert keeps listData in display order.
                    history.SortSubData();
                }
                else if(sub.map_id == 0 && GetOwner()!=null && pet.cx == GetOwner().GetUID())
                {
                    // A variant first stored with no map gets the map the first time the owner's
                    // own pet (cx equal to the UID) is recorded.
                    sub.map_id = mapId;
                    bUpdate = true;
                }
                else
                {
                    if (history.dt == 0)
                    {
                        // A record left with dt 0 is backfilled only when no variant change
                        // happened in this call.
                        history.dt = Timer.TimestampNow();
                        bUpdate = true;
                    }
                }

                if (bUpdate)
                {
                    // Records are written only when a variant, map or dt actually changed.
                    this.UpdateData(history);
                }
            }
        }

    }
}
