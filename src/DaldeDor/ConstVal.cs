/*
 * Named integer constants parsed into a shared map, a fixed item-to-skill table, and sound rows
 * keyed by the hash of their condition string.
 */
using LitJson;

namespace DaldeDor
{
	[SLua.CustomLuaClass]
	public class ConstVal
	{
		private static int[] itemId2skillIdOnMap = new int[]{
			15, 19, 57, 70, 148, 249, 127, 250, 431, 291, 432
		};

		public ConstVal()
		{ }

		private static MappingTable<string, int> valMap = new MappingTable<string, int>();

		public static int GetVal(string key, int defaultVal = 0)
		{
			if (valMap.table.ContainsKey(key))
				return valMap.table[key];
			return defaultVal;
		}

		public static void SetVal(string key, int val)
		{
			valMap.SetValue(key, val);
		}

		public static bool Parse(string content)
		{
			return valMap.Parse(content);
		}

		/// <summary>
		/// Items 550002 to 550012 map by offset into the table: 550004 gives index 2, which is
		/// skill 57; any other item gives 0.
		/// </summary>
		public static int ItemId2SkillId(int itemId)
		{
			if (itemId >= 550002 && itemId <= 550012)
			{
				return itemId2skillIdOnMap[itemId - 550002];
			}
			return 0;
		}

		/// <summary>
		/// A reverse linear search that returns the first matching item id, or 0 when no entry
		/// matches.
		/// </summary>
		public static int SkillId2ItemId(int skId)
		{
			for (int i = 0; i < itemId2skillIdOnMap.Length; ++i)
			{
				if (itemId2skillIdOnMap[i] == skId)
					return 550002 + i;
			}
			return 0;
		}
	}

	public class SndInfo : StaticInfo
	{
		public string cond = null;
		public string res = null;
		public int pause_bgm = 0;

		public SndInfo()
			: base()
		{}

		/// <summary>
		/// GetInfo hashes the same string, so a query only finds a row when its cond text is
		/// exactly equal.
		/// </summary>
		public override int GetKey()
		{
			return cond.GetHashCode();
		}

		public static SndInfo GetInfo(string cond)
		{
			return InfoMgr<SndInfo>.GetInfo(cond.GetHashCode());
		}
	}
}
