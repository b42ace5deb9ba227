/*
 * Models a breeding egg built from two parent pets; once its child exists, the egg holds that
 * child and a due time. SetParents assigns the father and mother roles and fills the inheritance
 * data: candidate ids in idPool, xgPool, txPool, skills, per-stat pv bounds, idex and sg. It also
 * raises resetFatherItem/resetMotherItem for any parent whose item took effect. DoCreateChild then
 * draws from those pools and calls CreateChild, which builds the child PetData and copies its guid
 * and a dt into the egg. SetParents must therefore run before DoCreateChild, and CreateChild still
 * reads father and mother through GetPvMin/GetPvMax. ToJsonData stores the child and the parents
 * but not the pools; the pools travel only in ToJsonDataForClient, and FromJsonData accepts both
 * shapes as well as the string columns that GetSqlInsert writes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

using LitJson;


namespace DaldeDor
{
    public class PetEgg : GuidObjData
    {
        public PetData father = null;
        public PetData mother = null;
        /// <summary>
        /// Skill ids in priority order, with the father's first. The list can hold more than four,
        /// but CreateChild copies only the first four.
        /// </summary>
        public List<int> skills = new List<int>();
        /// <summary>
        /// Index 0 is the default child id. Index 1, when present, is used by DoCreateChild for sex
        /// 1.
        /// </summary>
        public List<int> idPool = new List<int>();
        /// <summary>
        /// Empty unless a parent holds item 142009. When it is empty, DoCreateChild draws xg at
        /// random.
        /// </summary>
        public List<int> xgPool = new List<int>();
        /// <summary>
        /// Never empty after SetParents: it holds {0}, {0,1} or {0,1,2}, depending on the mother's
        /// txIdx and the child's info.
        /// </summary>
        public List<int> txPool = new List<int>();
        public List<int> sexPool = new List<int>();
        /// <summary>
        /// Six entries each, filled by SetParents. CreateChild recomputes the bounds instead of
        /// reading these lists.
        /// </summary>
        public List<int> pvMin = new List<int>();
        public List<int> pvMax = new List<int>();

        /// <summary>
        /// Null until CreateChild or FromJsonData sets it. ToJsonData, both SQL builders and
        /// ChangeSex dereference it.
        /// </summary>
        public PetData child;

        /// <summary>
        /// EggMgr.GetEggAtPos matches eggs on this value.
        /// </summary>
        public int pos = 0;//只占用伊伊家园的位置

        /// <summary>
        /// Set as a side effect whenever a parent's item affected the result, including each
        /// GetPvMin/GetPvMax call that hits a matching item. Nothing in this class clears them.
        /// </summary>
        public bool resetFatherItem = false;
        public bool resetMotherItem = false;
        /// <summary>
        /// Passed together with the child id to PetInfo.GetInfo. It stays 0 unless SetParents
        /// copies the mother's value.
        /// </summary>
        public int idex = 0;
        /// <summary>
        /// 1 only when both parents have sg &gt; 0, in which case CreateChild copies it to the
        /// child.
        /// </summary>
        public int sg = 0;


        public PetEgg()
        {
        }

        /// <summary>
        /// child must be non-null. Null parents are left out, and no pool is written here; see
        /// ToJsonDataForClient.
        /// </summary>
        public override JsonData ToJsonData()
        {
            JsonData playerData = base.ToJsonData();
            playerData["child"] = child.ToJsonData();
            playerData["pos"] = pos;
            if (father != null) {
                playerData["father"] = father.ToJsonData();
            }
            if (mother != null) {
                playerData["mother"] = mother.ToJsonData();
            }


            return playerData;
        }

        /// <summary>
        /// child, father and mother may each be a nested object or a JSON string, which is the form
        /// GetSqlInsert stores. An empty parent string, written for an absent parent, leaves that
        /// parent null. child and pos are required.
        /// </summary>
        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            child = new PetData();
            if (json["child"].IsString) {
                child.FromJsonData(JsonMapper.ToObject((string)json["child"]));
            } else {
                child.FromJsonData(json["child"]);
            }

            pos = (int)json["pos"];

            if (json.Keys.Contains("father")) {
                if (json["father"].IsString) {
                    string frstr = (string)json["father"];
                    if (!String.IsNullOrEmpty(frstr))
                    {
                        father = new PetData();
                        father.FromJsonData(JsonMapper.ToObject(frstr));
                    }
                } else {
                    father = new PetData();
                    father.FromJsonData(json["father"]);
                }
            }
            if (json.Keys.Contains("mother")) {
                if (json["mother"].IsString) {
                    string mostr = (string)json["mother"];
                    if (!String.IsNullOrEmpty(mostr))
                    {
                       
                        mother = new PetData();
                        mother.FromJsonData(JsonMapper.ToObject(mostr));
                    }
                } else {
                    mother = new PetData();
                    mother.FromJsonData(json["mother"]);
                }
            }

            // The presence of idPool marks the ToJsonDataForClient shape. All pools, idex and sg
            // are then read together; otherwise they keep their current values.
            if (json.Keys.Contains("idPool"))
            {
                skills = Generic2Json.Json2ListInt(json["skills"]);
                idPool = Generic2Json.Json2ListInt(json["idPool"]);
                xgPool = Generic2Json.Json2ListInt(json["xgPool"]);
                txPool = Generic2Json.Json2ListInt(json["txPool"]);
                sexPool = Generic2Json.Json2ListInt(json["sexPool"]);
                idex = (int)json["idex"];
                sg = (int)json["sg"];
                pvMin = Generic2Json.Json2ListInt(json["pvMin"]);
                pvMax = Generic2Json.Json2ListInt(json["pvMax"]);
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
        /// quote is not doubled again: the input a'b\c becomes a\'b\\c. null comes back as null,
        /// which string.Format writes as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// An absent parent is stored as an empty string, which FromJsonData turns back into a null
        /// parent. Pools, idex and sg are not stored.
        /// </summary>
        public override string GetSqlInsert()
        {
            return string.Format("insert into {0} set guid='{1}',uid={2},dt={3},child='{4}',father='{5}',mother='{6}',pos={7}", 
                GetTableName(), EscapeSql(guid), uid, dt, EscapeSql(child.ToJsonData().ToJson()), father == null ? string.Empty : EscapeSql(father.ToJsonData().ToJson()), mother == null ? string.Empty : EscapeSql(mother.ToJsonData().ToJson()), pos);
        }

        /// <summary>
        /// Only dt and child change after the insert; the parents and pos stay as first written.
        /// </summary>
        public override string GetSqlUpdate()
        {
            return string.Format("update {0} set dt={1},child='{2}' where guid='{3}'",GetTableName(), dt, EscapeSql(child.ToJsonData().ToJson()), EscapeSql(guid));
        }

        /// <summary>
        /// Starts from ToJsonData and adds the pools, idex and sg, so FromJsonData's idPool branch
        /// can read the result back.
        /// </summary>
        public JsonData ToJsonDataForClient()
        {
            JsonData playerData = ToJsonData();
            playerData["skills"] = Generic2Json.ListInt2Json(skills);
            playerData["idPool"] = Generic2Json.ListInt2Json(idPool);
            playerData["xgPool"] = Generic2Json.ListInt2Json(xgPool);
            playerData["txPool"] = Generic2Json.ListInt2Json(txPool);
            playerData["sexPool"] = Generic2Json.ListInt2Json(sexPool);
            playerData["idex"] = idex;
            playerData["sg"] = sg;
            playerData["pvMin"] = Generic2Json.ListInt2Json(pvMin);
            playerData["pvMax"] = Generic2Json.ListInt2Json(pvMax);
            return playerData;
        }

        /// <summary>
        /// A parent whose item lies in 144059..144064 pins pv idx to its own value when (item -
        /// 144058) % 6 equals idx. For example, 144061 gives 3 % 6 = 3, and 144064 gives 6 % 6 = 0.
        /// The father is checked first, and the matching parent's reset flag is set on every call.
        /// Otherwise the lower of the two parents' values is returned. Both father and mother must
        /// be set.
        /// </summary>
        public int GetPvMin(int idx)
        {
            if (father.item >= 144059 && father.item <= 144064 && ((father.item - 144058) % 6) == idx)
            {
                resetFatherItem = true;
                return father.GetPv(idx);
            }
            else if(mother.item >= 144059 && mother.item <= 144064 && ((mother.item - 144058) % 6) == idx)
            {
                resetMotherItem = true;
                return mother.GetPv(idx);
            }
            return Math.Min(father.GetPv(idx), mother.GetPv(idx));
        }
        /// <summary>
        /// Uses the same item rule as GetPvMin, so a matching item makes the minimum and maximum
        /// equal; otherwise the higher parent value is returned.
        /// </summary>
        public int GetPvMax(int idx)
        {
            if (father.item >= 144059 && father.item <= 144064 && ((father.item - 144058) % 6) == idx)
            {
                resetFatherItem = true;
                return father.GetPv(idx);
            }
            else if(mother.item >= 144059 && mother.item <= 144064 && ((mother.item - 144058) % 6) == idx)
            {
                resetMotherItem = true;
                return mother.GetPv(idx);
            }
            return Math.Max(father.GetPv(idx), mother.GetPv(idx));
        }

        /// <summary>
        /// The steps run in this order: parent roles, idPool, xgPool, sg, idex, info for idPool[0]
        /// and idex, txPool, skills, then pv bounds. Later steps read idPool[0] and info, so they
        /// cannot move earlier. The pools are appended to rather than cleared, so a second call on
        /// the same egg adds another set.
        /// </summary>
        public bool SetParents(PetData pet0, PetData pet1)
        {
            // A parent with id 132 takes the father role, with pet0 checked first. Otherwise the
            // parent with sex 0 becomes the mother; for example, pet0.sex 0 and pet1.sex 1 give
            // mother = pet0.
            if (pet0.id == 132)
            {
                father = pet0;
                mother = pet1;
            }
            else if (pet1.id == 132)
            {
                father = pet1;
                mother = pet0;
            }
            else
            {
                if (pet0.sex == 0) { father = pet1; mother = pet0; }
                else { father = pet0; mother = pet1; }
            }

            // 这里加入随机因素
            Random random = new Random(Convert.ToInt32(father.guid[0])+ Convert.ToInt32(mother.guid[0]));


            // These pairs fill index 0 and index 1, which DoCreateChild chooses between by sex.
            // ChangeSex swaps 29/32 and 313/314 in the same way.
            if( mother.id >= 29 && mother.id <= 34 )// 母亲是多龙类群的时候
            {
                idPool.Add(29);
                idPool.Add(32);
            }
            else if ( mother.id == 314 || mother.id == 313 )// 母亲是泡沫雷的时候
            {
                idPool.Add(314);
                idPool.Add(313);
            }

            // Each block below maps the mother's id to one child id. The listed item replaces it
            // with another id and flags the mother's item; otherwise her own id is used. The ids
            // tested here do not overlap each other or the ranges above, so at most one of these
            // blocks adds an entry.
            if (mother.id == 183 || mother.id == 184)
            {
                if (mother.item == 143011)
                {
                    resetMotherItem = true;
                    idPool.Add(298);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }
            if (mother.id == 202)
            {
                if (mother.item == 143012)
                {
                    resetMotherItem = true;
                    idPool.Add(360);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 315 || mother.id == 407)
            {
                if (mother.item == 144021)
                {
                    resetMotherItem = true;
                    idPool.Add(406);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 358)
            {
                if (mother.item == 144023)
                {
                    resetMotherItem = true;
                    idPool.Add(433);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 185)
            {
                if (mother.item == 144018)
                {
                    resetMotherItem = true;
                    idPool.Add(438);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 122)
            {
                if (mother.item == 144017)
                {
                    resetMotherItem = true;
                    idPool.Add(439);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 113 || mother.id == 242)
            {
                if (mother.item == 144022)
                {
                    resetMotherItem = true;
                    idPool.Add(440);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 143)
            {
                if (mother.item == 144019)
                {
                    resetMotherItem = true;
                    idPool.Add(446);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            if (mother.id == 226)
            {
                if (mother.item == 144020)
                {
                    resetMotherItem = true;
                    idPool.Add(458);
                }
                else
                {
                    idPool.Add(mother.id);
                }
            }

            // When no special case matched, the mother's egg_id is used, so idPool always has at
            // least one entry.
            if (idPool.Count == 0)
            {
                idPool.Add(mother.info.egg_id);
            }

            // Only a parent holding 142009 passes on its xg. When both hold it, both values go
            // into the pool for DoCreateChild to draw from; when neither does, xgPool stays empty.
            if (father.item == 142009 && mother.item != 142009)
            {
                resetFatherItem = true;
                xgPool.Add(father.xg);
            }
            else if (father.item != 142009 && mother.item == 142009)
            {
                resetMotherItem = true;
                xgPool.Add(mother.xg);
            }
            else if (father.item == 142009 && mother.item == 142009)
            {
                resetMotherItem = true;
                resetFatherItem = true;
                xgPool.Add(father.xg);
                xgPool.Add(mother.xg);
            }

            sg = 0;
            if(father.sg > 0 && mother.sg > 0)
            {
                sg = 1;
            }
            // 确定性格替代形象
            int select_id = idPool[0];
            idex = 0;
            //选择好化的母体
            int[] preferHuaHua0 = {19, 20, 26, 27, 28, 37, 38, 50, 51, 52, 53, 74, 75, 76, 88, 89, 103, 105};
            // Applies only when idPool[0] is in the list and the mother's idex is nonzero. Her
            // idex is taken if the father's idex equals it, if she holds 142009 (which flags her
            // item), or if her info has non_sex 1.
            for (int k = 0; k < preferHuaHua0.Length; ++k)
            {
                if (idPool[0] == preferHuaHua0[k] && mother.idex > 0)
                {
                    if (father.idex == mother.idex)
                    {
                        idex = mother.idex;
                    }
                    else if (mother.item == 142009)
                    {
                        idex = mother.idex;
                        resetMotherItem = true;
                    }
                    else if (mother.info.non_sex == 1)
                    {
                        idex = mother.idex;
                    }
                }
            }

            // If no info exists for this id and idex, idex falls back to 0; the info found is then
            // used without a null check.
            var info = PetInfo.GetInfo(select_id, idex);
            if (info == null)
            {
                idex = 0;
                info = PetInfo.GetInfo(select_id, idex);
            }
            // 继承特性，或者强制三特性
            if(mother.txIdx == 2 && info.spec_attr_i[2] > 0)
            {
                txPool.Add(0);
                txPool.Add(1);
                txPool.Add(2);
            }
            else if (info.spec_attr_i[1] > 0)
            {
                txPool.Add(0);
                txPool.Add(1);
            }
            else
            {
                txPool.Add(0);
            }
            //技能继承和雷丘保护色
            int pull_id = idPool[0];
            // The father loop is skipped entirely for a father with id 132. A skill is kept in any
            // of these cases: pull_id 172 with skill 344 and father item 142016; the egg, book or
            // teach rule allows it for the child; or it is a level-learn skill the mother also
            // knows.
            for (int i = 0; i < 4; ++i)
            {
                if(father.id == 132)
                {
                    break;
                }
                int father_skill = father.skills[i];
                if (father_skill > 0)
                {
                    bool bcontinue = false;
                    if (pull_id == 172 && father_skill == 344 && father.item == 142016)
                    { 
                        resetFatherItem = true;
                        bcontinue = true;
                    }
                    else if (SkillEggRule.BeValid(pull_id, 0, father_skill))
                    {
                        bcontinue = true;
                    }
                    else if (SkillBookRule.BeValid(pull_id, 0, father_skill))
                    {
                        bcontinue = true;
                    }
                    else if (SkillTeachRule.BeValid(pull_id, 0, father_skill))
                    {
                        bcontinue = true;
                    }
                    else if (SkillLevelLearnRule.BeValid(pull_id, 0, father.skills[i]) && mother.GetSkillIdx(father.skills[i]) >= 0)
                    {
                        bcontinue = true;
                    }

                    if (bcontinue && !skills.Contains(father_skill))
                    {
                        skills.Add(father_skill);
                    }
                }
            }

            // The mother's skills pass only through SkillEggRule. They are added after the
            // father's, so the father's skills take the earlier slots.
            for (int i = 0; i < 4; ++ i)
            {
                int mother_skill = mother.skills[i];
                if (mother_skill > 0)
                {
                    bool bcontinue = false;
                    if (SkillEggRule.BeValid(pull_id, 0, mother_skill))
                    {
                        bcontinue = true;
                    }
                    if (bcontinue && !skills.Contains(mother_skill))
                    {
                        skills.Add(mother_skill);
                    }
                }
            }
            //雷丘父亲带雷丘气球
            if (pull_id == 172 && father.item == 142016)
            {
                resetFatherItem = true;
                int electric_ball = 344;//电立波
                if (!skills.Contains(electric_ball))
                {
                    skills.Add(electric_ball);
                }
            }

            // Tops up from the child's initSkillPool until there are four skills, and adds nothing
            // if the parents already supplied four or more.
            for(int i = 0; i < info.initSkillPool.Count && skills.Count < 4; ++ i)
            {
                if(!skills.Contains(info.initSkillPool[i]))
                {
                    skills.Add(info.initSkillPool[i]);
                }
            }
            // These calls also raise the reset flags for matching parent items.
            for (int i = 0; i < 6; i++)
            {
                pvMin.Add(GetPvMin(i));
                pvMax.Add(GetPvMax(i));
            }
            return true;
        }
        /// <summary>
        /// Sex is drawn as 0 or 1 from Rand100() &lt; 50, and sex 1 takes idPool[1] when it exists,
        /// so paired ids follow sex. xg defaults to 1 + MyRandom.Rand(25), unless xgPool has
        /// entries, in which case one is picked by Rand100() modulo the pool size. An info with
        /// non_sex 1 forces sex 2 after the id has been chosen.
        /// </summary>
        public void DoCreateChild()
        {
            int select_sex = MyRandom.Rand100() < 50 ? 0 : 1;
            int select_id = idPool[0];
            if(idPool.Count > 1 && select_sex == 1)
            {
                select_id = idPool[select_sex];
            }
            // 性格
            int select_xg = 1 + MyRandom.Rand(25);
            if (xgPool.Count > 0)
            {
                select_xg = xgPool[MyRandom.Rand100() % xgPool.Count];
            }
            PetInfo info = PetInfo.GetInfo(select_id, idex);
            if(info.non_sex == 1)
            {
                select_sex = 2;
            }
            // txPool is never empty after SetParents, so the modulo has a nonzero divisor.
            CreateChild(select_id, idex, select_sex, txPool[MyRandom.Rand100() % txPool.Count], select_xg, sg);
            return;
        }

        /// <summary>
        /// The idex and sg parameters hide the fields of the same names. The egg takes the child's
        /// new guid and a dt of egg_life * 60 past TimestampNow; for example, egg_life 30 gives now
        /// + 1800.
        /// </summary>
        public void CreateChild(int id, int idex, int sex, int txIdx, int xg, int sg)
        {
            child = new PetData();
            child.id = id;
            child.idex = idex;
            child.lv = 1;
            child.guid = System.Guid.NewGuid().ToString();// 伊伊生成的唯一ID

            guid = child.guid;//原来是空的
            dt = child.info.egg_life * 60 + Timer.TimestampNow();
            child.name = string.Empty;
            child.ct = Timer.TimestampNow();//伊伊时间

            Console.WriteLine("createPetChild {0},{1},{2},{3},{4}", guid, child.id, 0, 1, DateTime.Now);

            // Copies at most four skills. Each starts with full pp from SkillInfo, and the same
            // ids are recorded as inheritSkills.
            for (int i = 0; i < 4 && i < skills.Count; ++i)
            {
                child.skills[i] = skills[i];
                child.ppRemain[i] = SkillInfo.GetInfo(skills[i]).pp;
                child.ppMax[i] = child.ppRemain[i];
                child.inheritSkills[i] = child.skills[i];
            }

            child.sex = sex;
            child.xg = xg;
            if (sg > 0)//那就是父母都是闪光
            {
                child.sg = sg;
            }
            else
            {
                // Otherwise the child gets sg 1 only when MyRandom.Rand(8192) returns 8191.
                child.sg = MyRandom.Rand(8192)==8191?1:0;
            }
            // non_shiny overrides both the inherited and the random value.
            if(child.info.non_shiny > 0)
            {
                child.sg = 0;
            }
            child.size = MyRandom.Rand(5);

            for (int i = 0; i < 6; ++i)
            {
                // Drawn between the two bounds: min 10 and max 20 give 10 + Rand(11), capped at
                // 31. The bounds are recomputed from father and mother here, so both must still be
                // set, and each call can raise a reset flag again.
                child.pv[i] = GetPvMin(i) + MyRandom.Rand(GetPvMax(i) - GetPvMin(i) + 1);
                if (child.pv[i] > 31) { child.pv[i] = 31; }
            }

            child.qm = child.info.friendship;
            child.txIdx = txIdx;//选择的特性

            // Filled last, after the level, pv and other fields are in place.
            child.hp = child.GetHpMax();
        }

        /// <summary>
        /// Builds the child through PetData.Create instead of the pools. guid and dt follow the
        /// same rule as the other overload.
        /// </summary>
        public void CreateChild(int petId, int idEx)
        {
            child = new PetData();
            child.Create(petId, idEx, 1);
            guid = child.guid;
            dt = child.info.egg_life * 60 + Timer.TimestampNow();
        }

        /// <summary>
        /// Genderless children are left unchanged. Otherwise the sex flips between 0 and 1, the
        /// paired ids from SetParents swap, and ResetInfo runs after the id has changed.
        /// </summary>
        public void ChangeSex()
        {
            if (child.info.non_sex > 0)
            {
                return;
            }
            child.sex = 1 - child.sex;
            if (child.id == 29)
            {
                child.id = 32;
            }
            else if (child.id == 32)
            {
                child.id = 29;
            }
            else if (child.id == 313)
            {
                child.id = 314;
            }
            else if (child.id == 314)
            {
                child.id = 313;
            }
            child.ResetInfo();
        }
    }
}
