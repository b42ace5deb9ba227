/*
 * Level experience rows keyed by level, with one column per experience type and the highest level
 * tracked as rows load.
 */
using SLua;
using LitJson;

namespace DaldeDor
{
	[CustomLuaClass]
	public class ExpInfo : StaticInfo
	{
		public int level = 0;
		public int[] exp = new int[6];
		private static int _maxLevel = 0;

		public ExpInfo()
			: base()
		{
		}

		public override int GetKey()
		{
			return level;
		}

		public override void Init()
		{
			base.Init();
			if (level > _maxLevel)
				_maxLevel = level;
		}

		public static int maxLevel
		{
			get { return ExpInfo._maxLevel; }
			private set { ExpInfo._maxLevel = value; }
		}

		public static int GetLevelUpExp(int curLevel, int expType)
		{
			// Past the top level a large sentinel is returned; expType indexes one of six columns.
			int nextLevel = curLevel + 1;
			if (nextLevel > maxLevel)
				return 99999999;
			ExpInfo info = InfoMgr<ExpInfo>.GetInfo(nextLevel);
			return info.exp[expType];
		}
	}
}
