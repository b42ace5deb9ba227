/*
 * Per-form pet data keyed by id*100+idex, with shared indexes built as rows load: the base-form
 * handbook, region handbooks, distinct body types and colors, per-stat maxima, and a list of keys
 * with ca set. Init resolves type and ability names through AttrInfo and SpecAttrInfo, so those
 * and RegionInfo load first. Evolution and skill rules then fill the evolution, egg and skill
 * fields. The remaining methods answer type, egg group, evolution chain and location queries.
 */
using System;
using System.Collections.Generic;
using SLua;
using LitJson;

namespace DaldeDor
{
	[CustomLuaClass]
	public class PetInfo : StaticInfo
	{
		public int idex = 0;
		public string[] attr = new string[2];
		public int[] attr_i = new int[2];
		public int[] fv = new int[6];
		public string[] spec_attr = new string[3];
		public int[] spec_attr_i = new int[3];
		public int[] up = new int[6];
		public int[] item = new int[2];
		public int[] rate = new int[2];
		public int male_rate = 0;
		public string exp_type = null;
		public double height = 0;
		public double weight = 0;
		public string body_type = null;
		public int catch_rate = 0;
		public string color_in_book = null;
		public int friendship = 0;
		public int non_sex = 0;
		public int non_shiny = 0;
		public int sex_diff = 0;
		public string class_type = null;
		public string egg_class = null;
		public int egg_life = 0;
		public int egg_id = 0;
		public int egg_idex = 0;
		public int base_exp = 0;
		public int scale = 100;
		public int[] hid = new int[7];
		public static List<int> caPetList = new List<int>();
		public static List<PetInfo> handbookGlobal = new List<PetInfo>();
		public static List<string> bodyTypes = new List<string>();
		public static List<string> colors = new List<string>();
		/// <summary>
		/// Per-stat maxima over all loaded pets, which Get6DFv uses to scale stats.
		/// </summary>
		public static int[] fvMax = new int[] {0, 0, 0, 0, 0, 0};
		public List<int> initSkillPool = new List<int>();
		/// <summary>
		/// Maps each level to the skills learned at it; filled by SkillLevelLearnRule.
		/// </summary>
		public Dictionary<int, List<int> > levelUpSkill = new Dictionary<int, List<int> >();
		public List<int> totalSkill = new List<int>();
		public List<int> evoSkill = new List<int>();
		public List<EvolutionInfo> evoInfoList = null;
		public List<PetInfo> evoFrom = null;
		public int evo_lv = 0;
		public int non_follow = 0;
		public int x = 0;
		public int y = 0;
		public int x1 = 0;
		public int y1 = 0;
		public int am = 0;
		public int ca = 0;
		public List<int> locationList = null;

		public PetInfo()
			: base()
		{
		}

		public string Attr1
		{
			get
			{
				// Returns an empty string when the slot holds 0.
				if (attr_i[0] > 0)
					return AttrInfo.GetInfo(attr_i[0]).GetName();
				return string.Empty;
			}
		}

		public string Attr2
		{
			get
			{
				if (attr_i[1] > 0)
					return AttrInfo.GetInfo(attr_i[1]).GetName();
				return string.Empty;
			}
		}

		public bool HasAttr(int attr)
		{
			// A slot of 0 means no type (see Attr1), so HasAttr(0) matches such a slot.
			if (attr_i[0] == attr)
				return true;
			if (attr == attr_i[1])
				return true;
			return false;
		}

		public bool BeMega()
		{
			if (idex > 0 && name[0].Contains("超级"))
				return true;
			return false;
		}

		public override int GetKey()
		{
			// For example, id 25 with idex 1 gives 2501; idex must stay below 100 for keys to be
			// unique.
			return id * 100 + idex;
		}

		public override void Init()
		{
			base.Init();
			if (0 == idex)
				handbookGlobal.Add(this);
			for (int i = 0;  i < hid.Length; ++i)
			{
				// Slot i maps to region (i+1)*10000, so hid[2] > 0 adds the pet to region 30000's
				// handbook.
				if (hid[i] > 0)
					RegionInfo.GetInfo((i + 1) * 10000).handbook.Add(this);
			}

			for (int i = 0; i < attr.Length; ++i)
			{
				attr[i] = attr[i].Trim();
				attr_i[i] = InfoMgr<AttrInfo>.Name2Id(attr[i]);
			}

			for (int i = 0; i < spec_attr.Length; ++i) {
				spec_attr[i] = spec_attr[i].Trim();
				// This literal counts as no ability and leaves spec_attr_i at 0.
				if (spec_attr[i] == "无")
					spec_attr[i] = string.Empty;
				if (!string.IsNullOrEmpty(spec_attr[i]))
					spec_attr_i[i] = InfoMgr<SpecAttrInfo>.Name2Id(spec_attr[i]);
			}

			body_type = body_type.Trim();
			if (!bodyTypes.Contains(body_type))
				bodyTypes.Add(body_type);
			color_in_book = color_in_book.Trim();
			if (!colors.Contains(color_in_book))
				colors.Add(color_in_book);

			// A scale of 0 is read as the default 100.
			if (0 == scale)
				scale = 100;

			for (int i = 0; i < fv.Length; ++i) {
				if (fv[i] > fvMax[i])
					fvMax[i] = fv[i];
			}

			// The egg id starts as the pet itself; EvolutionInfo.Init later copies the
			// predecessor's.
			egg_id = id;
			egg_idex = idex;

			if (ca > 0)
				caPetList.Add(GetKey());
		}

		public static PetInfo GetInfo(int id, int idex)
		{
			int keyId = id * 100 + idex;
			return InfoMgr<PetInfo>.GetInfo(keyId);
		}

		public static PetInfo GetInfo(int keyId)
		{
			return InfoMgr<PetInfo>.GetInfo(keyId);
		}

		public static PetInfo GetInfoByName(string nameCn)
		{
			return InfoMgr<PetInfo>.GetInfo(nameCn);
		}

		public static bool ReloadInfoMgr()
		{
			return InfoMgr<PetInfo>.Reload();
		}

		public static string GetPetName(int infoId)
		{
			PetInfo info = GetInfo(infoId);
			if (null == info)
				return "InvalidPet" + infoId;
			return info.GetName();
		}

		public void SetInitSkill(int[] skills)
		{
			// With more than four candidates, the pool is shuffled by random insertion and the
			// shuffled order is kept. Then up to four skills are copied, leaving any other slots
			// of skills untouched.
			if (initSkillPool.Count > 4)
			{
				List<int> skillPool = new List<int>();
				foreach (int skillId in initSkillPool)
				{
					skillPool.Insert(MyRandom.Rand(skillPool.Count + 1), skillId);
				}
				initSkillPool = skillPool;
			}
			for (int i = 0; i < 4 && i < initSkillPool.Count; ++i)
				skills[i] = initSkillPool[i];
		}

		public float[] Get6DFv()
		{
			float[] ret = new float[6];
			// Each stat is divided by its maximum, with stats 3 and 5 swapped in the output:
			// fv[5]=50 and fvMax[5]=100 give ret[3]=0.5.
			ret[0] = fv[0] * 1.0f / fvMax[0];
			ret[1] = fv[1] * 1.0f / fvMax[1];
			ret[2] = fv[2] * 1.0f / fvMax[2];
			ret[3] = fv[5] * 1.0f / fvMax[5];
			ret[4] = fv[4] * 1.0f / fvMax[4];
			ret[5] = fv[3] * 1.0f / fvMax[3];
			return ret;
		}

		public void AddLocation(int mapId)
		{
			// The list is created on first use, and duplicate map ids are ignored.
			if (null == locationList)
				locationList = new List<int>();
			if (!locationList.Contains(mapId))
			{
				locationList.Add(mapId);
			}
		}

		public int WildMapCount()
		{
			if (null != locationList)
				return locationList.Count;
			return 0;
		}

		public bool NoEgg()
		{
			return egg_class.Contains("未发现");
		}

		public static bool SameEggGroup(PetInfo info1, PetInfo info2)
		{
			// Groups are '/'-separated and compared after trimming, so "A/B" and " B" share B.
			string[] eggGroup1 = info1.egg_class.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string[] eggGroup2 = info2.egg_class.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < eggGroup1.Length; ++i)
			{
				for (int j = 0; j < eggGroup2.Length; ++j)
				{
					if (eggGroup1[i].Trim() == eggGroup2[j].Trim())
						return true;
				}
			}
			return false;
		}

		public bool EggGroupMatch(PetInfo info2)
		{
			// Checks run in order: either side with no egg fails; id 132 pairs with any id but
			// 132; otherwise a non_sex pet on either side fails, and the rest need a shared egg
			// group.
			if (NoEgg())
				return false;
			if (info2.NoEgg())
				return false;
			if (132 == this.id)
			{
				if (132 == info2.id)
					return false;
				return true;
			}
			else
			{
				if (132 == info2.id)
					return true;

				if (132 != this.id && this.non_sex > 0 && 132 != info2.id)
					return false;
				if (132 != this.id && 132 != info2.id && info2.non_sex > 0)
					return false;
				return SameEggGroup(this, info2);
			}
		}

		public static bool SameEvoChain(PetInfo info1, PetInfo info2)
		{
			// Tried both ways because InEvoChain only walks predecessors.
			if (info1.InEvoChain(info2))
				return true;
			if (info2.InEvoChain(info1))
				return true;
			return false;
		}

		public bool InEvoChain(PetInfo infoKey)
		{
			// Recurses through evoFrom, so it returns true when infoKey is any predecessor,
			// compared by key.
			if (null == this.evoFrom)
				return false;
			foreach (PetInfo evoPet in this.evoFrom)
			{
				if (evoPet.GetKey() == infoKey.GetKey())
					return true;
				if (evoPet.InEvoChain(infoKey))
					return true;
			}
			return false;
		}
	}
}
