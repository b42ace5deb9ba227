/*
 * Evolution rows link a predecessor pet form to its successor. Init runs as each row loads and
 * wires PetInfo data: evolution lists, evolution level, egg ids and evoFrom back-links, so PetInfo
 * must be loaded first. RecalcEggId then pulls egg ids one step further along chains.
 */
using System;
using System.Collections.Generic;
using SLua;
using LitJson;

namespace DaldeDor
{
	public class EvolutionInfo : StaticInfo
	{
		public int idex = 0;
		public int prev_id = 0;
		public int prev_idex = 0;
		public int evo_type = 0;
		public int evo_lv = 0;
		public int priority = 0;
		public string[] cond = new string[2];
		public string[] param = new string[2];

		public EvolutionInfo()
			: base()
		{}

		public override int GetKey()
		{
			// For example, idex 0, id 2, prev_idex 0, prev_id 1 gives (0*1000+2)*100000 + 0*1000 +
			// 1 = 200001.
			return (idex * 1000 + id) * 100000 + prev_idex * 1000 + prev_id;
		}

		public override void Init()
		{
			base.Init();
			{
				PetInfo cur_info = PetInfo.GetInfo(prev_id, prev_idex);
				if (null == cur_info.evoInfoList)
					cur_info.evoInfoList = new List<EvolutionInfo>();
				cur_info.evoInfoList.Add(this);
				// Higher priority sorts first; the last row loaded for a predecessor sets its
				// evo_lv.
				cur_info.evoInfoList.Sort(delegate(EvolutionInfo left, EvolutionInfo right) {
					return right.priority - left.priority;
				});
				cur_info.evo_lv = evo_lv;

				PetInfo next_info = PetInfo.GetInfo(id, idex);
				next_info.egg_id = cur_info.egg_id;
				next_info.egg_idex = cur_info.egg_idex;
				if (evo_type < 4)
				{
					PetInfo info = PetInfo.GetInfo(id, idex);
					if (null == info.evoFrom)
						info.evoFrom = new List<PetInfo>();
					info.evoFrom.Add(cur_info);
				}
			}
		}

		public static bool ReloadInfoMgr()
		{
			return InfoMgr<EvolutionInfo>.Reload();
		}

		public static EvolutionInfo GetInfo(int keyId)
		{
			return InfoMgr<EvolutionInfo>.GetInfo(keyId);
		}

		public static void RecalcEggId()
		{
			// A pet whose egg pet itself points to another egg takes that target, one step per
			// call.
			InfoMgr<PetInfo>.Traversal(delegate(PetInfo petInfo) {
				if (petInfo.egg_id > 0)
				{
					PetInfo eggInfo = PetInfo.GetInfo(petInfo.egg_id, petInfo.egg_idex);
					if (eggInfo.egg_id > 0)
					{
						petInfo.egg_id = eggInfo.egg_id;
						petInfo.egg_idex = eggInfo.egg_idex;
					}
				}
			});
		}

		public static List<List<int> > evoChain = new List<List<int> >();

		/// <summary>
		/// True when any list in evoChain holds both ids; false while evoChain is empty.
		/// </summary>
		public static bool InSameEvoChain(int petID1, int petID2)
		{
			for (int i = 0; i < evoChain.Count; ++i)
			{
				if (evoChain[i].Contains(petID1) && evoChain[i].Contains(petID2))
					return true;
			}
			return false;
		}
	}
}
