/*
 * Egg group rows exposed to Lua, with no fields of their own.
 */
using SLua;
using LitJson;

namespace DaldeDor
{
	[CustomLuaClass]
	public class EggGroupInfo : StaticInfo
	{
		public EggGroupInfo()
			: base()
		{}
	}
}
