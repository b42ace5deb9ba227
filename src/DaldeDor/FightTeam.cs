/*
 * Holds the ordered pets of one side of a fight, plus team-wide ai, name and item values, and
 * serializes the pets as a JSON array. Order matters: BanPets, OrderPets, RemoveByIdx and GetByIdx
 * treat indices as slot positions, and searches return the first match in list order. Other
 * methods count alive and dead pets, look for pets that repeat an id, evolution chain or item,
 * find level extremes, or pick a pet during a fight, such as the next alive one or the one ranked
 * best by KezhiSkillCount.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    public class FightTeam : JsonableData
    {
        public FightTeam()
        {
        }

        /// <summary>
        /// banList holds pet indices, and only its first banCnt entries are kept. They are removed
        /// from the highest index down, so earlier removals do not shift indices still waiting. If
        /// fewer than banCnt indices remain (a null list gives none), each leftover removal takes
        /// pets[0]. Example: five pets, banList [1,3] and banCnt 3 remove index 3, then index 1,
        /// then the pet now at 0.
        /// </summary>
        public void BanPets(List<int> banList, int banCnt)
        {
            if (banList == null)
            {
                banList = new List<int>();
            }
            while (banList.Count > banCnt)
            {
                banList.RemoveAt(banList.Count - 1);
            }
            banList.Sort(delegate(int left, int right)
            {
                return right - left;
            });
            for (int i = 0; i < banCnt; i++)
            {
                if (i < banList.Count)
                {
                    pets.RemoveAt(banList[i]);
                }
                else
                {
                    pets.RemoveAt(0);
                }
            }
        }

        //只保留前newTeamSize个pets, 前提条件：1）pets里不为空；2）pets的size 大于等于 newTeamSize
        public void OrderPets(List<int> orderList, int newTeamSize)
        {
            // With no order given, the team is simply cut down to its first newTeamSize pets.
            if (orderList == null || orderList.Count == 0)
            {
                while (pets.Count > newTeamSize)
                {
                    pets.RemoveAt(pets.Count - 1);
                }
                return;
            }
            // Picks pets in orderList order until newTeamSize are taken, nulling each picked slot.
            // The nulls are then dropped and the team is topped up from the remaining pets in
            // their old order; pets beyond the size are discarded. Example: pets [A,B,C,D],
            // orderList [2,0] and size 3 give [C,A,B].
            List<PetData> sorted = new List<PetData>();
            for (int i = 0; i < orderList.Count; i++)
            {
                if (sorted.Count < newTeamSize)
                {
                    sorted.Add(pets[orderList[i]]);
                    pets[orderList[i]] = null;
                }
            }
            for (int i = pets.Count - 1; i >= 0; i--)
            {
                if (pets[i] == null)
                {
                    pets.RemoveAt(i);
                }
            }
            while (sorted.Count < newTeamSize && pets.Count > 0)
            {
                sorted.Add(pets[0]);
                pets.RemoveAt(0);
            }
            pets = sorted;
        }

        public int PetCount()
        {
            return pets.Count;
        }

        /// <summary>
        /// Takes boxed numbers, so callers can pass any numeric type. Indices are de-duplicated,
        /// indices past the end are skipped, and the rest are removed highest first so the lower
        /// ones stay valid. Exceptions are written to the console instead of being thrown.
        /// </summary>
        public void RemoveByIdx(params object[] idxs)
        {
            try
            {
                List<int> rIdx = new List<int>();
                for (int i = 0; i < idxs.Length; i++)
                {
                    int idx = Convert.ToInt32(idxs[i]);
                    if (!rIdx.Contains(idx) && idx < this.pets.Count)
                    {
                        rIdx.Add(idx);
                    }
                }
                rIdx.Sort((left, right) => right - left);
                while (rIdx.Count > 0)
                {
                    pets.RemoveAt(rIdx[0]);
                    rIdx.RemoveAt(0);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("FightTeam.RemoveByIdx Exception:{0}\n{1}", e.Message, e.StackTrace);
            }
        }

        public int AlivePets()
        {
            int r = 0;
            foreach (PetData pet in this.pets)
            {
                if (pet.Alive())
                {
                    r++;
                }
            }
            return r;
        }

        public int DeadPets()
        {
            return PetCount() - AlivePets();
        }

        /// <summary>
        /// Pets are kept unique by guid. A second pet with the same guid is reported on the console
        /// and not added.
        /// </summary>
        public void AddPet(PetData pet)
        {
            for (int i = 0; i < this.pets.Count; i++)
            {
                if (this.pets[i].guid == pet.guid)
                {
                    Console.WriteLine("Error! {0} PetAlreadyInFightTeam {1}", DateTime.Now.ToString(), pet.ToJsonData().ToJson());
                    return;
                }
            }
            this.pets.Add(pet);
        }

        public PetData Find(string guid)
        {
            foreach (PetData pet in this.pets)
            {
                if (pet.guid == guid)
                    return pet;
            }

            return null;
        }

        /// <summary>
        /// 把所有宠限制在lv以下，并回满气血
        /// </summary>
        /// <param name="lv">Lv.</param>
        public void AllLimitLevelAndCure(int lv)
        {
            foreach (PetData pet in pets)
            {
                // Math.Min only lowers levels, so pets already at or below lv keep their level;
                // every pet is cured either way.
                pet.lv = Math.Min(lv, pet.lv);
                pet.Cure();
            }
        }

        /// <summary>
        /// 把所有宠设置到lv，并回满气血
        /// </summary>
        /// <param name="lv">Lv.</param>
        public void SetAllToLevelAndCure(int lv)
        {
            foreach (PetData pet in pets)
            {
                pet.lv = lv;
                pet.Cure();
            }
        }

        public int GetMaxPetLv()
        {
            // An empty team yields 0.
            int maxLv = 0;
            foreach (PetData pet in pets)
            {
                if (pet.lv > maxLv)
                {
                    maxLv = pet.lv;
                }
            }
            return maxLv;
        }

        public int GetMinPetLv()
        {
            // Starting from 100 means an empty team yields 100 and the result never exceeds 100.
            int minLv = 100;
            foreach (PetData pet in pets)
            {
                if (pet.lv < minLv)
                {
                    minLv = pet.lv;
                }
            }
            return minLv;
        }

        /// <summary>
        /// Checks pairs in list order and returns the ID of the first pet whose id and idex both
        /// match a later pet. Returns 0 when no pair matches.
        /// </summary>
        public int SamePetInTeam()
        {
            for (int i = 0; i < pets.Count; i++)
            {
                for (int j = i + 1; j < pets.Count; j++)
                {
                    if (pets[i].id == pets[j].id && pets[i].idex == pets[j].idex)
                    {
                        return pets[i].ID;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same pair scan as SamePetInTeam, but the pets match when PetInfo.SameEvoChain holds for
        /// their info.
        /// </summary>
        public int SamePetFamilyInTeam()
        {
            for (int i = 0; i < pets.Count; i++)
            {
                for (int j = i + 1; j < pets.Count; j++)
                {
                    if (PetInfo.SameEvoChain(pets[i].info, pets[j].info))
                    {
                        return pets[i].ID;
                    }
                }
            }
            return 0;
        }

        public int SameItemInTeam()
        {
            for (int i = 0; i < pets.Count; i++)
            {
                // Pets with item 0 are skipped, so 0 is never reported as a shared item.
                if (pets[i].item == 0)
                {
                    continue;
                }
                for (int j = i + 1; j < pets.Count; j++)
                {
                    if (pets[i].item == pets[j].item)
                    {
                        return pets[i].item;
                    }
                }
            }
            return 0;
        }

        public PetData FindPet(int petId, int petIdex)
        {
            for (int i = 0; i < pets.Count; i++)
            {
                if (pets[i].id == petId && pets[i].idex == petIdex)
                {
                    return pets[i];
                }
            }
            return null;
        }

        public PetData FindPetById(int petId)
        {
            for (int i = 0; i < pets.Count; i++)
            {
                if (pets[i].id == petId)
                {
                    return pets[i];
                }
            }
            return null;
        }

        public PetData GetPetByPos(int pos)
        {
            return GetByIdx(pos);
        }

        public PetData GetByIdx(int idx)
        {
            if (idx >= 0 && idx < this.pets.Count)
            {
                return this.pets[idx];
            }
            return null;
        }

        public PetData GetFirstAlivePet()
        {
            for (int i = 0; i < this.pets.Count; i++)
            {
                if (pets[i].Alive())
                {
                    return pets[i];
                }
            }
            return null;
        }

        //if forceNoYc == true , return first alive one whose 'yc' = 0.
        public PetData GetFirstClearPet(bool forceNoYc)
        {
            // When no alive pet has yc 0 and forceNoYc is false, the first alive pet is returned;
            // with no alive pet at all, the result is null.
            PetData first = null;
            for (int i = 0; i < this.pets.Count; i++)
            {
                if (pets[i].Alive())
                {
                    if (pets[i].yc == 0)
                    {
                        return pets[i];
                    }
                    if (first == null) first = pets[i];
                }
            }
            if (forceNoYc) return null;
            return first;
        }

        public PetData GetLastAlivePet()
        {
            for (int i = this.pets.Count - 1; i >= 0; i--)
            {
                if (pets[i].Alive())
                {
                    return pets[i];
                }
            }
            return null;
        }

        public List<PetData> GetAlivePets()
        {
            List<PetData> r = new List<PetData>();
            foreach (PetData np in pets)
            {
                if (np.Alive()) r.Add(np);
            }
            return r;
        }

        /// <summary>
        /// Searches forward from the given pet and wraps around, and never returns that pet itself.
        /// Example: with four pets and the pet at index 2, indices 3, 0 and 1 are checked. A null
        /// pet gives the first alive pet, and a pet whose guid is not in the team gives null.
        /// </summary>
        public PetData GetNextAlivePet(PetData pet)
        {
            if (pet == null)
            {
                return GetFirstAlivePet();
            }
            int idx = -1;
            for (int i = 0; i < this.pets.Count; i++)
            {
                if (pet.guid == pets[i].guid)
                {
                    idx = i;
                    break;
                }
            }
            if (idx < 0)
            {
                return null;
            }
            for (int j = idx + 1; j < idx + this.pets.Count; j++)
            {
                int id = j % this.pets.Count;
                if (pets[id].Alive())
                {
                    return pets[id];
                }
            }
            return null;
        }

        public PetData GetRandomPetExcept(PetData pet, Random r)
        {
            // Collects every alive pet other than the given one and picks one uniformly with r.
            // Returns null when there is none.
            List<PetData> invalidPets = new List<PetData>();
            foreach (PetData np in pets)
            {
                if (np.Alive() && np != pet) invalidPets.Add(np);
            }
            if (invalidPets.Count > 0) return invalidPets[r.Next(invalidPets.Count)];
            return null;
        }

        public PetData GetKezhi(PetData pet)
        {
            List<PetData> alivePets = GetAlivePets();
            // Sorts alive pets by KezhiSkillCount against pet, highest first, and takes the top.
            // List.Sort is not stable, so which of several equal counts wins is not fixed.
            alivePets.Sort(delegate(PetData left, PetData right)
            {
                return right.KezhiSkillCount(pet) - left.KezhiSkillCount(pet);
            });
            if (alivePets.Count > 0)
            {
                return alivePets[0];
            }
            return null;
        }

        /// <summary>
        /// Among dead pets, picks the highest level, then the higher KezhiSkillCount against
        /// enemyPet. On a full tie the earlier pet stays. Returns null when every pet is alive.
        /// </summary>
        public PetData FindDeadPetKezhi(PetData enemyPet)
        {
            PetData ret = null;
            for (int i = 0; i < pets.Count; i++)
            {
                if (pets[i].Alive())
                {
                    continue;
                }
                if (ret == null)
                {
                    ret = pets[i];
                    continue;
                } else if (ret.lv < pets[i].lv)
                {
                    ret = pets[i];
                    continue;
                } else if (ret.lv == pets[i].lv)
                {
                    if (ret.KezhiSkillCount(enemyPet) < pets[i].KezhiSkillCount(enemyPet))
                    {
                        ret = pets[i];
                        continue;
                    }
                }
            }
            return ret;
        }

        public void FromJsonData(JsonData json)
        {
            // Appends to the current list instead of replacing it, so the team holds exactly the
            // JSON's pets only if it started empty.
            for (int i = 0; i < json.Count; i++)
            {
                PetData pet = new PetData();
                pet.FromJsonData(json[i]);
                pets.Add(pet);
            }
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData.SetJsonType(JsonType.Array);
            foreach (PetData np in pets)
            {
                jData.Add(np.ToJsonData());
            }
            return jData;
        }

        public void CloneFrom(FightTeam team)
        {
            // Makes a deep copy by going through JSON, then gives every pet in this team a fresh
            // guid, so copies never share a guid with the source. Pets that were already here are
            // kept and get new guids as well.
            this.FromJsonData(team.ToJsonData());
            foreach (PetData pd in pets)
            {
                pd.guid = System.Guid.NewGuid().ToString();
            }
        }

        public void RandomShuffle()
        {
            KnuthDurstenfeldShuffle(pets);
        }

        //对list进行原地随机洗牌。可直接对JsonData.ToList()之后的list进行操作
        public static void KnuthDurstenfeldShuffle<T>(List<T> list)
        {
            // Seeded with the current millisecond, a value from 0 to 999.
            Random r = new Random(DateTime.Now.Millisecond);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Swaps slot i with a random slot in 0..i, walking down from the end; the last
                // step (i = 0) swaps a slot with itself.
                int m = r.Next(0, i + 1);
                T t = list[m];
                list[m] = list[i];
                list[i] = t;
            }
        }
        public List<PetData> pets = new List<PetData>();

        public int teamAi;

        public string teamName = string.Empty;

        public int teamItem;
    }
}
