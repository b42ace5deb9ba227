/*
 * Season rows hold morning, day, evening and night hour ranges as text, and Init parses each
 * range's start and end hour. GetCurTimeName picks the current period for the season of the
 * current month, using UTC shifted by eight hours.
 */
using SLua;
using System;

namespace DaldeDor
{
	[CustomLuaClass]
	public class SeasonInfo : StaticInfo
	{
		public string season = null;
		public string month = null;
		public string morning = null;
		public string day = null;
		public string evening = null;
		public string night = null;

		private int hour_begin_morning = 0;
		private int hour_end_morning = 0;
		private int hour_begin_day = 0;
		private int hour_end_day = 0;
		private int hour_begin_evening = 0;
		private int hour_end_evening = 0;
		private int hour_begin_night = 0;
		private int hour_end_night = 0;

		public SeasonInfo()
			: base()
		{}

		public override void Init()
		{
 			base.Init();
			// Splitting on '-' and ':' puts the start hour at index 0 and the end hour at index 2,
			// so "5:00-7:59" gives 5 and 7.
			string[] cutStrs1 = morning.Split(new char[] { '-', ':' });
			hour_begin_morning = Convert.ToInt32(cutStrs1[0]);
			hour_end_morning = Convert.ToInt32(cutStrs1[2]);

			string[] cutStrs2 = day.Split(new char[] { '-', ':' });
			hour_begin_day = Convert.ToInt32(cutStrs2[0]);
			hour_end_day = Convert.ToInt32(cutStrs2[2]);

			string[] cutStrs3 = evening.Split(new char[] { '-', ':' });
			hour_begin_evening = Convert.ToInt32(cutStrs3[0]);
			hour_end_evening = Convert.ToInt32(cutStrs3[2]);

			string[] cutStrs4 = night.Split(new char[] { '-', ':' });
			hour_begin_night = Convert.ToInt32(cutStrs4[0]);
			hour_end_night = Convert.ToInt32(cutStrs4[2]);
		}

		private static SeasonInfo GetCurSeasonInfo()
		{
			int curMonth = (DateTime.UtcNow.AddHours(8)).Month;
			// Takes the month modulo 4, with 0 read as 4: January gives 1, August gives 4 and
			// October gives 2.
			int curSeason = curMonth % 4;
			if (curSeason == 0)
				curSeason = 4;
			return InfoMgr<SeasonInfo>.GetInfo(curSeason);
		}

		public static string GetCurTimeName()
		{
			SeasonInfo curSeason = GetCurSeasonInfo();
			int curHour = (DateTime.UtcNow.AddHours(8)).Hour;
			// Ranges are inclusive on whole hours and checked in the order morning, day, evening;
			// any other hour gives the last literal.
			if (curHour >= curSeason.hour_begin_morning && curHour <= curSeason.hour_end_morning)
			{
				return "清晨";
			}
			else if (curHour >= curSeason.hour_begin_day && curHour <= curSeason.hour_end_day)
			{
				return "白天";
			}
			else if (curHour >= curSeason.hour_begin_evening && curHour <= curSeason.hour_end_evening)
			{
				return "傍晚";
			}

			return "夜晚";
		}
	}
}
