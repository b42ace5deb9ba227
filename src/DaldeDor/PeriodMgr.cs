/*
 * Keeps named sets of dated periods, each keyed by an integer id, in one shared instance. It
 * answers whether a moment falls in a period, which one, and how long until the next one begins.
 * The static helpers test the current UTC clock shifted forward 8 hours, so period bounds are
 * compared as UTC+8 wall time. OnMinuteChanged tests each period at the given time and one minute
 * earlier to report entering and leaving.
 */
using System;
using System.Collections.Generic;

namespace DaldeDor
{
	public class Period
	{
		public DateTime dtBegin;
		public DateTime dtEnd;

		public string name;
		public int id;

		public bool InPeriod(DateTime dt)
		{
			// Both ends are inclusive, so a moment equal to dtEnd is still inside.
			return (dt>=dtBegin && dt<=dtEnd);
		}
	}

	public delegate void CrossPeriod(Period period);

	public class PeriodMgr
	{
		/// <summary>
		/// Maps period name to id to period. Adding the same name and id again replaces the earlier
		/// period.
		/// </summary>
		public Dictionary<string, Dictionary<int,Period>> name2period = new Dictionary<string, Dictionary<int,Period>>();

		private static PeriodMgr instance = new PeriodMgr();
		public static PeriodMgr GetInstance()
		{
			return instance;
		}

		public static Period GetPeriod( string periodName, int periodId )
		{
			if( instance.name2period.ContainsKey(periodName) && instance.name2period[periodName].ContainsKey(periodId) )
				return instance.name2period[periodName][periodId];
			else
				return null;
		}

		public static void Add( string dtBegin, string dtEnd, string periodName, int periodId )
		{
			instance.AddPeriod( dtBegin, dtEnd, periodName, periodId );
		}

		public static bool NowInPeriod( string periodName )
		{
			return (instance.DateTimePeriodId( DateTime.UtcNow.AddHours(8), periodName ) > 0);
		}

		public static int NowPeriodId( string periodName )
		{
			return instance.DateTimePeriodId( DateTime.UtcNow.AddHours(8), periodName );
		}

		public static int Time2NextPeriod( string periodName )
		{
			return instance.Time2NextPeriod(DateTime.UtcNow.AddHours(8), periodName);
		}

		public static Period NextPeriod( string periodName )
		{
			return instance.NextPeriod(DateTime.UtcNow.AddHours(8), periodName);
		}

		public static void OnMinuteChanged( DateTime dt, CrossPeriod enterPeriod, CrossPeriod leavePeriod )
		{
			// Formats to minute precision and parses back, dropping seconds; e.g. dt 10:05:30
			// gives 10:04:00. Convert.ToDateTime parses with the current culture, as AddPeriod's
			// string overload also does.
			DateTime dtPrevMinute = Convert.ToDateTime(dt.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm"));
			foreach( Dictionary<int,Period> pid2period in instance.name2period.Values )
			{
				foreach( KeyValuePair< int, Period > kvp in pid2period )
				{
					bool inPrevPeriod = kvp.Value.InPeriod( dtPrevMinute );
					bool inCurPeriod = kvp.Value.InPeriod( dt );
					// A period that contains both minutes, or neither, fires nothing. Each period
					// crossing calls one callback.
					if( inPrevPeriod && !inCurPeriod ) //真正离开
						leavePeriod( kvp.Value );
					else if( !inPrevPeriod && inCurPeriod )
						enterPeriod( kvp.Value );
				}
			}
		}

		public void AddPeriod( string dtBegin, string dtEnd, string periodName, int periodId )
		{
			AddPeriod( Convert.ToDateTime(dtBegin),
			           Convert.ToDateTime(dtEnd),
			           periodName, periodId );
		}

		public void AddPeriod( DateTime dtBegin, DateTime dtEnd, string periodName, int periodId )
		{
			Period p = new Period();
			p.dtBegin = dtBegin;
			p.dtEnd = dtEnd;
			p.name = periodName;
			p.id = periodId;

			if ( !name2period.ContainsKey(periodName) )
				name2period.Add(periodName, new Dictionary<int,Period>());
			Dictionary<int,Period> id2period = name2period[periodName];
			id2period[p.id] = p;
		}

		public bool InPeriod( DateTime dt, string periodName )
		{
			return (DateTimePeriodId( dt, periodName ) > 0);
		}

		/// <summary>
		/// Returns the key of the first matching period in dictionary enumeration order. 0 means no
		/// match, so a period registered with an id of 0 or less never makes InPeriod true.
		/// </summary>
		public int DateTimePeriodId( DateTime dt, string periodName )
		{
			if( name2period.ContainsKey(periodName) )
			{
				foreach( KeyValuePair<int, Period> kvp in name2period[periodName] )
				{
					if( dt >= kvp.Value.dtBegin && dt <= kvp.Value.dtEnd )
						return kvp.Key;
				}	
			}
			return 0;
		}

		/// <summary>
		/// Returns the first period in enumeration order whose start is after dt. It returns null
		/// when the name is unknown or no period starts later.
		/// </summary>
		public Period NextPeriod( DateTime dt, string periodName )
		{
			if( name2period.ContainsKey(periodName) )
			{
				foreach( KeyValuePair<int, Period> kvp in name2period[periodName] )
				{
					if( dt < kvp.Value.dtBegin )
						return kvp.Value;
				}
			}
			return null;
		}

		public int Time2NextPeriod( DateTime dt, string periodName )
		{
			Period nextPeriod = NextPeriod( dt, periodName );
			if( nextPeriod != null )
			{
				// Seconds from dt to that period's start, e.g. dt 10:00:00 and a start of 10:05:00
				// give 300. The method returns -1 when there is no later period.
				TimeSpan ts = nextPeriod.dtBegin - dt;
				return Convert.ToInt32(ts.TotalSeconds);
			}
			return -1;
		}

		public void PrintAll()
		{
			foreach( KeyValuePair< string, Dictionary<int,Period>> kvpName in name2period )
			{
				foreach( KeyValuePair<int, Period> kvpPid in kvpName.Value )
				{
					System.Console.WriteLine("{0}  pid={1},time from {2} to {3}",
					                         kvpName.Key, kvpPid.Key, kvpPid.Value.dtBegin.ToString("yyyy-MM-dd HH:mm:ss"), kvpPid.Value.dtEnd.ToString("yyyy-MM-dd HH:mm:ss"));
				}
			}
		}
	}
}
