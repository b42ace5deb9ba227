/*
 * Battlefield rows exposed to Lua; GetRes returns a field's resource, or an empty string without a
 * lookup for ids of 0 or less.
 */
using SLua;

namespace DaldeDor
{
	[CustomLuaClass]
	public class BattleFieldInfo : StaticInfo
	{
		public int field_type = 0;
		public string res = null;
		public string dx = null;

		public BattleFieldInfo()
			: base()
		{
		}

		public static string GetRes(int id)
		{
			if (id > 0)
				return InfoMgr<BattleFieldInfo>.GetInfo(id).res;
			return string.Empty;
		}
	}
}
