/*
 * Body type rows exposed to Lua, with icons looked up by name.
 */
using SLua;

namespace DaldeDor
{
	[CustomLuaClass]
	public class BodyTypeInfo : StaticInfo
	{
		public string icon = null;

		public BodyTypeInfo()
			: base()
		{}

		public static string GetIcon(string name)
		{
			return InfoMgr<BodyTypeInfo>.GetInfo(name).icon;
		}
	}
}
