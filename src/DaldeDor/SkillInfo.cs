/*
 * Skill rows, plus the per-pet skill rules that load into RuleTable. RuleTable.Parse runs each
 * rule's Init before reading keys; Init turns the rule's text fields into a skill id and validity
 * and adds the skill to the pet's lists: all skills, initial pool, level-up map or evolution
 * skills. PetInfo must therefore load first. BeValid queries ask whether a pet form, keyed
 * id*100+idex, can get a skill through a given table.
 */
using System;
using System.Collections.Generic;
using SLua;
using LitJson;

namespace DaldeDor
{
	[CustomLuaClass]
	public class SkillInfo : StaticInfo
	{
		public string attr = string.Empty;
		public int attr_i = 0;
		public string tp = string.Empty;
		public int type_i = 0;
		public int target = 0;
		public int power = 0;
		public int hitrate = 0;
		public int pp = 0;
		public int pp_max = 0;
		public int melee = 0;
		public int buff35 = 0;
		public int buff45 = 0;
		public int disable118 = 0;
		public int snatch = 0;
		public int mirror = 0;
		public int move = 0;
		public int ex = 0;
		public int exRate = 0;
		public int c_l = 0;
		public int c_i = 0;
		public int c_c = 0;
		public int teachPetCnt = 0;
		public int z = 0;
		public int zi = 0;
		public int zz = 0;
		public int zzi = 0;
		public int dmgAssessed = 0;
		public string[] se = new string[4];
		public string[] snd = new string[2];
		public int[] priority = new int[2];
		public string pri = string.Empty;
		public string types = string.Empty;

		public SkillInfo()
			: base()
		{ }

		public override void Init()
		{
			base.Init();
			attr = attr.Trim();
			attr_i = InfoMgr<AttrInfo>.Name2Id(attr);
			tp = tp.Trim();
			// The first literal gives type_i 0, the second gives 1, and anything else gives 2.
			if (tp == "物理")
				type_i = 0;
			else if (tp == "特殊")
				type_i = 1;
			else
				type_i = 2;

			if (!string.IsNullOrEmpty(pri))
			{
				// Comma-separated, at most two values; "1,-2" sets priority to 1 and -2, and any
				// extra values are ignored.
				string[] pris = pri.Split(new char[] { ',' });
				for (int i = 0; i < pris.Length && i < priority.Length; ++i)
				{
					priority[i] = Convert.ToInt32(pris[i]);
				}
			}
		}

		public static SkillInfo GetInfo(int skillId)
		{
			SkillInfo info = InfoMgr<SkillInfo>.GetInfo(skillId);
			// Only id 9999 gets a synthesized row when missing; it is added to the table so later
			// calls return the same object.
			if (null == info && skillId == 9999)
			{
				info = new SkillInfo();
				info.power = 40;
				info.attr = "无";
				info.id = 9999;
				info.target = 1;
				info.pp = 9999;
				info.pp_max = 9999;
				info.tp = "物理";
				info.hitrate = 100;
				info.type_i = 0;
				InfoMgr<SkillInfo>.table.Add(skillId, info);
			}
			return info;
		}

		public static int Name2Id(string nameCn)
		{
			return InfoMgr<SkillInfo>.Name2Id(nameCn);
		}

		public static SkillInfo GetInfoByName(string nameCn)
		{
			return InfoMgr<SkillInfo>.GetInfo(nameCn);
		}

		public bool TypesContains(string subType)
		{
			return types.Contains(subType);
		}

		public double ShuXingXiangKe(PetInfo pet)
		{
			// The product of the rates against both pet types; for example, 2.0 and 0.5 give 1.0.
			double rate = AttrInfo.GetRate(this.attr_i, pet.attr_i[0]);
			rate *= AttrInfo.GetRate(this.attr_i, pet.attr_i[1]);
			return rate;
		}

		public bool Is237()
		{
			return Is237(id);
		}

		public static bool Is237(int id)
		{
			// True for 237 or any id from 5002 to 5018.
			if (237 == id || (id >= 5002 && id <= 5018))
				return true;
			return false;
		}
	}

	[CustomLuaClass]
	public class SkillGetRule : RuleItem<int, int>
	{
		public int id = 0;
		public int idex = 0;
		public string T2 = null;
		public string val = null;
		public int skill_id = 0;
		public int valid = 0;

		public SkillGetRule()
			: base()
		{ }

		public override int GetKey1()
		{
			return id * 100 + idex;
		}

		public override int GetKey2()
		{
			return skill_id;
		}

		public override void Init()
		{
			base.Init();
			// T2 holds one leading character followed by digits, so "x33" gives skill 33. This
			// runs before GetKey2, which returns that value.
			skill_id = Convert.ToInt32(T2.Substring(1));
			valid = Convert.ToInt32(val);
			PetInfo pet = PetInfo.GetInfo(id, idex);
			// Every row, valid or not, adds the skill once to totalSkill when the pet exists.
			if (pet != null && !pet.totalSkill.Contains(skill_id))
				pet.totalSkill.Add(skill_id);
		}
	}

	[CustomLuaClass]
	public class SkillTeachRule : SkillGetRule
	{
		public SkillTeachRule()
			: base()
		{}

		public static bool BeValid(int id, int idex, int skill)
		{
			// A missing rule means the skill can't be taught; otherwise valid above 0 decides.
			SkillTeachRule rule = RuleTable<int, int, SkillTeachRule>.GetRule(id * 100 + idex, skill);
			if (rule != null)
				return rule.valid > 0;
			return false;
		}

		public override void Init()
		{
			base.Init();
			// Counts the pets that can be taught the skill; the skill row must already be loaded.
			if (valid > 0)
				SkillInfo.GetInfo(skill_id).teachPetCnt++;
		}
	}

	[CustomLuaClass]
	public class SkillBaseGetRule : SkillGetRule
	{
		public SkillBaseGetRule()
			: base()
		{ }

		public override void Init()
		{
			base.Init();
			PetInfo pet = PetInfo.GetInfo(id, idex);
			if (null != pet)
			{
				// Appended without checking valid or duplicates; SetInitSkill draws from this
				// pool.
				pet.initSkillPool.Add(skill_id);
			}
		}

		public static bool BeValid(int id, int idex, int skill)
		{
			SkillGetRule rule = RuleTable<int, int, SkillBaseGetRule>.GetRule(id * 100 + idex, skill);
			if (rule != null)
				return rule.valid > 0;
			return false;
		}
	}

	[CustomLuaClass]
	public class SkillBookRule : SkillGetRule
	{
		public SkillBookRule()
			: base()
		{ }

		public static bool BeValid(int id, int idex, int skill)
		{
			SkillGetRule rule = RuleTable<int, int, SkillBookRule>.GetRule(id * 100 + idex, skill);
			if (rule != null)
				return rule.valid > 0;
			return false;
		}
	}

	[CustomLuaClass]
	public class SkillEggRule : SkillGetRule
	{
		public SkillEggRule()
			: base()
		{ }

		public static bool BeValid(int id, int idex, int skill)
		{
			SkillGetRule rule = RuleTable<int, int, SkillEggRule>.GetRule(id * 100 + idex, skill);
			if (rule != null)
				return rule.valid > 0;
			return false;
		}
	}

	[CustomLuaClass]
	public class SkillLevelLearnRule : RuleItem<int, int>
	{
		public int id = 0;
		public int idex = 0;
		public string T2 = null;
		public string val = null;
		public int skill_id = 0;
		public List<int> levels = null;

		public SkillLevelLearnRule()
			: base()
		{ }

		public override int GetKey1()
		{
			return id * 100 + idex;
		}

		public override int GetKey2()
		{
			return skill_id;
		}

		public static bool BeValid(int id, int idex, int skill)
		{
			SkillLevelLearnRule rule = RuleTable<int, int, SkillLevelLearnRule>.GetRule(id * 100 + idex, skill);
			// Valid when at least one level parsed; levels stays empty when the pet is missing.
			if (rule != null)
				return rule.levels != null && rule.levels.Count > 0;
			return false;
		}

		public override void Init()
		{
			base.Init();
			try
			{
				skill_id = Convert.ToInt32(T2.Substring(1));
				levels = new List<int>();
				PetInfo petInfo = PetInfo.GetInfo(id, idex);
				if (null != petInfo)
				{
					// A val such as "1,15,30" files the skill under levels 1, 15 and 30 in
					// levelUpSkill.
					string[] levelStrs = val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string levelStr in levelStrs)
					{
						int level = Convert.ToInt32(levelStr);
						levels.Add(level);
						if (!petInfo.levelUpSkill.ContainsKey(level))
							petInfo.levelUpSkill.Add(level, new List<int>());
						petInfo.levelUpSkill[level].Add(skill_id);
						if (!petInfo.totalSkill.Contains(skill_id))
							petInfo.totalSkill.Add(skill_id);
					}
				}
			}
			catch (Exception ex)
			{
				// A bad row is logged to the console and is still stored by RuleTable.Parse,
				// keeping whatever fields were set before the failure.
				Console.WriteLine("levelup skill {0}, {1}, {2},{3}\n{4}", id, idex, T2, ex.Message, ex.StackTrace);
			}
		}
	}

	[CustomLuaClass]
	public class SkillEvoRule : SkillGetRule
	{
		public SkillEvoRule()
			: base()
		{ }

		public override void Init()
		{
			base.Init();
			PetInfo pet = PetInfo.GetInfo(id, idex);
			if (null != pet)
			{
				// Appended without duplicate checks.
				pet.evoSkill.Add(skill_id);
			}
		}
	}
}
