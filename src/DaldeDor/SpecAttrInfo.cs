/*
 * Ability rows exposed to Lua and fetched by number or by name through InfoMgr; PetInfo.Init
 * resolves pet ability names to these ids.
 */
using SLua;
using LitJson;

namespace DaldeDor
{
	[CustomLuaClass]
	public class SpecAttrInfo : StaticInfo
	{
		public string effect = null;
		public string map_effect = null;
		public string cond = null;
		public int poge = 0;

		public SpecAttrInfo()
			: base()
		{}

		public static SpecAttrInfo GetInfo(int specAttr)
		{
			return InfoMgr<SpecAttrInfo>.GetInfo(specAttr);
		}

		public static SpecAttrInfo GetInfoByName(string nameCn)
		{
			return InfoMgr<SpecAttrInfo>.GetInfo(nameCn);
		}
	}
}
