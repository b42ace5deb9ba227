/*
 * Stores a player's pets in two maps at once. table maps each guid to its PetData. boxs maps a box
 * number to the pets in that box, keyed by full position, where position / 100 gives the box
 * (position 305 is in box 3). Box 0 is the bag; it and boxes 100 and up hold at most six pets, and
 * other boxes hold boxCap. Methods that add, move or remove pets update both maps, compact the bag
 * and boxes 100 and up through SortBag, and report each change to owner through OnDataNew,
 * OnDataUpdate or OnDataRemove when owner is set.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
	[SLua.CustomLuaClass]
	public class PetMgr : JsonableData
	{
		/// <summary>
		/// Every managed pet, by guid. TotalCount, GetAllPet, ToJsonData and the search methods
		/// read this map rather than boxs.
		/// </summary>
		protected Dictionary<string, PetData> table = new Dictionary<string, PetData>();
        public Dictionary<int, Dictionary<int, PetData>> boxs = new Dictionary<int, Dictionary<int, PetData>>();
		public ISqlDataOwner owner;
		/// <summary>
		/// Capacity of ordinary boxes. Box 0 and boxes 100 and up use BAG_CAP instead.
		/// </summary>
		public static int boxCap = 21;

        public delegate bool FindFunc(PetData t);
		public delegate void TraversalFunc(PetData t);

        public PetMgr()
        {
            // Creates the fixed set of box numbers. With the default box_count of 40 these are 0
            // to 40, 91 to 99, 100 to 102, 110 and 200 to 249. Indexing any box number not created
            // here makes boxs[box] throw.
            for (int i = 0; i <= ConstVal.GetVal("box_count", 40); ++i)
            {
                boxs.Add(i, new Dictionary<int, PetData>());
            }
			for (int i= 91; i< 100; ++i)
            {
                boxs.Add(i, new Dictionary<int, PetData>());
            }
			for (int i = 100; i < 103; ++i)
            {
                boxs.Add(i, new Dictionary<int, PetData>());
            }
			boxs.Add(110, new Dictionary<int, PetData>());
            boxs.Add(200, new Dictionary<int, PetData>());
            for (int i = 201; i <= 209; ++i)
            {
                boxs.Add(i, new Dictionary<int, PetData>());
            }

            for (int i = 210; i < 250; ++i)
            {
                boxs.Add(i, new Dictionary<int, PetData>());
            }
        }

        public Dictionary<int, PetData> bag
        {
            get { return boxs[0]; }
        }

		public int TotalCount()
		{
            return table.Count;
		}

		public List<PetData> GetAllPet()
		{
			return new List<PetData>(table.Values);
		}

		public override string ToString()
		{
			JsonData petMgrData = ToJsonData();
            string ret = petMgrData.ToJson();
            return ret;
		}

		/// <summary>
		/// Serializes only the bag pets, unlike ToJsonData below, which writes every pet.
		/// </summary>
		public JsonData ToJsonDataForFight()
		{
			JsonData ret = new JsonData();
			ret.SetJsonType(JsonType.Array);
			foreach (PetData data in bag.Values)
			{
				ret.Add(data.ToJsonData());
			}
			return ret;
		}

        public JsonData ToJsonData()
        {
            JsonData ret = new JsonData();
            ret.SetJsonType(JsonType.Array);
			foreach (PetData data in table.Values)
            {
                ret.Add(data.ToJsonData());
            }
            return ret;
        }

		public void FromJsonData(JsonData jsonData)
		{
			// Adds to the existing state without clearing it. A pet enters table once ValidTest
			// passes. It enters its box only when idxInBox is between 0 and boxCap-1, its box
			// exists and its position is free. So a pet at 305 lands in boxs[3] under key 305,
			// while a pet whose box is missing stays only in table.
			for (int i = 0; i < jsonData.Count; ++i)
            {
                PetData data = new PetData();
                try
                {
					data.FromJsonData(jsonData[i]);
					if (data.ValidTest())
					{
						table[data.guid] = data;
                        int box = data.pos / 100;
						int posInBox = data.pos % 100;
						if(data.idxInBox >= 0 && data.idxInBox < boxCap)
						{
							if (boxs.ContainsKey(box) 
							    && !boxs[box].ContainsKey(data.pos))
                        	boxs[box].Add(data.pos, data);
						}
					}
                }
                catch (Exception e)
                {
                    // A malformed entry is logged and skipped, and the remaining entries keep
                    // loading.
                    Console.WriteLine("ReadPetFail {0}, {1}, {2}\n{3}\n{4}", data.uid, data.id, data.idex, e.Message, e.StackTrace);
                }
            }
		}

        public void FromJsonString(string jsonStr)
        {
            JsonData data = JsonMapper.ToObject(jsonStr);
            FromJsonData(data);
        }

		public int GetMaxPetLevelInBag()
		{
			// An empty bag gives 0.
			int level = 0;
			foreach (PetData data in bag.Values)
			{
				if (data.lv > level)
				{
					level = data.lv;
				}
			}
			return level;
		}

        public bool AddToBag(PetData data)
        {
			// Returns false and changes nothing if the guid is already managed or the bag already
			// holds six pets.
			if (table.ContainsKey(data.guid))
			{
				return false;
			}

			if (bag.Count >= BAG_CAP)
			{
				return false;
			}

			// table is filled first. Then the pet's old pos is replaced by the lowest free bag key
			// from 0 to 5. uid is set before OnDataNew, so the owner sees the final values.
			table[data.guid] = data;
			// fix pos
			data.pos = GetEmptyPosInBox(0);
			if (owner != null)
			{
				data.uid = owner.GetUID();
			}

			bag.Add(data.pos, data);

			if (owner != null)
			{
				owner.OnDataNew(data);
			}
            return true;
        }

		public int GetAutoEmptyPos()
		{
			// Tries a bag slot first, then the first free slot in boxes 1 to box_count. Returns -1
			// when both are full.
			int pos = GetEmptyPosInBox(0);
			if (pos >= 0)
				return pos;
			return GetSpacePos();
		}
        
		public bool AddPet(PetData pet)
		{
			// There is no capacity check. Dictionary.Add throws if the guid or position is already
			// taken, and a box number that does not exist throws; table is written before the box.
			// Otherwise the method always returns true.
			table.Add(pet.guid, pet);
			boxs[pet.box].Add(pet.pos, pet);
			if (owner != null)
            {
				pet.uid = owner.GetUID();
				owner.OnDataNew(pet);
            }
			return true;
		}

        public int PetCountInBox(int boxId)
        {
            if (boxs.ContainsKey(boxId))
            {
                return boxs[boxId].Count;
            }
            return 0;
        }

		const int BAG_CAP = 6;

		public bool BoxIsFull(int boxId)
        {
			// Box 0 and boxes 100 and up are full at 6 pets; other boxes are full at boxCap, which
			// is 21.
			return PetCountInBox(boxId) >= (boxId == 0 || boxId >= 100 ? BAG_CAP : boxCap);
        }

        public int GetEmptyPosInBox(int boxId)
        {
			// Scans the box's key range starting at boxId*100: box 3 checks 300 to 320, and box 0
			// checks 0 to 5. Returns the first free full position (not an index), or -1.
			int max = boxId * 100 + (boxId == 0 || boxId >= 100 ? BAG_CAP : boxCap);
			for (int pos = boxId * 100; pos < max; ++pos)
            {
                if (!boxs[boxId].ContainsKey(pos))
                {
                    return pos;
                }
            }

            return -1;
        }

        public int GetSpaceInBox(int boxId)
        {
			if (boxId == 0 || boxId >= 100)
				return BAG_CAP - boxs[0].Count;
            return boxCap - boxs[boxId].Count;
        }

        public int GetSpaceInComputer()
        {
			// Returns the first free full position across boxes 1 to box_count, or -1. This is the
			// same search as GetSpacePos.
			for (int i = 1; i <= ConstVal.GetVal("box_count", 40); ++i)
            {
                var pos = GetEmptyPosInBox(i);
                if (pos >= 0)
                {
                    return pos;
                }
            }
            return -1;
        }

        public int GetTotalSpaceInComputer()
        {
            int count = 0;
			// Sums boxCap minus each box's count over boxes 1 to box_count. For example, 40 empty
			// boxes give 840.
			for (int i = 1; i <= ConstVal.GetVal("box_count", 40); ++i)
            {
                count += GetSpaceInBox(i);
            }
            return count;
        }

		public int GetSpacePos()
		{
			for (int i = 1; i <= ConstVal.GetVal("box_count", 40); ++i)
			{
				var pos = GetEmptyPosInBox(i);
				if (pos >= 0)
				{
					return pos;
				}
			}
			return -1;
		}

        public PetData GetFirstAlivePet()
        {
            // Compacting first makes the bag keys 0 to Count-1, so bag[i] visits the pets in
            // position order without hitting a missing key.
            SortBag(0);
			for (int i = 0; i < bag.Count; ++i)
            {
                PetData pd = bag[i];
                if (pd.Alive())
                {
                    return pd;
                }
            }
            return null;
        }

		public PetData GetLastAlivePet()
		{
			// Unlike GetFirstAlivePet, this does not compact first. It expects the bag keys to be
			// 0 to Count-1, and bag[i] throws if a key in that range is absent.
			for (int i = bag.Count - 1; i >= 0; --i)
			{
				PetData pd = bag[i];
				if (pd.Alive())
				{
					return pd;
				}
			}
			return null;
		}

        public PetData GetInBagByIdx(int idxInBag)
        {
			// idxInBag is used directly as the bag key. This works only because bag keys are the
			// box 0 positions 0 to 5.
			if (idxInBag >= 0 && idxInBag < bag.Count)
            {
                PetData pd = bag[idxInBag];
                return pd;
            }
            return null;
        }

		public int FirstPetLevel()
		{
			PetData first = GetInBagByIdx(0);
			if (first != null)
				return first.lv;
			return 0;
		}

		public PetData GetPetByPos(int pos)
		{
			// The box comes from the position: 1207 looks in box 12 under key 1207. An unknown box
			// or a free slot gives null.
			int box = pos / 100;
			if (boxs.ContainsKey(box) && boxs[box].ContainsKey(pos))
			{
				return boxs[box][pos];
			}
			return null;
		}

		public void SwapPos(PetData d1, PetData d2)
		{
			int box1 = d1.pos / 100;
			int box2 = d2.pos / 100;
			// Both entries are removed before either is re-added, so swapping two pets in the same
			// box never hits Add's duplicate-key exception. Afterwards each pet sits in the
			// other's box under the other's old key.
			boxs[box1].Remove(d1.pos);
			boxs[box2].Remove(d2.pos);
			int bkd1Pos = d1.pos;
			d1.pos = d2.pos;
			d2.pos = bkd1Pos;
			boxs[box1].Add(d2.pos, d2);
			boxs[box2].Add(d1.pos, d1);
			if (owner != null)
				owner.OnDataUpdate(d1);
			if (owner != null)
				owner.OnDataUpdate(d2);
		}

		public void SetPos(PetData d, int newPos)
        {
            try
            {
				int oldBox = d.pos / 100;
                int newBox = newPos / 100;
				if (oldBox == 0 && newBox != 0 && bag.Count == 1)   // 最后一只主精灵，不让移到仓库
					return;
				// A target held by another pet cancels the move. Moving to the same position is
				// allowed and simply re-adds the pet. If newBox does not exist, this lookup throws
				// before anything changes, and the catch logs it.
				if (newPos != d.pos && boxs[newBox].ContainsKey(newPos))
					return;
				boxs[oldBox].Remove(d.pos);
                d.pos = newPos;
                boxs[newBox].Add(d.pos, d);
				// Closes the gap the pet left. If pets sit at 0, 1 and 2 and the one at 1 leaves,
				// the remaining 0 and 2 are renumbered to 0 and 1.
				if (oldBox == 0 || oldBox >= 100)
					SortBag(oldBox);
                // Any move into a box other than 0 calls Cure on the pet.
                if (newBox > 0)
					d.Cure();
				if (owner != null)
					owner.OnDataUpdate(d);
            }
            catch (Exception e)
            {
                Console.WriteLine("PetMgr::SetPos {0},{1},{2}\n{3}\n{4}", d.guid, d.pos, newPos, e.Message, e.StackTrace);
            }
		}

		public bool SortBag(int boxId)
		{
            bool changed = false;
			List<PetData> datas = new List<PetData>();
			datas.AddRange(boxs[boxId].Values);
			// Sorting by current position keeps the pets' relative order when they are renumbered.
			datas.Sort((left, right) => {
				return left.pos - right.pos;
			});
			boxs[boxId].Clear();
			for (int i = 0; i < datas.Count; ++i)
			{
				PetData pd = datas[i];
                // Positions become dense: bag keys {0,3,5} become {0,1,2}. The pets at 3 and 5 get
                // new pos values and are reported to owner, and the method returns true. A bag
                // that is already dense returns false.
                int newPos = boxId * 100 + i;
				boxs[boxId].Add(newPos, pd);
                if (pd.pos != newPos)
                {
                    pd.pos = newPos;
                    if (owner != null)
                    {
                        owner.OnDataUpdate(pd);
                    }
                    changed = true;
                }
			}
            return changed;
		}

		public void FixPetsPosInAllBox()
		{
			var pets = new List<PetData>();
			foreach (PetData pd in table.Values)
            {
				// Selects pets whose idxInBox is outside 0 to boxCap-1, or that are not stored by
				// reference at boxs[pd.box][pd.pos]. This includes pets that loading placed only
				// in table.
				if (pd.idxInBox < 0 || pd.idxInBox >= boxCap ||
				    !boxs.ContainsKey(pd.box) || !boxs[pd.box].ContainsKey(pd.pos) ||
				    !ReferenceEquals(boxs[pd.box][pd.pos], pd))
				{
					pets.Add(pd);
				}
            }
			// add to new pos
			foreach (PetData pd in pets)
            {
				// Each selected pet gets the first free slot in boxes 1 to box_count. GetSpacePos
				// never returns a box 0 position, so this check only excludes -1. In that case the
				// pet's pos stays -1 and it is added to no box.
				pd.pos = GetSpacePos();
				if (pd.pos > 0)
				{
					boxs[pd.box].Add(pd.pos, pd);
					if (owner != null)
						owner.OnDataUpdate(pd);
				}
            }
		}

        public PetData RemoveByGuid(string guid)
        {
			// An unknown guid returns null and changes nothing.
			PetData pd = Find(guid);
            if (null != pd)
            {
				// uid is cleared before the owner receives OnDataRemove. The bag and boxes 100 and
				// up are compacted afterwards, so later pets there move up and are reported as
				// updates.
				pd.uid = 0;
                boxs[pd.box].Remove(pd.pos);
				table.Remove(pd.guid);
                if (null != owner)
                {
                    owner.OnDataRemove(pd);
                }
                if (pd.box == 0 || pd.box >= 100)
                    SortBag(pd.box);
            }
            return pd;
        }

		public void UpdateItem(PetData d)
		{
			// For an existing pet, the values are copied into the stored instance with CloneFrom,
			// so other references to that instance see the new values. For a new pet, the passed
			// object itself is stored in table and in its box, and uid is set before OnDataNew.
			PetData item = Find(d.guid);
            if (null != item)
            {
                item.CloneFrom(d);
                if (null != owner)
                {
                    owner.OnDataUpdate(item);
                }
            }
            else
            {
                table.Add(d.guid, d);
				boxs[d.box].Add(d.pos, d);
                if (null != owner)
                {
					d.uid = owner.GetUID();
                    owner.OnDataNew(d);
                }
            }
		}

		public PetData Find(string guid)
		{
			if (table.ContainsKey(guid))
			{
				return table[guid];
			}
			return null;
		}

		public PetData FindInBagById(int id)
		{
			foreach (PetData pd in bag.Values)
			{
				if (pd.ID == id)
				{
					return pd;
				}
			}
			return null;
		}

		public PetData FindBy(FindFunc func)
		{
            // Returns the first match in table's enumeration order, which Dictionary does not
            // define, or null if nothing matches.
            foreach (PetData pd in table.Values)
            {
                if (func(pd))
                {
                    return pd;
                }
            }

            return null;
		}

		public void Traversal(TraversalFunc func)
		{
            foreach (PetData pd in table.Values)
            {
				func(pd);
            }
		}

        public int DeadPetInBag()
        {
            // Computed as the bag count minus the number of alive pets.
            return bag.Count - AlivePetInBag();
        }

        public int AlivePetInBag()
        {
            int cnt = 0;
            foreach (PetData pd in bag.Values)
            {
                if (pd.Alive())
                {
                    cnt++;
                }
            }
            return cnt;
        }

        public void SwapPet(PetData p1,PetData p2)
        {
            SwapPos(p1, p2);
        }

        public void RemovePet(PetData pd)
        {
			pd.uid = 0;
            RemoveByGuid(pd.guid);
        }

        public PetData GetPetAtBox(int boxId, int posIdx)
        {
            if (!boxs.ContainsKey(boxId))
            {
                return null;
            }
            // posIdx is the offset inside the box: box 2 with posIdx 4 reads key 204.
            int pos = boxId * 100 + posIdx;

            if (boxs[boxId].ContainsKey(pos))
            {
                return boxs[boxId][pos];
            }
            return null;
        }

		public PetData FindPet(int petId, int petIdEx, int level)
		{
			PetData pet = FindBy((pd) => {
				if (pd.id == petId && pd.idex == petIdEx)
				{
					// A level of 0 matches any level.
					if (level == 0 || level == pd.lv)
					{
						return true;
					}
				}
				return false;
			});
			return pet;
		}

		public bool PetInBagHasSkill(int skillId)
		{
			foreach (PetData pd in bag.Values)
			{
				if (pd.GetSkillIdx(skillId) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		public PetData FindBindPet(int bindValue)
        {
			PetData pet = FindBy((pd) => {
				if (pd.bind == bindValue)
				{
					return true;
				}
				return false;
			});
			return pet;
        }

		public int CountBindPet(int bindValue)
		{
			int cnt = 0;
			Traversal((pd) => {
				if (pd.bind == bindValue)
				{
					++cnt;
				}
			});
			return cnt;
		}

		public PetData FindBindPet(int petId, int petIdex, int bindValue)
		{
			PetData pet = FindBy((pd) => {
				if (pd.bind == bindValue && pd.id == petId && pd.idex == petIdex)
				{
					return true;
				}
				return false;
			});
			return pet;
		}

		public int CountBindPet(int petId, int petIdex, int bindValue)
		{
			int cnt = 0;
			Traversal((pd) => {
				if (pd.bind == bindValue && pd.id == petId && pd.idex == petIdex)
				{
					++cnt;
				}
			});
			return cnt;
		}

		public bool IsTheOnlyOneInBag(PetData pet)
		{
			// True only when this pet is at bag key 0 and key 1 is empty, which relies on the bag
			// being compacted.
			return ReferenceEquals(pet, GetInBagByIdx(0)) && null == GetInBagByIdx(1);
		}

		public JsonData CountPetForToplistCollect()
		{
			JsonData jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Array);

			int cntTotal = 0;
			int cntSg = 0;
			Dictionary<int, int> dict = new Dictionary<int, int>();
			Dictionary<int, int> dictSg = new Dictionary<int, int>();
            // Walks every pet, counting all pets and the distinct id values. It counts the pets
            // with sg above zero separately in the same way.
            Traversal((PetData pd) => {
				++cntTotal;
				if (!dict.ContainsKey(pd.id))
				{
					dict.Add(pd.id, 1);
				} else {
					dict[pd.id]++;
				}

				if (pd.sg > 0)
				{
					if (!dictSg.ContainsKey(pd.id))
					{
						dictSg.Add(pd.id, 1);
					} else {
						dictSg[pd.id]++;
					}
					++cntSg;
				}
			});

			// The result is a two-element array with the sg counts first. For ids 5, 5 and 7,
			// where one of the 5s has sg 1, the result is [{cnt_type:1,cnt:1},{cnt_type:2,cnt:3}].
			JsonData sgData = new JsonData();
			sgData["cnt_type"] = dictSg.Count;
			sgData["cnt"] = cntSg;
			jsonData.Add(sgData);

            JsonData petData = new JsonData();
			petData["cnt_type"] = dict.Count;
			petData["cnt"] = cntTotal;
			jsonData.Add(petData);

			return jsonData;
		}
	}
}
