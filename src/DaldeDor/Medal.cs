/*
 * Defines static info records and per-role owned records for medals, badges and titles. Each owned
 * record (Medal, Badge, Title) looks up its static info by id on first access and caches it.
 * MedalInfo and TitleInfo also gather the distinct tp values into shared static lists as each
 * record's Init runs, and MedalInfo can count how many medals are open.
 */
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    public class MedalInfo : StaticInfo
    {
        /// <summary>
        /// Distinct tp values in the order records first introduce them; it is shared by all
        /// records and filled from Init.
        /// </summary>
        public static List<string> types = new List<string>();
        public string tp;
        public string icon;
        public int open;
        public int prev;
        public string prop;
        public int target;
        public int mp;
        public static MedalInfo GetInfo(int badge)
        {
            return InfoMgr<MedalInfo>.GetInfo(badge);
        }
        /// <summary>
        /// Counts every loaded record whose open is positive, whatever its type.
        /// </summary>
        public static int GetMaxMedal()
        {
            int cnt = 0;
            InfoMgr<MedalInfo>.Traversal(delegate (MedalInfo info)
            {
                if (info.open > 0) {
                    cnt = cnt + 1;
                }
            });
            return cnt;
        }
        public override void Init()
        {
            base.Init();
            // The Contains check keeps the list free of duplicates even if Init runs again for the
            // same record.
            if (!types.Contains(tp))
            {
                types.Add(tp);
            }
        }
    }

    public class Medal : RoleObjData
    {
        private MedalInfo _info;
        public Medal()
        {

        }
        public MedalInfo info
        {
            get
            {
                if (_info == null)
                {
                    _info = MedalInfo.GetInfo(id);
                }
                return _info;
            }
        }
    }

	public class BadgeInfo : StaticInfo
	{
		public string alliance;
		public string area;
		public string school;
		public int level_max;
        public string npc_res;
        public string npc_name;
		public static BadgeInfo GetInfo( int badge )
		{
			return InfoMgr<BadgeInfo>.GetInfo( badge );
		}
    }

	public class Badge : RoleObjData
    {
        private BadgeInfo _info;
		public Badge()
        {
			
        }
        public BadgeInfo info
        {
            get{
                if (_info == null) {
                    _info = BadgeInfo.GetInfo(id);
				}
				return _info;
            }
        }
    }
	
    public class TitleInfo : StaticInfo
    {
        /// <summary>
        /// Same distinct-tp list as MedalInfo.types, but separate and only for titles.
        /// </summary>
        public static List<string> types = new List<string>();
		public string tp;
		public string res;
		public string buff;
		
        public static TitleInfo GetInfo(int title)
        {
            return InfoMgr<TitleInfo>.GetInfo(title);
        }
        public override void Init()
        {
            base.Init();
            if(!types.Contains(tp))
            {
                types.Add(tp);
            }
        }
    }


    public class Title : RoleObjData
    {
        private TitleInfo _info;
        public Title()
        {

        }
        public TitleInfo info
        {
            get
            {
                if (_info == null)
                {
                    _info = TitleInfo.GetInfo(id);
                }
                return _info;
            }
        }
    }
}
