/*
 * Describes a box whose contents are rolled at random: a point value, a number of cookies split by
 * color, and star counts spread across those cookies. Init caches the total color weight and
 * registers the box id on its arena under its color. GetBoxContent relies on that total through
 * GetRandomCookieColor.
 */
using System;

namespace DaldeDor
{
	public class PvpBoxInfo : StaticInfo
	{
		public int arena;
		public int color;
		public int bp;
		public int bp_max;
		public int tz_total;
		public int t_total;
		public int[] tz = new int[5];
		public int h;
		public int t1;
		public int t2;
		public double[] rate_color = new double[4];

		private int rate_total;

		public static PvpBoxInfo GetInfo( int boxId )
		{
			return InfoMgr<PvpBoxInfo>.GetInfo(boxId);
		}
		
        public override void Init()
        {
			base.Init();

			// Weights are scaled by 1000 to integers, e.g. rates 0.5, 0.3, 0.2 and 0 give a total
			// of 1000.
			for (int i=0; i<rate_color.Length; i++)
				rate_total += Convert.ToInt32(1000 * rate_color[i]);

			if (arena > 0 && color < 8)
			{
				ArenaInfo.GetInfo(arena).boxId[color] = this.id;
			}
        }

		// 随机一个颜色
		public int GetRandomCookieColor()
		{
			// Walks the weights and subtracts each one the draw passes. With weights 500, 300, 200
			// and 0, a draw of 650 passes color 0, leaves 150, and lands in color 1. If nothing
			// matches, color 0 is returned.
			int rnd = MyRandom.Rand(rate_total);
			for (int i=0; i<rate_color.Length; i++)
			{
				if (rnd < Convert.ToInt32(1000 * rate_color[i]))
					return i;
				else
					rnd -= Convert.ToInt32(1000 * rate_color[i]);
			}
			return 0;
		}

		public BoxContent GetBoxContent()
		{
			BoxContent bc = new BoxContent();
			bc.box = id;
			bc.bp = bp;

			if( bp_max > bp )
				bc.bp = MyRandom.Rand(bp, 1+bp_max);

			// 按色系取一部分t
			int[] colorT = new int[4];
			// Colors 1 and 2 start with fixed counts t1 and t2. The remaining t_total minus t1
			// minus t2 cookies are drawn by weight and can add to any color.
			colorT[1] = t1;
			colorT[2] = t2;

			for( int i=0; i<t_total-t1-t2; ++i )
			{
				int color = this.GetRandomCookieColor();
                colorT[color]++;
			}

			// 3星+变异个数
			int[] star3Num = new int[4];
			star3Num[1] = tz[0];
			if( tz[1] > tz[0] )
				star3Num[1] = MyRandom.Rand(tz[0], 1+tz[1]);
			star3Num[2] = tz[2];
			if( tz[3] > tz[2] )
				star3Num[2] = MyRandom.Rand(tz[2], 1+tz[3]);
			if( colorT[3] > 0 ) // 如果有变异可能出变异
			{
				star3Num[3] = 1;
				if( tz[4]>1 )
					star3Num[3] = MyRandom.Rand( 1, 1+tz[4] );
			}
			// Color 0 takes whatever part of tz_total the other colors did not claim.
			star3Num[0] = tz_total-star3Num[1]-star3Num[2]-star3Num[3];

			for( int c=0; c<colorT.Length; ++c )
			{
				// Each cookie gets at least 1, remainTz extra is handed out at random, and the
				// last cookie takes what is left, so the cookies of color c add up to star3Num[c].
				// E.g. 3 cookies and 7 stars leave 4 extra, and draws of 2 and 1 give 3, 2, then
				// 2.
				int remainTz = star3Num[c] - colorT[c];
				for(int i=0;i<colorT[c];++i)
				{
					int cookieKey = CookieInfo.GetRandomKeyInColor(c);
					if (cookieKey==0)
						System.Console.WriteLine("RandInvalid");
					int curTz = 1 + MyRandom.Rand(remainTz);
					if (i==colorT[c]-1) // 最后一个
						curTz = 1 + remainTz;
					else
						remainTz -= curTz-1;
                    bc.AddCookie(cookieKey, curTz);
				}
			}

			return bc;
		}
	}

	public class BoxIdxWin : StaticInfo
	{
		public int color;

		public static int GetColor( int curTimes )
		{
			// Cycles through keys by play count, e.g. MaxID 5 and curTimes 7 give key 3.
			// BoxIdxQuest.GetColor works the same way.
			int key = 1 + curTimes % InfoMgr<BoxIdxWin>.MaxID;
			return InfoMgr<BoxIdxWin>.GetInfo(key).color;
		}
	}

	public class BoxIdxQuest : StaticInfo
	{
		public int color;
		
		public static int GetColor( int curTimes )
		{
			int key = 1 + curTimes % InfoMgr<BoxIdxQuest>.MaxID;
			return InfoMgr<BoxIdxQuest>.GetInfo(key).color;
		}
	}
}
