/*
 * Holds one pet's saved state: box position, level, per-stat `pv` and `up` values, the four skill
 * slots with their PP, held item and status. It derives battle stats and other values from that
 * state. `Create` rolls a new pet from `info`, while `ToJsonData` and `FromJsonData` mirror each
 * other's key names, and `CloneFrom` copies a pet by going through them. `GetSaveString` feeds the
 * SQL insert and update builders. The arrays `skills`, `ppRemain`, `ppMax` and `inheritSkills` are
 * parallel by slot, with 0 marking an empty skill slot, and the stat getters combine `pv`, `up`,
 * `info.fv`, `lv` and `xg`.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using SLua;

namespace DaldeDor
{
	/// <summary>
	/// Exposed to Lua through SLua; `id`, `idex`, `info`, `guid`, `sex`, `sg`, `skin`, `txIdx` and
	/// `v` are not declared here and come from the base type.
	/// </summary>
	[CustomLuaClass]
	public class PetData : PetVisualData, ISqlData
	{
		/// <summary>
		/// Left empty, `GetName` falls back to the name from `info`.
		/// </summary>
		public string name = string.Empty;
		public int uid;
		/// <summary>
		/// Packs box and slot as box * 100 + slot, so 305 gives box 3 and `idxInBox` 5.
		/// </summary>
		public int pos;
		public int box
		{
			get
			{
				return pos / 100;
			}
		}

		public int idxInBox
		{
			get
			{
				return pos % 100;
			}
		}

		/// <summary>
		/// Combines `id` and `idex` as id * 100 + idex, so id 25 with idex 1 gives 2501. `Recreate`
		/// splits it back the same way, and `GetZSkill` compares it against `zzList`.
		/// </summary>
		public int ID
		{
			get
			{
				return id * 100 + idex;
			}
		}

		/// <summary>
		/// Skill ids are zeroed first so that `info.SetInitSkill` in `Create` fills an empty array;
		/// `Create` then rerolls every other value, including a new `guid`.
		/// </summary>
		public void Recreate(int newID, int lvNew)
		{
			ResetInfo();
			ClearSkills();
			Create(newID / 100, newID % 100, lvNew);
		}

		/// <summary>
		/// The getter returns the `spec_attr_i` entry at `txIdx`, or entry 0 when that one is 0, so
		/// { 10, 20, 0 } with `txIdx` 2 reads 10. The setter only moves `txIdx` to a matching index
		/// among the first three entries, the last match winning, and ignores values that match
		/// none.
		/// </summary>
		public int tx
		{
			get
			{
				return info.spec_attr_i[txIdx] > 0 ? info.spec_attr_i[txIdx] : info.spec_attr_i[0];
			}
			set
			{
				if (value != info.spec_attr_i[txIdx])
				{
					for (int i = 0; i < 3; i++)
					{
						if (value == info.spec_attr_i[i])
						{
							txIdx = i;
						}
					}
				}
			}
		}
		/// <summary>
		/// `LevelUp` stops raising this at 100.
		/// </summary>
		public int lv = 1;
		public int xg;
		public int size;
		public int hp;
		public int exp;
		public int qm;
		/// <summary>
		/// Six entries per stat; `Create` rolls them, and `GetPv` caps reads at 31.
		/// </summary>
		public int[] pv = new int[6];
		/// <summary>
		/// Six entries limited by `AddUp` to 252 each and 510 in total.
		/// </summary>
		public int[] up = new int[6];
		public void ClearUp()
		{
			for (int i = 0; i < up.Length; i++)
			{
				up[i] = 0;
			}
		}
		public int ball;
		public int cx;
		public string cxer = string.Empty;
		public int ct;
		public int item;
		/// <summary>
		/// Kept in step slot by slot with `ppRemain`, `ppMax` and `inheritSkills`; a 0 marks an
		/// empty slot.
		/// </summary>
		public int[] skills = new int[4];
		public int[] ppRemain = new int[4];
		public int[] ppMax = new int[4];
		public int[] inheritSkills = new int[4];

		public int bind;
		public int bh;

		public bool BeMega()
		{
			return info.BeMega();
		}

		/// <summary>
		/// Looks for an evolution entry of type 4 whose first parameter string equals the held item
		/// id written as text. `MegaEvo` repeats the same search without the null check on
		/// `evoInfoList`, so this test should pass first.
		/// </summary>
		public bool CanMegaEvo()
		{
			if (item == 0)
			{
				return false;
			}

			if (info.evoInfoList == null)
			{
				return false;
			}

			foreach (EvolutionInfo ei in info.evoInfoList)
			{
				if (ei.evo_type == 4 && ei.param[0] == item.ToString())
				{
					return true;
				}
			}
			return false;
		}

		public void MegaEvo()
		{
			foreach (EvolutionInfo ei in info.evoInfoList)
			{
				if (ei.evo_type == 4 && ei.param[0] == item.ToString())
				{
					EvoTo(ei);
					return;
				}
			}
		}

		/// <summary>
		/// True as soon as one slot yields a nonzero result from `GetZSkill`.
		/// </summary>
		public bool CanZ()
		{
			for (int i = 0; i < 4; i++)
			{
				if (GetZSkill(i) > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A single status id; `ClearBuff` clears it only when the id matches, while `Cure` clears
		/// any positive value.
		/// </summary>
		public int yc;
		public int ycRemainRounds;

		public bool ClearBuff(int bfId)
		{
			if (yc == bfId)
			{
				yc = 0;
				return true;
			}
			return false;
		}

		public string GetName()
		{
			if (string.IsNullOrEmpty(name))
			{
				return info.GetName();
			}
			return name;
		}

		public string itemName
		{
			get
			{
				if (item > 0)
				{
					return ItemInfo.GetInfo(item).GetName();
				}
				return string.Empty;
			}
		}

		public ItemInfo itemInfo
		{
			get
			{
				if (item > 0)
				{
					return ItemInfo.GetInfo(item);
				}
				return null;
			}
		}

		/// <summary>
		/// Finds the first slot holding the highest `pv`, since ties keep the earlier slot, then
		/// computes 1 + value % 5 + slot * 5. For example, a highest value of 31 in slot 1 gives 1
		/// + 1 + 5 = 7; all zeros give 1.
		/// </summary>
		public string gx
		{
			get
			{
				int maxPvIdx = 0, maxPv = 0;
				for (int i = 0; i < 6; i++)
				{
					if (pv[i] > maxPv)
					{
						maxPvIdx = i;
						maxPv = pv[i];
					}
				}
				int id = 1 + maxPv % 5 + maxPvIdx * 5;
				return InfoMgr<PersonalityInfo>.GetInfo(id).GetName();
			}
		}

		/// <summary>
		/// Only fields written by `ToJsonData` carry over. Values are copied element by element
		/// into this object's own arrays, so the two pets share no array.
		/// </summary>
		public void CloneFrom(PetData data)
		{
			JsonData jd = data.ToJsonData();
			FromJsonData(jd);
		}

		public PetData Clone()
		{
			PetData pd = new PetData();
			pd.CloneFrom(this);
			return pd;
		}

		/// <summary>
		/// Arrays are flattened into suffixed keys (pv0–pv5, up0–up5, sk0–sk3, pp, pm, isk); the
		/// names must match the ones `FromJsonData` reads.
		/// </summary>
		public override JsonData ToJsonData()
		{
			JsonData jd = base.ToJsonData();
			jd["uid"] = uid;
			jd["pos"] = pos;
			jd["name"] = name;
			jd["lv"] = lv;
			jd["xg"] = xg;
			jd["size"] = size;
			jd["hp"] = hp;
			jd["exp"] = exp;
			jd["qm"] = qm;

			for (int i = 0; i < pv.Length; i++)
			{
				jd["pv" + i] = pv[i];
				jd["up" + i] = up[i];
			}

			jd["cx"] = cx;
			jd["cxer"] = cxer;
			jd["item"] = item;

			for (int i = 0; i < skills.Length; i++)
			{
				jd["sk" + i] = skills[i];
				jd["pp" + i] = ppRemain[i];
				jd["pm" + i] = ppMax[i];
				jd["isk" + i] = inheritSkills[i];
			}

			jd["yc"] = yc;
			jd["ycrr"] = ycRemainRounds;
			jd["ct"] = ct;
			jd["ball"] = ball;
			jd["bind"] = bind;
			jd["bh"] = bh;
			return jd;
		}

		/// <summary>
		/// Required keys are read directly, while uid, qm, isk*, ycrr and bh are checked with
		/// `Keys.Contains` so that records without them still load.
		/// </summary>
		public override void FromJsonData(JsonData jsonData)
		{
			base.FromJsonData(jsonData);
			// A missing uid resets it to 0, whereas a missing qm, ycrr or bh keeps the value
			// already in the object.
			if (jsonData.Keys.Contains("uid"))
			{
				uid = (int)jsonData["uid"];
			}
			else
			{
				uid = 0;
			}
			pos = (int)jsonData["pos"];
			// A non-string name leaves the current name unchanged.
			if (jsonData["name"].IsString)
			{
				name = (string)jsonData["name"];
			}
			lv = (int)jsonData["lv"];
			xg = (int)jsonData["xg"];
			size = (int)jsonData["size"];
			hp = (int)jsonData["hp"];
			exp = (int)jsonData["exp"];
			if (jsonData.Keys.Contains("qm"))
			{
				qm = (int)jsonData["qm"];
			}
			for (int i = 0; i < pv.Length; i++)
			{
				pv[i] = (int)jsonData["pv" + i];
				up[i] = (int)jsonData["up" + i];
			}
			// `v` is recomputed from the freshly loaded `pv` as the count of entries at 31 or
			// more.
			v = GetFullPvCount();
			cx = (int)jsonData["cx"];
			cxer = (string)jsonData["cxer"];
			item = (int)jsonData["item"];

			for (int i = 0; i < skills.Length; i++)
			{
				this.skills[i] = (int)jsonData["sk" + i];
				this.ppRemain[i] = (int)jsonData["pp" + i];
				this.ppMax[i] = (int)jsonData["pm" + i];
				// A filled slot stored with a max PP of 0 gets the default PP from `SkillInfo`.
				if (this.skills[i] > 0 && this.ppMax[i] == 0)
				{
					this.ppMax[i] = SkillInfo.GetInfo(this.skills[i]).pp;
				}
				if (jsonData.Keys.Contains("isk" + i))
				{
					this.inheritSkills[i] = (int)jsonData["isk" + i];
				}
			}
			// `SortSkills` moves `skills`, `ppRemain` and `ppMax` but not `inheritSkills`, which
			// stay at their stored indices.
			SortSkills();
			yc = (int)jsonData["yc"];
			if (jsonData.Keys.Contains("ycrr"))
			{
				ycRemainRounds = (int)jsonData["ycrr"];
			}
			ct = (int)jsonData["ct"];
			ball = (int)jsonData["ball"];
			// A stored ball of 0 is replaced with 160001.
			if (ball == 0)
			{
				ball = 160001;
			}
			bind = (int)jsonData["bind"];
			if (jsonData.Keys.Contains("bh"))
			{
				bh = (int)jsonData["bh"];
			}
		}

		/// <summary>
		/// Backslashes are doubled before quotes, so a\b becomes a\\b and O'Brien becomes O''Brien;
		/// null becomes empty.
		/// </summary>
		private static string EscapeSql(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		/// <summary>
		/// Uses the `insert ... set` column list form, with `guid` first, followed by the shared
		/// column list.
		/// </summary>
		public string GetSqlInsert()
		{
			return "insert into pet set guid='" + EscapeSql(guid) + "'," + GetSaveString();
		}

		public string GetSqlUpdate()
		{
			return "update pet set " + GetSaveString() + " where guid='" + EscapeSql(guid) + "'";
		}

		public string GetSqlDelete()
		{
			return "delete from pet where guid='" + EscapeSql(guid) + "'";
		}

		/// <summary>
		/// Numbers are appended bare and text columns are quoted through `EscapeSql`, giving text
		/// such as id=25,idex=0,pos=305,name='',…. The tx column stores the slot index `txIdx`, not
		/// the value the `tx` getter returns.
		/// </summary>
		public string GetSaveString()
		{
			string sql = "id=" + id;
			sql += ",idex=" + idex;
			sql += ",pos=" + pos;
			sql += ",name='" + EscapeSql(name) + "'";
			sql += ",lv=" + lv;
			sql += ",sex=" + sex;
			sql += ",xg=" + xg;
			sql += ",sg=" + sg;
			sql += ",size=" + size;
			sql += ",hp=" + hp;
			sql += ",exp=" + exp;
			sql += ",item=" + item;
			sql += ",cx=" + cx;
			sql += ",cxer='" + EscapeSql(cxer) + "'";
			sql += ",qm=" + qm;
			sql += ",tx=" + txIdx;
			sql += ",ct=" + ct;
			sql += ",ball=" + ball;
			sql += ",bind=" + bind;
			sql += ",bh=" + bh;
			sql += ",skin=" + skin;

			for (int i = 0; i < 4; i++)
			{
				sql += string.Format(",sk{0}={1},pp{0}={2},pm{0}={3},isk{0}={4}", i, skills[i], ppRemain[i], ppMax[i], inheritSkills[i]);
			}

			for (int i = 0; i < pv.Length; i++)
			{
				sql += ",pv" + i + "=" + pv[i] + ",up" + i + "=" + up[i];
			}
			sql += ",yc=" + yc;
			sql += ",ycrr=" + ycRemainRounds;
			sql += ",uid=" + uid;
			return sql;
		}

		public int TotalPv()
		{
			int sumOfPv = 0;
			for (int i = 0; i < pv.Length; i++)
			{
				sumOfPv += pv[i];
			}
			return sumOfPv;
		}

		public int TotalUp()
		{
			int sumOfUp = 0;
			for (int i = 0; i < up.Length; i++)
			{
				sumOfUp += up[i];
			}
			return sumOfUp;
		}

		/// <summary>
		/// A positive delta is clamped to the smaller of the room left in the total (510 minus
		/// `TotalUp`) and in this slot (252 minus `up[idx]`). For example, a total of 500, a slot
		/// value of 250 and a delta of 20 add only 2; if either room is 0 the call returns false.
		/// </summary>
		public bool AddUp(int idx, int delta)
		{
			if (delta > 0)
			{
				int maxRemain = 510 - TotalUp();
				int maxRemain2 = 252 - up[idx];
				int maxRemain3 = System.Math.Min(maxRemain, maxRemain2);
				if (maxRemain <= 0)
				{
					return false;
				}
				if (maxRemain2 <= 0)
				{
					return false;
				}
				up[idx] += System.Math.Min(delta, maxRemain3);
				return true;
			}
			else
			{
				if (up[idx] <= 0)
				{
					return false;
				}
				up[idx] += delta;
				if (up[idx] < 0)
				{
					up[idx] = 0;
				}
				if (hp > GetHpMax())
				{
					hp = GetHpMax();
				}
				return true;
			}
		}

		/// <summary>
		/// An empty slot gives 0. If the held item equals the skill's `zi`, the result is `ski.z`,
		/// or the skill itself when `z` is 0. Otherwise `zzList` is scanned in records of four
		/// values: skill, pet `ID`, item, result.
		/// </summary>
		public int GetZSkill(int idx)
		{
			if (skills[idx] == 0)
			{
				return 0;
			}
			SkillInfo ski = SkillInfo.GetInfo(skills[idx]);
			if (item == ski.zi)
			{
				if (ski.z == 0)
				{
					return skills[idx];
				}
				else
				{
					return ski.z;
				}
			}
			for (int i = 0; i < zzList.Length; i += 4)
			{
				if (ski.id == zzList[i] && ID == zzList[i + 1] && item == zzList[i + 2])
				{
					return zzList[i + 3];
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the first slot with an exact match; a request for 237 also matches any slot that
		/// `SkillInfo.Is237` accepts. Non-positive ids give -1.
		/// </summary>
		public int GetSkillIdx(int skillId)
		{
			if (skillId > 0)
			{
				for (int i = 0; i < skills.Length; i++)
				{
					if (skillId == skills[i])
					{
						return i;
					}
					if (skillId == 237 && SkillInfo.Is237(skills[i]))
					{
						return i;
					}
				}
			}
			return -1;
		}

		public SkillInfo GetSkillInfoByIdx(int idx)
		{
			if (idx >= 0 && idx < skills.Length && skills[idx] > 0)
			{
				return SkillInfo.GetInfo(skills[idx]);
			}
			return null;
		}

		/// <summary>
		/// Skill 165 resolves even when it is not learned, matching `GetPPRemain` reporting 999 for
		/// it and `GetRandSkillIdForFight` returning it when no PP is left.
		/// </summary>
		public SkillInfo GetSkill(int skillId)
		{
			if (skillId == 165)
			{
				return SkillInfo.GetInfo(165);
			}
			for (int i = 0; i < skills.Length; i++)
			{
				if (skillId == skills[i])
				{
					return SkillInfo.GetInfo(skillId);
				}
			}
			return null;
		}

		public bool NoSkillHasPP()
		{
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0 && ppRemain[i] > 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// PP is ignored here, and skill 1 is the fallback when every slot is empty.
		/// </summary>
		public int GetRandSkillId()
		{
			List<int> skillList = new List<int>();
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0)
				{
					skillList.Add(skills[i]);
				}
			}
			if (skillList.Count == 0)
			{
				skillList.Add(1);
			}
			return skillList[MyRandom.Rand(skillList.Count)];
		}

		public int GetRandSkillIdForFight()
		{
			List<int> skillList = new List<int>();
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0 && ppRemain[i] > 0)
				{
					skillList.Add(skills[i]);
				}
			}
			if (skillList.Count == 0)
			{
				return 165;
			}
			int idx = MyRandom.Rand(skillList.Count);
			return skillList[idx];
		}

		/// <summary>
		/// Makes a weighted pick among the NPC's listed skills that this pet knows and still has PP
		/// for. With rates 30 and 70 the sum is 100, and a draw of 45 fails the first (45 ≥ 30),
		/// drops to 15 and picks the second. It returns 0 when nothing was picked.
		/// </summary>
		public int GetRandSkillIdByRate(NpcPetInfo npi)
		{
			Dictionary<int, int> enableSkillDic = new Dictionary<int, int>();
			int sum = 0;
			for (int i = 0; i < npi.skills.Length; i++)
			{
				if (npi.skills[i] > 0 && npi.rate[i] > 0)
				{
					int skillIdx = GetSkillIdx(npi.skills[i]);
					if (skillIdx >= 0 && ppRemain[skillIdx] > 0)
					{
						enableSkillDic.Add(npi.skills[i], npi.rate[i]);
						sum += npi.rate[i];
					}
				}
			}

			int randInt = MyRandom.Rand(sum);
			foreach (KeyValuePair<int, int> kvp in enableSkillDic)
			{
				if (randInt < kvp.Value)
				{
					return kvp.Key;
				}
				else
				{
					randInt -= kvp.Value;
				}
			}
			return 0;
		}

		/// <summary>
		/// Fails on a duplicate or when no slot is free; otherwise it fills the first empty slot
		/// with full PP. `inheritSkills` is not touched.
		/// </summary>
		public bool AddSkill(int skillId)
		{
			int emptyIdx = -1;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] == skillId)
				{
					return false;
				}
				if (skills[i] == 0 && emptyIdx == -1)
				{
					emptyIdx = i;
				}
			}
			if (emptyIdx >= 0)
			{
				skills[emptyIdx] = skillId;
				ppRemain[emptyIdx] = SkillInfo.GetInfo(skillId).pp;
				ppMax[emptyIdx] = ppRemain[emptyIdx];
				return true;
			}

			return false;
		}

		/// <summary>
		/// Every matching slot is cleared before the arrays are shifted by `SortSkills`.
		/// </summary>
		public bool RemoveSkill(int skillId)
		{
			bool removed = false;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] == skillId)
				{
					skills[i] = 0;
					ppRemain[i] = 0;
					ppMax[i] = 0;
					removed = true;
				}
			}
			SortSkills();
			return removed;
		}

		/// <summary>
		/// Each empty slot it meets is overwritten by shifting the later entries down one, and the
		/// last slot is then zeroed. For example, { 5, 0, 7, 9 } becomes { 5, 7, 9, 0 }.
		/// </summary>
		public void SortSkills()
		{
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] == 0)
				{
					int j = i;
					for (; j < skills.Length - 1; j++)
					{
						skills[j] = skills[j + 1];
						ppRemain[j] = ppRemain[j + 1];
						ppMax[j] = ppMax[j + 1];
					}
					skills[j] = 0;
					ppRemain[j] = 0;
					ppMax[j] = 0;
				}
			}
		}

		public int SkillCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < skills.Length; i++)
				{
					if (skills[i] > 0)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Compares against the `tx` getter, so the fallback to entry 0 applies.
		/// </summary>
		public bool HasSpecAttr(int specAttr)
		{
			return specAttr == tx;
		}

		public string SpecAttrName
		{
			get
			{
				if (tx > 0)
				{
					return SpecAttrInfo.GetInfo(tx).GetName();
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public bool Alive()
		{
			return hp > 0;
		}

		public bool CanAct()
		{
			return Alive();
		}

		/// <summary>
		/// A pet at 0 hp does not take the delta, but the result is still clamped to [0,
		/// `GetHpMax`]. The return is the applied change: hp 30, max 50 and delta +40 give 50 and
		/// return 20.
		/// </summary>
		public int AddHp(int delta)
		{
			int oldHp = hp;
			if (hp > 0)
			{
				hp += delta;
			}
			if (hp < 0)
			{
				hp = 0;
			}
			if (hp > GetHpMax())
			{
				hp = GetHpMax();
			}
			return hp - oldHp;
		}

		/// <summary>
		/// `id`, `idex` and `lv` are assigned before `info` is checked, so a failed call still
		/// leaves them changed.
		/// </summary>
		public bool Create(int pid, int pidex, int lvIn)
		{
			id = pid;
			idex = pidex;
			lv = lvIn;
			if (info == null)
			{
				Console.WriteLine("CreatePetFail {0}-{1}", pid, pidex);
				return false;
			}

			guid = Guid.NewGuid().ToString();
			name = string.Empty;
			ct = Timer.TimestampNow();

			info.SetInitSkill(skills);
			int skillcnt = SkillCount;
			// Skill 1 is the fallback when the initial set is empty; PP, max PP and the inherited
			// copy are then filled only for non-empty slots.
			if (skillcnt == 0)
			{
				skills[0] = 1;
			}

			for (int i = 0; i < 4; i++)
			{
				if (skills[i] > 0)
				{
					ppRemain[i] = SkillInfo.GetInfo(skills[i]).pp;
					ppMax[i] = ppRemain[i];
					inheritSkills[i] = skills[i];
				}
			}

			// `info.male_rate` is compared against a draw from `MyRandom.Rand(1000)`; `non_sex`
			// overrides the result to 2.
			sex = MyRandom.Rand(1000) < info.male_rate ? 1 : 0;
			if (info.non_sex > 0)
			{
				sex = 2;
			}
			xg = 1 + MyRandom.Rand(25);
			// `sg` becomes 1 only when the 8192-sided draw returns 8191, and `non_shiny` forces it
			// back to 0.
			sg = MyRandom.Rand(8192) == 8191 ? 1 : 0;
			if (info.non_shiny > 0)
			{
				sg = 0;
			}
			size = MyRandom.Rand(5);
			int totalPv = 0;
			// Builds a random visiting order of the six stat indices by inserting each index at a
			// position drawn from the current list size.
			List<int> randIdx = new List<int>();
			int green17 = 0;
			for (int i = 0; i < pv.Length; i++)
			{
				randIdx.Insert(MyRandom.Rand(randIdx.Count), i);
			}
			for (int i = 0; i < randIdx.Count; i++)
			{
				int k = randIdx[i];
				// Each roll is capped by min(32, 172 − total), tightened to min(31, 160 − total)
				// once any stat has hit 31. For example, a first roll of 31 leaves the next cap at
				// min(31, 129) = 31.
				int maxPv = Math.Min(32, 172 - totalPv);
				if (green17 > 0)
				{
					maxPv = Math.Min(31, 160 - totalPv);
				}
				pv[k] = MyRandom.Rand(maxPv);
				if (pv[k] > 31)
				{
					pv[k] = 31;
				}
				totalPv += pv[k];
				if (pv[k] == 31)
				{
					green17++;
				}
			}
			qm = info.friendship;

			if (info.spec_attr_i[1] > 0)
			{
				txIdx = MyRandom.Rand(2);
			}
			else
			{
				txIdx = 0;
			}

			// Must come last, because `GetHpMax` reads the `pv` and `lv` set above.
			hp = GetHpMax();
			return true;
		}

		/// <summary>
		/// Same selection as the end of `Create`: slot 0 or 1 when the second entry exists,
		/// otherwise slot 0.
		/// </summary>
		public void RandomSpecAttr()
		{
			if (info.spec_attr_i[1] > 0)
			{
				txIdx = MyRandom.Rand(2);
			}
			else
			{
				txIdx = 0;
			}
		}

		public void ClearSkills()
		{
			for (int i = 0; i < 4; i++)
			{
				skills[i] = 0;
			}
		}

		/// <summary>
		/// Collects the level-up skills for every level up to `lv`. If no current skill has power,
		/// it adds one random damaging skill from that pool, then tries min(4, pool size) random
		/// picks. `AddSkill` rejects duplicates and full sets, so fewer skills may be added.
		/// </summary>
		public void SetSkillsForWildPet()
		{
			List<int> levelUpSkillList = new List<int>();
			foreach (KeyValuePair<int, List<int>> kvp in info.levelUpSkill)
			{
				if (kvp.Key <= lv)
				{
					levelUpSkillList.AddRange(kvp.Value);
				}
			}
			bool hasPower = false;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0 && SkillInfo.GetInfo(skills[i]).power > 0)
				{
					hasPower = true;
					break;
				}
			}

			if (!hasPower)
			{
				List<int> powerSkillList = new List<int>();
				foreach (int skillId in levelUpSkillList)
				{
					if (SkillInfo.GetInfo(skillId).power > 0)
					{
						powerSkillList.Add(skillId);
					}
				}
				if (powerSkillList.Count > 0)
				{
					AddSkill(powerSkillList[MyRandom.Rand(powerSkillList.Count)]);
				}
			}

			for(int i = 0; i < 4 && i < levelUpSkillList.Count; i++)
			{
				AddSkill(levelUpSkillList[MyRandom.Rand(levelUpSkillList.Count)]);
			}

		}

		public int GetHpMax()
		{
			return GetHpMax(lv);
		}

		/// <summary>
		/// Id 292 always has 1 hp. Otherwise, with integer division, `pv` 31, `fv` 100, `up` 252
		/// and level 50 give (31 + 200 + 63) * 50 / 100 + 10 + 50 = 207.
		/// </summary>
		public int GetHpMax(int lvIn)
		{
			if (id == 292)
			{
				return 1;
			}
			int maxHp = (GetPv(0) + 2 * info.fv[0] + up[0] / 4) * lvIn / 100 + 10 + lvIn;
			return maxHp;
		}

		/// <summary>
		/// The first letter of `exp_type` maps to a curve index, 'A' to 0 and 'B' to 1, with 'A'
		/// used when the string is empty.
		/// </summary>
		public int GetExpLevelUp()
		{
			char type = 'A';
			if (info.exp_type.Length > 0)
			{
				type = info.exp_type[0];
			}
			return ExpInfo.GetLevelUpExp(lv, type - 'A');
		}

		public void LevelUp()
		{
			if (lv < 100)
			{
				lv++;
			}
		}

		public int GetPv(int idx)
		{
			return Math.Min(pv[idx], 31);
		}

		public int GetFullPvCount()
		{
			int count = 0;
			for (int i = 0; i < 6; i++)
			{
				if (pv[i] >= 31)
				{
					count++;
				}
			}
			return count;
		}

		public int GetAttack()
		{
			return GetAttack(lv);
		}

		/// <summary>
		/// Same shape as the other stat getters: (pv + 2 * fv + up / 4) * lv / 100 + 5, then ×11/10
		/// or ×9/10 by `xg`, so 100 becomes 110 or 90. Across the five stat getters, `xg` values 1,
		/// 7, 13, 19 and 25 leave every stat unchanged.
		/// </summary>
		public int GetAttack(int lv)
		{
			int a = (GetPv(1) + 2 * info.fv[1] + up[1] / 4) * lv / 100 + 5;
			if (xg >= 2 && xg <= 5)
			{
				a = a * 11 / 10;
			}
			else if (xg == 6 || xg == 11 || xg == 16 || xg == 21)
			{
				a = a * 9 / 10;
			}
			return a;
		}

		public int GetDefence()
		{
			return GetDefence(lv);
		}

		public int GetDefence(int lv)
		{
			int a = (GetPv(2) + 2 * info.fv[2] + up[2] / 4) * lv / 100 + 5;
			if (xg == 6 || xg == 8 || xg == 9 || xg == 10)
			{
				a = a * 11 / 10;
			}
			else if (xg == 2 || xg == 12 || xg == 17 || xg == 22)
			{
				a = a * 9 / 10;
			}
			return a;
		}

		public int GetSpeed()
		{
			return GetSpeed(lv);
		}

		public int GetSpeed(int lv)
		{
			int a = (GetPv(5) + 2 * info.fv[5] + up[5] / 4) * lv / 100 + 5;
			if (xg == 11 || xg == 12 || xg == 14 || xg == 15)
			{
				a = a * 11 / 10;
			}
			else if (xg == 3 || xg == 8 || xg == 18 || xg == 23)
			{
				a = a * 9 / 10;
			}
			return a;
		}

		public int GetSpecAttack()
		{
			return GetSpecAttack(lv);
		}

		public int GetSpecAttack(int lv)
		{
			int a = (GetPv(3) + 2 * info.fv[3] + up[3] / 4) * lv / 100 + 5;
			if (xg == 16 || xg == 17 || xg == 18 || xg == 20)
			{
				a = a * 11 / 10;
			}
			else if (xg == 4 || xg == 9 || xg == 14 || xg == 24)
			{
				a = a * 9 / 10;
			}
			return a;
		}

		public int GetSpecDefence()
		{
			return GetSpecDefence(lv);
		}

		public int GetSpecDefence(int lv)
		{
			int a = (GetPv(4) + 2 * info.fv[4] + up[4] / 4) * lv / 100 + 5;
			if (xg == 21 || xg == 22 || xg == 23 || xg == 24)
			{
				a = a * 11 / 10;
			}
			else if (xg == 5 || xg == 10 || xg == 15 || xg == 20)
			{
				a = a * 9 / 10;
			}
			return a;
		}

		/// <summary>
		/// Uses an exact match only, without the 237 family handling of `GetSkillIdx`; skill 165
		/// reports 999.
		/// </summary>
		public int GetPPRemain(int skillId)
		{
			if (skillId == 165)
			{
				return 999;
			}
			for (int i = 0; i < skills.Length; i++)
			{
				if (skillId == skills[i])
				{
					return ppRemain[i];
				}
			}
			return 0;
		}

		/// <summary>
		/// Takes one PP from the first matching slot that still has PP left.
		/// </summary>
		public void DecreasePP(int skillId)
		{
			for (int i = 0; i < skills.Length; i++)
			{
				if (skillId == skills[i] && ppRemain[i] > 0)
				{
					ppRemain[i]--;
					break;
				}
			}
		}

		/// <summary>
		/// Addresses a slot by index and clamps the result to [0, `ppMax`].
		/// </summary>
		public bool AddPPbyIdx(int idx, int addPP)
		{
			if (idx >= 0 && idx < 4)
			{
				ppRemain[idx] += addPP;
				if (ppRemain[idx] > ppMax[idx])
				{
					ppRemain[idx] = ppMax[idx];
				}
				else if (ppRemain[idx] < 0)
				{
					ppRemain[idx] = 0;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Finds the slot through `GetSkillIdx` and clamps only the upper bound; it returns true
		/// only when PP actually rose.
		/// </summary>
		public bool AddPP(int skillId, int deltaPP)
		{
			int idx = GetSkillIdx(skillId);
			if (idx >= 0)
			{
				int oldPP = ppRemain[idx];
				ppRemain[idx] += deltaPP;
				if (ppRemain[idx] > ppMax[idx])
				{
					ppRemain[idx] = ppMax[idx];
				}
				return ppRemain[idx] > oldPP;
			}
			return false;
		}

		/// <summary>
		/// Restores a zero max PP from `SkillInfo` before refilling, and counts the slots that were
		/// raised.
		/// </summary>
		public int ResetPP()
		{
			int count = 0;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0)
				{
					if (ppMax[i] == 0)
					{
						ppMax[i] = SkillInfo.GetInfo(skills[i]).pp;
					}
					int maxPP = ppMax[i];
					if (ppRemain[i] < maxPP)
					{
						ppRemain[i] = maxPP;
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Reports true if hp, any PP or `yc` changed; `ycRemainRounds` is left as it is.
		/// </summary>
		public bool Cure()
		{
			bool changed = false;
			if (hp != GetHpMax())
			{
				hp = GetHpMax();
				changed = true;
			}
			if (ResetPP() > 0)
			{
				changed = true;
			}
			if (yc > 0)
			{
				yc = 0;
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// Positive deltas are doubled when `ball` is 160019, and the result is clamped to 0..255.
		/// For example, qm 250 with +5 on that ball becomes 255 and returns 5.
		/// </summary>
		public int AddQm(int delta)
		{
			int oldQm = qm;
			if (delta > 0 && ball == 160019)
			{
				delta *= 2;
			}
			qm += delta;
			if (qm > 255)
			{
				qm = 255;
			}
			if (qm < 0)
			{
				qm = 0;
			}
			return qm - oldQm;
		}

		/// <summary>
		/// `ResetInfo` follows the new `id`/`idex` so that `info` reflects the evolved form. For
		/// type 3, the held item is cleared when either condition text contains the item marker.
		/// </summary>
		public void EvoTo(EvolutionInfo evoInfo)
		{
			id = evoInfo.id;
			idex = evoInfo.idex;
			ResetInfo();
			if (evoInfo.evo_type == 3)
			{
				if (evoInfo.cond[0].Contains("携带物品") || evoInfo.cond[1].Contains("携带物品"))
				{
					item = 0;
				}
			}
		}

		/// <summary>
		/// Gives "25" for idex 0 and "25-1" for idex 1.
		/// </summary>
		public string IconName()
		{
			string iconName = id.ToString();
			if (idex > 0)
			{
				iconName += "-" + idex;
			}
			return iconName;
		}

		/// <summary>
		/// Counts skills that have PP and are not type 2 whose rate, multiplied over the target's
		/// two `attr_i` entries, exceeds 1. For example, 2.0 × 1.0 counts, while 2.0 × 0.5 does
		/// not.
		/// </summary>
		public int KezhiSkillCount(PetData pet)
		{
			int count = 0;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0 && ppRemain[i] > 0)
				{
					SkillInfo ski = SkillInfo.GetInfo(skills[i]);
					if (ski.type_i == 2)
					{
						continue;
					}
					double rate = AttrInfo.GetRate(ski.attr_i, pet.info.attr_i[0]);
					rate *= AttrInfo.GetRate(ski.attr_i, pet.info.attr_i[1]);
					if (rate > 1d)
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// PP is ignored here. Rates within 0.1 of the best count as equal, and the higher power
		/// then wins; the result is 0 when every skill is empty or of type 2.
		/// </summary>
		public int MaxKezhiSkill(PetData pet)
		{
			int bestSkill = 0;
			double bestRate = 0d;
			int bestPower = 0;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0)
				{
					SkillInfo ski = SkillInfo.GetInfo(skills[i]);
					if (ski.type_i == 2)
					{
						continue;
					}
					double rate = AttrInfo.GetRate(ski.attr_i, pet.info.attr_i[0]);
					rate *= AttrInfo.GetRate(ski.attr_i, pet.info.attr_i[1]);
					if (rate - bestRate > 0.1 || Math.Abs(rate - bestRate) <= 0.1 && ski.power > bestPower)
					{
						bestRate = rate;
						bestSkill = skills[i];
						bestPower = ski.power;
					}
				}
			}
			return bestSkill;
		}

		/// <summary>
		/// The first skill that is not type 2 is taken, then replaced only by a strictly higher
		/// power.
		/// </summary>
		public int MaxPowerSkill()
		{
			int bestSkill = 0;
			int bestPower = 0;
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0)
				{
					SkillInfo ski = SkillInfo.GetInfo(skills[i]);
					if (ski.type_i == 2)
					{
						continue;
					}
					if (bestSkill == 0 || ski.power > bestPower)
					{
						bestPower = ski.power;
						bestSkill = skills[i];
					}
				}
			}
			return bestSkill;
		}

		public bool MaxKezhiSkillNoPP(PetData pet)
		{
			// Falls back to the highest-power skill when no rate-based choice exists.
			int skillId = MaxKezhiSkill(pet);
			if (skillId == 0)
			{
				skillId = MaxPowerSkill();
			}
			if (GetPPRemain(skillId) == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when no usable damaging skill reaches a rate of 1, including when none is usable.
		/// </summary>
		public bool BeiKezhi(PetData pet)
		{
			for (int i = 0; i < skills.Length; i++)
			{
				if (skills[i] > 0 && ppRemain[i] > 0)
				{
					SkillInfo ski = SkillInfo.GetInfo(skills[i]);
					if (ski.type_i == 2)
					{
						continue;
					}
					double rate = AttrInfo.GetRate(ski.attr_i, pet.info.attr_i[0]);
					rate *= AttrInfo.GetRate(ski.attr_i, pet.info.attr_i[1]);
					if (rate >= 1d)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The first three entries are hp, attack and defence; entries 3 to 5 read indices 5, 4 and
		/// 3, which are speed, special defence and special attack.
		/// </summary>
		public float[] Get6D(int dType)
		{
			float[] values = new float[6];
			for (int i = 0; i < 3; i++)
			{
				values[i] = Get6D(dType, i);
			}
			for (int i = 3; i < 6; i++)
			{
				values[i] = Get6D(dType, 8 - i);
			}
			return values;
		}

		/// <summary>
		/// Type 0 compares each stat with a clone whose `pv` are all 31 and `up` all 252. Type 1
		/// gives (pv + 1) / 32, type 2 (up + 1) / 252 (up 126 gives about 0.504), and type 3 `fv`
		/// over `PetInfo.fvMax`.
		/// </summary>
		public float Get6D(int dType, int idx)
		{
			if (dType == 0)
			{
				// Clones through JSON on every call, so `Get6D(int)` builds three of these clones.
				PetData maxPet = new PetData();
				maxPet.CloneFrom(this);
				for (int i = 0; i < 6; i++)
				{
					maxPet.pv[i] = 31;
					maxPet.up[i] = 252;
				}
				switch (idx)
				{
					case 0:
						return GetHpMax() * 1f / maxPet.GetHpMax();
					case 1:
						return GetAttack() * 1f / maxPet.GetAttack();
					case 2:
						return GetDefence() * 1f / maxPet.GetDefence();
					case 3:
						return GetSpecAttack() * 1f / maxPet.GetSpecAttack();
					case 4:
						return GetSpecDefence() * 1f / maxPet.GetSpecDefence();
					case 5:
						return GetSpeed() * 1f / maxPet.GetSpeed();
					default:
						return 1f;
				}
			}
			if (dType == 1)
			{
				return (GetPv(idx) + 1) / 32f;
			}
			if (dType == 2)
			{
				return (up[idx] + 1) / 252f;
			}
			if (dType == 3)
			{
				return info.fv[idx] * 1f / PetInfo.fvMax[idx];
			}
			return 1f;
		}

		public int Skill237Idx()
		{
			for (int i = 0; i < skills.Length; i++)
			{
				if (SkillInfo.Is237(skills[i]))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds a union of skills in this order: initial pool, evolution skills, level-ups up to
		/// `lv`, inherited skills, and the level-ups of up to two earlier forms. Entries already
		/// known (per `GetSkillIdx`) or already listed are skipped, and the current `lv` bounds the
		/// earlier forms too.
		/// </summary>
		public List<int> GetAllSkillCanLearn()
		{
			List<int> skillList = new List<int>();
			for (int i = 0; i < info.initSkillPool.Count; i++)
			{
				int skillId = info.initSkillPool[i];
				if (GetSkillIdx(skillId) < 0 && !skillList.Contains(skillId))
				{
					skillList.Add(skillId);
				}
			}
			for (int i = 0; i < info.evoSkill.Count; i++)
			{
				int skillId = info.evoSkill[i];
				if (GetSkillIdx(skillId) < 0 && !skillList.Contains(skillId))
				{
					skillList.Add(skillId);
				}
			}
			for (int level = 1; level <= lv; level++)
			{
				if (info.levelUpSkill.ContainsKey(level))
				{
					for (int i = 0; i < info.levelUpSkill[level].Count; i++)
					{
						int skillId = info.levelUpSkill[level][i];
						if (GetSkillIdx(skillId) < 0 && !skillList.Contains(skillId))
						{
							skillList.Add(skillId);
						}
					}
				}
			}
			for (int i = 0; i < inheritSkills.Length; i++)
			{
				if (inheritSkills[i] > 0 && GetSkillIdx(inheritSkills[i]) < 0 && !skillList.Contains(inheritSkills[i]))
				{
					skillList.Add(inheritSkills[i]);
				}
			}
			if (info.evoFrom != null)
			{
				foreach (PetInfo fromInfo in info.evoFrom)
				{
					for (int level = 1; level <= lv; level++)
					{
						if (fromInfo.levelUpSkill.ContainsKey(level))
						{
							for (int i = 0; i < fromInfo.levelUpSkill[level].Count; i++)
							{
								int skillId = fromInfo.levelUpSkill[level][i];
								if (GetSkillIdx(skillId) < 0 && !skillList.Contains(skillId))
								{
									skillList.Add(skillId);
								}
							}
						}
					}
					if (fromInfo.evoFrom != null)
					{
						foreach (PetInfo firstInfo in fromInfo.evoFrom)
						{
							for (int level = 1; level <= lv; level++)
							{
								if (firstInfo.levelUpSkill.ContainsKey(level))
								{
									for (int i = 0; i < firstInfo.levelUpSkill[level].Count; i++)
									{
										int skillId = firstInfo.levelUpSkill[level][i];
										if (GetSkillIdx(skillId) < 0 && !skillList.Contains(skillId))
										{
											skillList.Add(skillId);
										}
									}
								}
							}
						}
					}
				}
			}
			return skillList;
		}

		/// <summary>
		/// Flat records of four values read by `GetZSkill`: skill id, pet `ID`, held item and
		/// resulting skill. The first matching record wins, so repeated records change nothing.
		/// </summary>
		private static int[] zzList = {
									  85, 2601, 250025, 700,
									  85, 2507, 250029, 719,
									  85, 2508, 250029, 719,
									  85, 2509, 250029, 719,
									  85, 2510, 250029, 719,
									  85, 2511, 250029, 719,
									  85, 2512, 250029, 719,
									  85, 2513, 250029, 719,
									  85, 2507, 250029, 719,
									  94, 15100, 250028, 703,
									  344, 2500, 250019, 658,
									  387, 13300, 250027, 702,
									  416, 14300, 250026, 701,
									  444, 74500, 250034, 724,
									  444, 74501, 250034, 724,
									  444, 74502, 250034, 724,
									  583, 77800, 250033, 725,
									  662, 72400, 250020, 695,
									  663, 72700, 250021, 696,
									  664, 73000, 250022, 697,
									  691, 78400, 250035, 723,
									  712, 80200, 250024, 699,
									  713, 79100, 250030, 726,
									  713, 80001, 250030, 726,
									  714, 79200, 250031, 727,
									  714, 80002, 250031, 727,
									  717, 78500, 250023, 698,
									  717, 78600, 250023, 698,
									  717, 78700, 250023, 698,
									  717, 78800, 250023, 698,
									  722, 80003, 250032, 728
};
	}
}
