/*
 * Describes PvP activities from a static table and tracks each role's standing in one.
 * PvpActivityInfo turns its begin and end strings into timestamps at Init, answers time-window
 * questions, and reads a flat awards array laid out as string, count pairs per tier.
 * RoleActivityData keeps a role's wins, losses, resets and claimed tier, and saves them to the
 * pvp_activity table and to JSON. It uses its id to fetch the matching PvpActivityInfo for award
 * lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

namespace DaldeDor {
	public class PvpActivityInfo: StaticInfo {
		public List<string> intro = new List<string>();
		public string[] res = new string[2];
		public string begin;
		public string end;
		public int cost = 0;
		public int ignore_lose = 0;
		/// <summary>
		/// awards[2k] holds tier k+1's award string and awards[2k+1] its count, so 24 entries cover
		/// 12 tiers.
		/// </summary>
		public string[] awards = new string[24];
        public int[] boxs = new int[13];
		public int max_win = 12;
		public int max_award = 12;
		public int tsBegin = 0;
		public int tsEnd = 0;
		public int preHours = 48;
		public int extHours = 24;
		public int reset_win_on_join = 0;
		public string sub_title = string.Empty;
		public int badge_need = 6;
		public string pvp_time_begin = "21:00";
		public string pvp_time_end = "23:00";
		public int group_id = 0;
		public int sub_idx = 0;
		public int prev_id = 0;
		public int match_id = 0;
        /// <summary>
        /// When max_win exceeds max_award, only every (max_win/max_award)th win has a tier: 24 and
        /// 12 give a step of 2, so win 6 reads awards[4] and win 5 returns null.
        /// </summary>
        public string GetWinAwardString(int win) {
			if (max_win > max_award) {
				if (win % (max_win / max_award) == 0) {
					return awards [win / (max_win / max_award) * 2 - 2];
				}
				return null;
			} else {
				return awards [win * 2 - 2];
			}
		}
		/// <summary>
		/// Uses the same tier index as GetWinAwardString plus one; any exception, such as a bad
		/// index or a non-numeric entry, yields 0.
		/// </summary>
		public int GetWinAwardCnt(int win) {
			try {
				if (max_win > max_award) {
					if (win % (max_win / max_award) == 0) {
						return Convert.ToInt32 (awards [win / (max_win / max_award) * 2 - 2 + 1]);
					}
					return 0;
				} else {
					return Convert.ToInt32 (awards [win * 2 - 2 + 1]);
				}
			} catch (Exception) {			
			}
			return 0;
		}
		/// <summary>
		/// Timestamps already set in the table are kept, and only zero ones are parsed from begin
		/// and end.
		/// </summary>
		public override void Init() {
			base.Init ();
			if (0 == tsBegin)
				tsBegin = Timer.Timestamp (begin);
			if (0 == tsEnd)
				tsEnd = Timer.Timestamp (end);
			if (match_id == 0)
				match_id = this.id;
			if (group_id > 0 && prev_id > 0) {
				PvpActivityInfo prevInfo = PvpActivityInfo.GetInfo (prev_id);
			}
		}

		public static PvpActivityInfo GetInfo(int id) {
			return InfoMgr<PvpActivityInfo>.GetInfo (id);
		}
		/// <summary>
		/// Visible from preHours before tsBegin until extHours after tsEnd; with the defaults, that
		/// is from 48 hours before the start to 24 hours after the end.
		/// </summary>
		public bool InLifeDuration() {
			if (Timer.TimestampNow () + preHours * 3600 >= tsBegin && Timer.TimestampNow () - extHours * 3600 < tsEnd) {
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Unlike InLifeDuration, this has no margins and counts both ends as inside.
		/// </summary>
		public bool InActivityDuration() {
            int now = Timer.TimestampNow();
            return now >= tsBegin && now <= tsEnd;
		}
        public static List<PvpActivityInfo> GetAllVisible() {
            List<PvpActivityInfo> listData = new List<PvpActivityInfo>();
            InfoMgr<PvpActivityInfo>.Traversal((PvpActivityInfo info) => { if (info.InLifeDuration()) { listData.Add(info); } });
            return listData;
        }
		public static List<PvpActivityInfo> GetAll() {
			return new List<PvpActivityInfo> (InfoMgr<PvpActivityInfo>.table.Values);
		}
		public static string GetTableJsonStr(){
			return InfoMgr<PvpActivityInfo>.GetJsonStr ();
		}

	}
	public class RoleActivityData: RoleObjData {
		public int win = 0;
		public int lose = 0;
		public int resetTimes = 0;
		public int awardGet = 0;
		public int finalAward = 0;
		public override string GetTableName ()
		{
			return "pvp_activity";
		}
		public override string GetSqlInsert ()
		{
			return string.Format ("insert into {0} set uid={1},id={2},dt={3},win={4},lose={5},reset={6},award={7},final={8}", this.GetTableName (), this.uid, this.id, this.dt, win, lose, resetTimes, awardGet, finalAward);
		}
		public override string GetSqlUpdate ()
		{
			return string.Format ("replace {0} set uid={1},id={2},dt={3},win={4},lose={5},reset={6},award={7},final={8}", this.GetTableName (), this.uid, this.id, this.dt, win, lose, resetTimes, awardGet, finalAward);
		}
		public override void FromJsonData (JsonData jData)
		{
			base.FromJsonData (jData);
			win = (int)jData ["win"];
			lose = (int)jData ["lose"];
			resetTimes = (int)jData ["reset"];
			awardGet = (int)jData ["award"];
			finalAward = (int)jData ["final"];
		}
		public override JsonData ToJsonData ()
		{
			JsonData jData = base.ToJsonData ();
			jData ["win"] = win;
			jData ["lose"] = lose;
			jData ["reset"] = resetTimes;
			jData ["award"] = awardGet;
			jData ["final"] = finalAward;
			return jData;
		}
		public PvpActivityInfo info {
			get {
				return PvpActivityInfo.GetInfo (id);
			}
		}
		public bool AllDone() {
			return this.finalAward > 0;
		}
		public string Time2Begin() {
			return Timer.Seconds2String (info.tsBegin - Timer.TimestampNow (), 2);
		}
		public string Time2End() {
			return Timer.Seconds2String (info.tsEnd - Timer.TimestampNow (), 2);
		}
		/// <summary>
		/// Returns the lowest tier win count above awardGet that win has reached and whose count
		/// entry parses as positive, otherwise 0. With max_win and max_award both 12, awardGet 2
		/// and win 5, i runs 3, 4, 5 and returns 3 if awards[5] is positive; the index i*2/step-1
		/// matches GetWinAwardCnt's count slot.
		/// </summary>
		public int AwardGetable() {
			if (awardGet >= win)
				return 0;
			int file = info.max_win / info.max_award;
			for (int i = info.max_win / info.max_award; i <= info.max_win; i += file) {
				if (i <= awardGet)
					continue;
				if (i <= win) {
					if (!string.IsNullOrEmpty (info.awards [i * 2 / (info.max_win / info.max_award) - 1])) {
						int cnt = 0;
						if (int.TryParse (info.awards [i * 2 / (info.max_win / info.max_award) - 1], out cnt) && cnt > 0)
							return i;
					}
				}
			}
			return 0;
		}
	}
}
