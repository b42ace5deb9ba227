/*
 * Controller that keeps its owner in place and turns it. Whenever it is not paused and more than
 * turnInterval seconds have passed since the last turn, it picks a new facing from faceRange via
 * MyRandom and notifies the owner. faceRange defaults to 0 through 3 on init and is saved under
 * 'fr'.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    public class EntityMoveJustTrunAround : EntityMoveCtrl
    {
        int turnInterval = 3; //< 转身间隔
        List<int> faceRange = new List<int>();
        public EntityMoveJustTrunAround()
        {         
        }

		public override void OnInit()
		{
			base.OnInit();
			if (faceRange.Count == 0)
			{
				for (int i = 0; i < 4; i++)
				{
					faceRange.Add(i);
				}
			}
		}
        public void SetTurnInterval(int seconds)
        {
            turnInterval = seconds;
            // Values below 1 are raised to 1 second.
            if (turnInterval < 1)
                turnInterval = 1;
        }

        public override void OnHeartBeat(int msDelta)
        {
            base.OnHeartBeat(msDelta);
            if (paused == 0)
            {
                if ((DateTime.Now - dtStateStart).TotalSeconds > turnInterval)
                {
                    // Resetting dtStateStart times the next turn from this one.
                    dtStateStart = DateTime.Now;
                    owner.move.faceDir = faceRange[MyRandom.Rand(faceRange.Count)];
                    owner.OnMoveStateChanged();
                }
            }
        }

        public void SetFaceRange(string strRange)
        {
            // '0,2' gives [0,2]. An empty string, or one holding only commas, keeps the current
            // range.
            string[] msplit = strRange.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (msplit.Length > 0)
            {
                faceRange.Clear();
                foreach (string fs in msplit)
                {
                    faceRange.Add(Convert.ToInt32(fs));
                }
            }
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            for (int i = 0; i < jData["fr"].Count; i++)
            {
                faceRange.Add((int)jData["fr"][i]);
            }
        }

        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            JsonData jp = new JsonData();
            jp.SetJsonType(JsonType.Array);
            foreach (int fr in faceRange)
            {
                jp.Add(fr);
            }
            jData["fr"] = jp;
            return jData;
        }
    }
}
