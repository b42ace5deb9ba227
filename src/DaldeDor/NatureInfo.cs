/*
 * Nature rows exposed to Lua, fetched by number or by the name used as an InfoMgr key.
 */
using SLua;

namespace DaldeDor
{
	[CustomLuaClass]
	public class NatureInfo : StaticInfo
	{
		public string effect_add = null;
		public string effect_dec = null;
		public string like = null;
		public string unlike = null;

		public NatureInfo()
			: base()
		{
		}

		public static NatureInfo GetInfo(int nature)
		{
			return InfoMgr<NatureInfo>.GetInfo(nature);
		}

		public static NatureInfo GetInfoByName(string nameCn)
		{
			return InfoMgr<NatureInfo>.GetInfo(nameCn);
		}
	}
}
