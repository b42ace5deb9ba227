/*
 * Personality rows loaded through InfoMgr, with no fields of their own.
 */
using LitJson;

namespace DaldeDor
{
	public class PersonalityInfo : StaticInfo
	{
		public PersonalityInfo()
			: base()
		{}
	}
}
