/*
 * Tracks a role's standing value, held in dt, against eight fixed thresholds, and turns it into a
 * state index and a progress fraction for that state. Fame reads its static FameInfo record by id.
 * FameInfo also collects the static table's entries into groups keyed by the first string in g.
 * Init fills the shared static groups list as each record loads, and GetAllInSameGroup walks every
 * loaded record again.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace DaldeDor
{
    public class Fame : RoleObjData
    {
        private FameInfo _info;
        public Fame()
        {
            // New records start at the threshold for index 3 (36000), so a fresh value lands
            // exactly at the start of state 3.
            dt = FameInfo.fameStateValue[3];
        }

        /// <summary>
        /// Scans thresholds from the highest down and returns the first index whose value dt
        /// reaches; e.g. dt=40000 passes 42000 and stops at 39000, giving 4. Index 0 is never
        /// tested, so anything below 15000, negatives included, falls through to 0.
        /// </summary>
        public int GetState()
        {
            for (int i = FameInfo.fameStateValue.Length-1; i > 0 ; i--)
            {
                if (dt >= FameInfo.fameStateValue[i])
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// At the top state the bar is full. From state 3 up it fills from the state's threshold
        /// toward the next one: dt=40000 gives (40000-39000)/(42000-39000)≈0.33. Below state 3 it
        /// runs the other way, measuring distance from the next threshold: state 1 with dt=20000
        /// gives (20000-33000)/(15000-33000)≈0.72, so it is 1.0 at 15000 and nears 0 as dt
        /// approaches 33000.
        /// </summary>
        public float GetCurProg()
        {
            int state = GetState();
            if(state == FameInfo.fameStateValue.Length-1)
            {
                return 1.0f;
            }
            if(state >= 3)
            {
                return (dt - FameInfo.fameStateValue[state]) * 1.0f / (FameInfo.fameStateValue[state + 1] - FameInfo.fameStateValue[state]);
            }
            return (dt - FameInfo.fameStateValue[state + 1]) * 1.0f / (FameInfo.fameStateValue[state] - FameInfo.fameStateValue[state + 1]);
        }

        public FameInfo info
        {
            get
            {
                // Looked up once by id on first access and cached from then on.
                if (_info == null)
                {
                    _info = FameInfo.GetInfo(id);
                }
                return _info;
            }
        }
    }

    public class FameInfo : StaticInfo
    {
        /// <summary>
        /// Ascending, with eight entries, one per name in fameStateName at the same index.
        /// </summary>
        public static int[] fameStateValue = new int[] {
            0, 15000, 33000, 36000, 39000, 42000, 48000, 57000
        };
        public static string[] fameStateName = new string[]{
            "仇恨", "敌对", "冷淡", "中立", "友善", "尊敬", "崇敬", "崇拜"
        };

        public static List<FameInfo> groups = new List<FameInfo>();

        public List<string> g = new List<string>();
        public int hide;

        public static FameInfo GetInfo(int id)
        {
            return InfoMgr<FameInfo>.GetInfo(id);
        }

        /// <summary>
        /// Keeps one representative per group key g[0]: if any listed entry already shares it, this
        /// one is skipped. Hidden entries (hide != 0) are never listed, so a later visible entry of
        /// the same group can still become its representative. g must hold at least one string or
        /// the index throws.
        /// </summary>
        public override void Init()
        {
            base.Init();
            //  加载阵营列表
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i].g[0] == g[0])
                {
                    return;
                }
            }
            if(hide == 0)
            {
                groups.Add(this);
            }
        }

        public List<FameInfo> GetAllInSameGroup()
        {
            List<FameInfo> rep = new List<FameInfo>();
            // Visits every loaded record, so the result includes this record itself whenever it is
            // visible.
            InfoMgr<FameInfo>.Traversal(delegate (FameInfo item)
            {
                if(item.hide == 0 && item.g[0] == g[0])
                {
                    rep.Add(item);
                }
            });
            return rep;
        }
    }
}
