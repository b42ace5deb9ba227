/*
 * Shows one guild attack or defence log entry. SetAttackLog stores the log and its type, then
 * fills the name, coloured score change, relative time and result text. It shows the player's
 * portrait from a cached RoleCard, or subscribes to the RoleCard event until that card arrives.
 * OnTap sends the log to the server as GuildViewLog, at most once in any window of more than five
 * seconds.
 */
using UnityEngine;
using LitJson;

public class Guild_FightRecord : MonitorBase
{
	public UILabel labName;
	public UILabel labTime;
	public UILabel labResult;
	public UILabel labDelta;
	public UILabel labBack;
	public GameObject goLihuiParent;
	public UILabel labGuildName;

	/// <summary>
	/// Timestamp of the last request sent. It starts at 0, so the first tap passes the throttle.
	/// </summary>
	int lastTap;

	DaldeDor.GuildAttackLog myLog;
	int myLogType;
	
	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		// For example, if the last request was sent at 100, a tap at 105 is ignored and a tap at
		// 106 sends.
		if (DaldeDor.Timer.TimestampNow() - lastTap > 5)
		{
			JsonData json = new JsonData();
			json["fr"] = myLog.fr;
			json["logType"] = myLogType;
			json["log"] = myLog.ToJsonData();
			DaldeDor.WorldProxy.instance.SendDataToServer("GuildViewLog", json);
			lastTap = DaldeDor.Timer.TimestampNow();
		}
	}
	
	void OnRoleCard(DaldeDor.WorldEvent oneEvent)
	{
		int sid = oneEvent.GetJsonInt("roleid");
		// Events for other roles are ignored. Once the matching card arrives, the subscription is
		// cancelled, so the head icon is created once.
		if (sid == myLog.uid)
		{
			CancelMonitorEvent("RoleCard");
			
			DaldeDor.RoleCard rc = DaldeDor.WorldProxy.instance.GetRoleCard(sid);
			RoleLihuiInDlg.CreateHeadIcon(goLihuiParent.transform, rc.sex, rc.lihui, false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetAttackLog(DaldeDor.GuildAttackLog log, int logType)
	{
		myLog = log;
		myLogType = logType;
		labName.text = myLog.name;
		// Red when res equals the log type, green otherwise. The same prefix colours both the
		// score change and the result text.
		string colStr = (myLog.res == myLogType) ? "[ff0000]" : "[007f00]";
		labDelta.text = string.Empty;
		// Type 1 shows the opponent's guild and delta; other types show gname and tdelta. The
		// score change is always written as "+" and an absolute value, and it stays empty when
		// zero.
		if (myLogType == 1) //attacklog
		{
			labGuildName.text = DaldeDor.StrInfo.Format("对手:{0}", myLog.tname);
			if (myLog.delta != 0)
			{
				labDelta.text = string.Format("{0}{1}{2}", colStr, "+", Mathf.Abs(myLog.delta));
			}
		}
		else
		{
			labGuildName.text = myLog.gname;
			if (myLog.tdelta != 0)
			{
				labDelta.text = string.Format("{0}{1}{2}", colStr, "+", Mathf.Abs(myLog.tdelta));
			}
		}
		
		// With e = 90000 seconds the label shows 1 day, and with 7200 it shows 2 hours. With 30 it
		// shows 1 minute, because the +1 keeps the minute count from ever reaching 0.
		int e = DaldeDor.Timer.TimestampNow() - log.dt;
		if (e >= 86400)
		{
			labTime.text = string.Format(DaldeDor.StrInfo.GetVal("{0}天前"), e / 86400);
		}
		else if (e >= 3600)
		{
			labTime.text = string.Format(DaldeDor.StrInfo.GetVal("{0}小时前"), e / 3600);
		}
		else
		{
			labTime.text = string.Format(DaldeDor.StrInfo.GetVal("{0}分钟前"), e / 60 + 1);
		}
		// The result text depends on both values: type 0 picks the defence texts, other types the
		// attack texts, and res 0 selects the first text of each pair.
		if (myLogType == 0)
		{
			labResult.text = string.Format("{0}{1}", colStr, DaldeDor.StrInfo.GetVal((log.res == 0) ? "防守失败" : "防守成功"));
		}
		else
		{
			labResult.text = string.Format("{0}{1}", colStr, DaldeDor.StrInfo.GetVal((log.res == 0) ? "攻击成功" : "攻击失败"));
		}
		
		// When no card is cached yet, OnRoleCard finishes the portrait later.
		DaldeDor.RoleCard rc = DaldeDor.WorldProxy.instance.GetRoleCard(myLog.uid);
		if (rc == null)
		{
			MonitorEvent("RoleCard");
		}
		else
		{
			RoleLihuiInDlg.CreateHeadIcon(goLihuiParent.transform, rc.sex, rc.lihui, false);
		}
	}
}
