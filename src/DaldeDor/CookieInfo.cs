/*
 * Cookie rows are grouped into four color pools with summed weights, and weighted random picks are
 * drawn from those pools. Feed-count rows track their highest id. Each cookie registers itself in
 * Init, so the pools fill as the table loads.
 */
using System.Collections.Generic;
using SLua;
using LitJson;

namespace DaldeDor
{
	public class CookieInfo : StaticInfo
	{
		private static List<CookieInfo>[] colorPool = new List<CookieInfo>[4];
		private static int[] colorTotalRate = new int[4];

		public int color = 0;
		public int unlock = 0;
		public int hide = 0;
		public int rate = 0;
		public int atlas = 0;

		public CookieInfo()
			: base()
		{ }

		public static CookieInfo GetInfo(int id, int idex)
		{
			int keyId = id * 100 + idex;
			return InfoMgr<CookieInfo>.GetInfo(keyId);
		}

		public static CookieInfo GetInfoByKey(int key)
		{
			return InfoMgr<CookieInfo>.GetInfo(key);
		}

		public static int GetRandomKeyInColor(int color)
		{
			return GetRandomInColor(color).GetKey();
		}

		public static CookieInfo GetRandomInColor(int color)
		{
			// Weighted pick: with rates 10 and 30 (total 40), rand 25 passes the first cookie
			// (25-10=15) and lands in the second. Returns null only if rand exceeds every rate.
			int rand = MyRandom.Rand(0, colorTotalRate[color]);
			foreach (CookieInfo cookie in colorPool[color])
			{
				if (rand < cookie.rate)
					return cookie;
				rand -= cookie.rate;
			}
			return null;
		}

		public override void Init()
		{
			base.Init();
			if (null == colorPool[color])
				colorPool[color] = new List<CookieInfo>();
			colorPool[color].Add(this);
			colorTotalRate[color] += rate;
			// Arenas must already be loaded for the cookie to join its unlock arena's list.
			ArenaInfo info = ArenaInfo.GetInfo(unlock);
			if (info != null)
				info.unlockCookies.Add(this);
		}

		public static CookieInfo GetRandomOne()
		{
			return InfoMgr<CookieInfo>.GetRandomOne();
		}
	}

	public class CookieFeedInfo : StaticInfo
	{
		public int c = 0;
		public int p = 0;
		private static int _maxTimes = 0;
		public CookieFeedInfo()
			: base()
		{ }

		public override void Init()
		{
			base.Init();
			// maxTimes ends up as the largest id seen.
			if (id > _maxTimes)
				_maxTimes = id;
		}

		public static int maxTimes
		{
			get { return CookieFeedInfo._maxTimes; }
			private set { CookieFeedInfo._maxTimes = value; }
		}

		public static CookieFeedInfo GetInfo(int times)
		{
			return InfoMgr<CookieFeedInfo>.GetInfo(times);
		}
	}
}
