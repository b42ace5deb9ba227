/*
 * Gathers clock helpers for Unix-second timestamps, UTC+8 wall time, a game day that starts
 * gameDayDelayHours late, and readable remaining-time text. Timer objects themselves are plain
 * records that TimerManager fills in and counts down. Two time bases sit side by side: some
 * helpers use the process's local time zone through ToDateTime and ToTimestamp, others shift UTC
 * by 8 hours directly. The two bases agree only when the local zone is UTC+8.
 */
using System;

namespace DaldeDor
{
	public delegate void TimerDelegate(int timerId);

	[SLua.CustomLuaClass]
	public class Timer
	{
		public int timerId;
		public TimerDelegate td;
		public int elapsed;
		public int interval = 1000;
		public int loopTimes = -1;	// -1:无限循环
		
		public static int TimestampUtcNow()
		{
			return (int)(DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalSeconds;
		}

		public static int TimestampNow()
		{
			return Timer.TimestampUtcNow();
		}

		public static int SvrTimestampNow()
		{
			// Adds TimeDiff, which starts at zero, to the current Unix time.
			return TimestampNow() + Convert.ToInt32(Timer.TimeDiff.TotalSeconds);
		}

		public static int TimestampToday()
		{
			// DateTime.Today is local midnight, and ToTimestamp converts it through the local
			// zone.
			return ToTimestamp(DateTime.Today);
		}

		public static int Timestamp( string dtString )
		{
			return ToTimestamp( Convert.ToDateTime(dtString) );
		}

		public static DateTime ToDateTime( int timestamp )
		{
			// The result is in the local time zone, not UTC+8.
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp).ToLocalTime();
		}

		public static int ToTimestamp( DateTime dt )
		{
			return (int)(dt.ToUniversalTime() - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalSeconds;
		}

		public static System.TimeSpan TimeDiff = new System.TimeSpan(0);

		public static DateTime Now
		{
			// The kind stays Utc, so ToTimestamp reads these values as real UTC and gives a
			// timestamp 8 hours ahead.
			get{ return DateTime.UtcNow.AddHours(8); }
		}

		public static DateTime Today
		{
			get{ return DateTime.UtcNow.AddHours(8).Date; }
		}

		/// <summary>
		/// Converts "hour o'clock today in UTC+8" to a timestamp. ToTimestamp treats the Utc kind
		/// as already UTC, so the +8 hours is taken off before converting.
		/// </summary>
		public static int TodayHourTimestamp(int hour)
		{
			DateTime dtTodayHour = DateTime.UtcNow.AddHours(8).Date.AddHours(hour);
			return ToTimestamp(dtTodayHour.AddHours(-8));
		}

		public static string AuctionTimeRemain(int dt)
		{
			int remainSeconds = dt - Timer.TimestampNow();
			// Remaining seconds are split into hours, minutes and seconds. A past deadline gives a
			// negative span, which falls through to the minute branch.
			TimeSpan tsRemain = new TimeSpan(remainSeconds/3600,  remainSeconds/60 % 60, remainSeconds %60);
			return Timer.TimeSpanRemain(tsRemain);
		}

        public static string TimeSpanRemain(TimeSpan ts )
		{
			// Convert.ToInt32 rounds to the nearest whole number with ties to even, e.g. 1.5 hours
			// shows 2 and 2.5 hours also shows 2. Minutes get 0.5 added first, so 29.4 minutes
			// shows 30.
			if (ts.TotalHours >= 1)
				return string.Format("{0}小时", Convert.ToInt32(ts.TotalHours));
			else
				return string.Format("{0}分钟", Convert.ToInt32(ts.TotalMinutes + 0.5));
		}

		public static string Seconds2String(int seconds, int jingdu)
		{
			// TimeSpan carries hours over 24 into days, e.g. 90000 seconds gives 1 day and 1 hour.
			TimeSpan ts = new TimeSpan(seconds/3600,  seconds/60 % 60, seconds %60);
			return Timer.TimeSpan2String(ts, jingdu);
		}

		public static string Seconds2String(int seconds)
		{
			return Timer.Seconds2String(seconds, 2);
		}

		public static string Minutes2String(int minutes)
		{
			TimeSpan ts = new TimeSpan(minutes/60,  minutes%60, 0);
			return Timer.TimeSpan2String(ts, 1);
		}

		// jingdu 1|2|3
		public static string TimeSpan2String(TimeSpan ts, int jingdu)
		{
			// Zero or negative spans give an empty string. With jingdu 1 only the largest unit
			// shows, with a trailing plus, so 3700 seconds gives 1小时+. Higher values add the next
			// unit, giving 1小时1分钟. Under a minute only seconds show.
			if (ts.TotalSeconds > 0)
			{
				if (ts.TotalHours >= 24)
				{
					if (jingdu <= 1)
						return string.Format("{0}天+", ts.Days);
					else
						return string.Format("{0}天{1}小时", ts.Days, ts.Hours);
				}
				else if (ts.TotalMinutes >= 60)
				{
					if (jingdu <= 1)
						return string.Format("{0}小时+", ts.Hours);
					else
						return string.Format("{0}小时{1}分钟", ts.Hours, ts.Minutes);
				}
				else if (ts.TotalSeconds >= 60)
				{
					if (jingdu <= 1)
						return string.Format("{0}分钟+", ts.Minutes);
					else
						return string.Format("{0}分钟{1}秒", ts.Minutes, ts.Seconds);
				}
				else
					return string.Format("{0}秒", ts.Seconds);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Hours by which the game day lags the UTC+8 calendar day, e.g. with 5, 04:00 still
		/// belongs to the previous game day.
		/// </summary>
		public static int gameDayDelayHours = 0;

		public static DateTime ToGameDateTime(DateTime dt)
		{
			return dt.AddHours( -gameDayDelayHours );
		}

		public static DateTime GameNow()
		{
			return ToGameDateTime( DateTime.UtcNow.AddHours(8) );
		}

		public static DateTime ToGameDateTime(int timestamp)
		{
			return ToGameDateTime( ToDateTime(timestamp) );
		}
		
		public static int GameDateTimeToTimestamp(DateTime dt)
		{
			// Inverse of ToGameDateTime: the delay is added back before converting.
			return ToTimestamp( dt.AddHours(gameDayDelayHours) );
		}

		public static int GetDay( DateTime dt ) 
		{
			// Packs the date as year*10000 + month*100 + day. GetDayShort keeps only the last two
			// digits of the year, and ToDay unpacks the full form.
			return dt.Year * 10000 + dt.Month * 100 + dt.Day;
		}

		public static int GetDayShort( DateTime dt ) 
		{
			return (dt.Year % 100) * 10000 + dt.Month * 100 + dt.Day;
		}

		public static DateTime ToDay(int day)
		{
			return new DateTime( day/10000, day/100%100, day % 100, 0,0,0, DateTimeKind.Local);
		}

		public static int GameNowDay()
		{
			DateTime gameNow = GameNow();
			return GetDay( gameNow );
		}

		public static int GameYesterday()
		{
			return GetDay(GameNow().AddDays(-1));
		}

		public static int Timestamp2GameDay( int timestamp )
		{
			// Builds UTC+8 directly instead of going through ToDateTime, so the day lines up with
			// GameNowDay whatever the local zone.
			DateTime gameDt = ToGameDateTime( new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp).AddHours(8) );
			return GetDay( gameDt );
		}

		public static bool TimestampInGameToday( int timestamp )
		{
			int day = Timestamp2GameDay(timestamp);
			return day == GameNowDay();
		}

		public static int GetCurDayTimeSection()
		{
			// Hours 6 to 9 give 0, 10 to 16 give 1, 17 gives 2, and 18 through 5 give 3.
			int curHour = DateTime.UtcNow.AddHours(8).Hour;
			if( curHour < 6 || curHour >= 18 )
				return 3;
			else if( curHour < 10 )
				return 0;
			else if( curHour < 17 )
				return 1;
			else
				return 2;
		}

		public static int GetDayOfWeek()
		{
			return (int)DateTime.UtcNow.AddHours(8).DayOfWeek;
		}

		public static int GetDayOfWeekFromTimestamp(int ts)
		{
			return (int)Timer.ToDateTime(ts).DayOfWeek;
		}

		public static int GetDayOfMonth()
		{
			return DateTime.UtcNow.AddHours(8).Day;
		}

		public static int GetDayOfYear()
		{
			return DateTime.UtcNow.AddHours(8).DayOfYear;
		}

		public static bool NowInPeriod(string dayBegin, string dayEnd)
		{
			DateTime dtBegin = Convert.ToDateTime(dayBegin);
			DateTime dtEnd = Convert.ToDateTime(dayEnd);

			return (DateTime.UtcNow.AddHours(8) >= dtBegin && DateTime.UtcNow.AddHours(8) <= dtEnd);
		}

		public static bool TodayInPeriod(string dayBegin, string dayEnd)
		{
			DateTime dtBegin = Convert.ToDateTime(dayBegin);
			DateTime dtEnd = Convert.ToDateTime(dayEnd);

			return (DateTime.UtcNow.AddHours(8).Date >= dtBegin.Date && DateTime.UtcNow.AddHours(8).Date <= dtEnd.Date);
		}


		public static bool NowInTime(string timeBegin, string timeEnd)
		{
			// Times are H:mm strings placed on today's UTC+8 date, and both ends are inclusive.
			// When the end is earlier than the begin, no moment matches.
			string[] splits = timeBegin.Trim().Split(':');
			DateTime dtBegin = DateTime.UtcNow.AddHours(8).Date.AddHours( Convert.ToInt32(splits[0]) ).AddMinutes( Convert.ToInt32(splits[1]) );
			splits = timeEnd.Trim().Split(':');
			DateTime dtEnd = DateTime.UtcNow.AddHours(8).Date.AddHours( Convert.ToInt32(splits[0]) ).AddMinutes( Convert.ToInt32(splits[1]) );

			return (DateTime.UtcNow.AddHours(8) >= dtBegin && DateTime.UtcNow.AddHours(8) <= dtEnd);
		}

		public static bool TsInTime(int ts, string timeBegin, string timeEnd)
		{
			// Unlike NowInTime, the date and the comparison here use the local time zone through
			// ToDateTime.
			DateTime dt = Timer.ToDateTime(ts);

			string[] splits = timeBegin.Trim().Split(':');
			DateTime dtBegin = dt.Date.AddHours( Convert.ToInt32(splits[0]) ).AddMinutes( Convert.ToInt32(splits[1]) );
			splits = timeEnd.Trim().Split(':');
			DateTime dtEnd = dt.Date.AddHours( Convert.ToInt32(splits[0]) ).AddMinutes( Convert.ToInt32(splits[1]) );
			
			return (dt >= dtBegin && dt <= dtEnd);
		}

		public static string Timestamp2Str(int ts)
		{
			return Timer.ToDateTime(ts).ToString("yyyy-MM-dd HH:mm:ss");
		}
	}
}
