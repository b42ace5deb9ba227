/*
 * Ribbon rows loaded through InfoMgr, with no fields of their own.
 */
using SLua;
using LitJson;

namespace DaldeDor
{
	public class RibbonInfo : StaticInfo
	{
		public RibbonInfo()
			: base()
		{}
	}
}
