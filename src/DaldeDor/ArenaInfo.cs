/*
 * Arena tiers, PvP level experience and crown thresholds, each read from static tables through
 * InfoMgr and chosen by trophy count or level. Arena rows also gather the cookies that
 * CookieInfo.Init attaches by unlock id.
 */
using System;
using System.Collections.Generic;
using SLua;
using LitJson;

namespace DaldeDor
{
	public class ArenaInfo : StaticInfo
	{
		public int arena = 0;
		public int sec = 0;
		public int cups = 0;
		public int bp = 0;
		public int[] boxId = new int[8];
		public List<CookieInfo> unlockCookies = new List<CookieInfo>();

		public ArenaInfo()
			: base()
		 {}

		/// <summary>
		/// Keeps the last row, in table order, whose id lies strictly between mode*20 and
		/// (mode+1)*20 and whose cups threshold is reached: mode 1 allows ids 21 to 39. Returns
		/// null if none matches; negative cups count as 0.
		/// </summary>
		public static ArenaInfo GetByCups(int cup, int mode)
		{
			if (cup < 0)
				cup = 0;

			ArenaInfo ret = null;
			foreach (ArenaInfo info in InfoMgr<ArenaInfo>.table.Values)
			{
				if (cup >= info.cups && info.id > mode * 20 && info.id < (mode + 1) * 20)
				{
					ret = info;
				}
			}
			return ret;
		}

		public static string GetNameById(int id)
		{
			return InfoMgr<ArenaInfo>.GetInfo(id).GetName();
		}

		public static ArenaInfo GetInfo(int id)
		{
			return InfoMgr<ArenaInfo>.GetInfo(id);
		}

		public string GetArenaName()
		{
			// The first four characters of the first name, plus any text from its first '('
			// onward, form the StrInfo key; the name needs at least four characters.
			string tmpname = GetName(0).Substring(0, 4);
			int index = GetName(0).IndexOf('(');
			if (index > 0)
				tmpname += GetName(0).Substring(index);
			return StrInfo.GetVal(tmpname);
		}
	}

	public class PvpExpInfo : StaticInfo
	{
		public int lv = 0;
		public int exp = 0;
		public int box = 0;
		public int boxId = 0;
		private static int _maxLevel = 0;

		public PvpExpInfo()
			: base()
		{ }

		public override int GetKey()
		{
			return lv;
		}

		public override void Init()
		{
			base.Init();
			if (lv > _maxLevel)
				_maxLevel = lv;
		}

		public static int maxLevel
		{
			get { return PvpExpInfo._maxLevel; }
			private set { PvpExpInfo._maxLevel = value; }
		}

		public static int GetLevelUpExp(int curLevel)
		{
			// Past the top level a large sentinel is returned instead of a table lookup.
			int nextLevel = curLevel + 1;
			if (nextLevel > maxLevel)
				return 99999999;
			PvpExpInfo info = InfoMgr<PvpExpInfo>.GetInfo(nextLevel);
			return info.exp;
		}

		public static PvpExpInfo GetInfo(int lv)
		{
			return InfoMgr<PvpExpInfo>.GetInfo(lv);
		}
	}

	public class PvpCrownInfo : StaticInfo
	{
		public int ou = 0;
		public int ag = 0;

		public PvpCrownInfo()
			: base()
		{ }

		public static int GetOu(int cup)
		{
			int iOuId = 0;
			// Returns the highest id whose ou threshold cup reaches, or 0 if none does; with
			// thresholds 0 and 500 and cup 300, only the row with threshold 0 qualifies.
			foreach (PvpCrownInfo info in InfoMgr<PvpCrownInfo>.table.Values)
			{
				if (cup >= info.ou)
				{
					if (iOuId < info.id)
						iOuId = info.id;
				}
			}
			return iOuId;
		}

		public static int GetAg(int cup)
		{
			int iAgId = 0;
			foreach (PvpCrownInfo info in InfoMgr<PvpCrownInfo>.table.Values)
			{
				if (cup >= info.ag)
				{
					if (iAgId < info.id)
						iAgId = info.id;
				}
			}
			return iAgId;
		}
	}
}
