/*
 * Runs Timer entries from a caller-driven Update(delta) tick and calls each one's delegate when
 * its elapsed time reaches its interval. Removal is deferred: RemoveTimer only queues the id, and
 * queued ids are dropped at the start of the next Update.
 */
using System.Collections.Generic;
using MMONetworkFrame;

namespace DaldeDor
{
	[SLua.CustomLuaClass]
	public class TimerManager
	{

		private int timerId;
		private List<Timer> listTimer = new List<Timer>();
		private List<int> listRemove = new List<int>();
		private List<int> listDel = new List<int>();

		public int AddTimer(int interval, TimerDelegate timer) 
		{
			return AddTimer(interval, -1, timer);
		}

		// loopTimes = -1时表示无限循环
		public int AddTimer(int interval, int loopTimes, TimerDelegate timer)
		{
			Timer t = new Timer();
			// Ids start at 1 and this manager never reuses them.
			t.timerId = ++ timerId;
			t.interval = interval;
			t.td = timer;
			t.loopTimes = loopTimes;
			listTimer.Add(t);
			return t.timerId;
		}

		public void CallbackAfterSeconds( int seconds, TimerDelegate callback )
		{
			// loopTimes 0 makes the timer fire once and then be deleted.
			AddTimer(seconds*1000, 0, callback);
		}

		public void RemoveTimer(int timerId)
		{
			listRemove.Add(timerId);
		}

		public void Update(int delta)
		{
			foreach( int timerId in listRemove )
			{
				int idx = FindTimer(timerId);
				if (idx >= 0)
					listTimer.RemoveAt(idx);
			}
			listRemove.Clear ();

			int i = 0;
			for (i=0; i<listTimer.Count; i++)
			{
				Timer t = listTimer[i];
				t.elapsed += delta;
				// A timer fires at most once per Update even if delta covers several intervals.
				// The surplus stays in elapsed for later ticks.
				if (t.elapsed >= t.interval) 
				{
					t.elapsed -= t.interval;
					t.td(t.timerId);

					// A loopTimes of n fires n+1 times, e.g. 2 fires three times before deletion.
					// -1 never counts down.
					if (t.loopTimes >= 0)
					{
						-- t.loopTimes;
						if (t.loopTimes < 0)
							listDel.Insert(0, i);
					}
				}
			}
			foreach(int delidx in listDel)
				listTimer.RemoveAt(delidx);
			listDel.Clear ();
		}

		private int FindTimer(int timerId)
		{
			for (int i = 0; i < listTimer.Count; i++)
			{
				if (timerId == listTimer[i].timerId)
					return i;
			}
			return -1;
		}
	}
}
