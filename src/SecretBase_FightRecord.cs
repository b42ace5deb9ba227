/*
 * Shows one secret-base attack log entry: who, when, the result and the score change, plus the
 * opponent's head icon. SetAttackLog must run first, because the tap and RoleCard handlers read
 * the stored log and its type. The opponent's name and icon are shown only when dt1 is positive;
 * otherwise the row is marked anonymous. Tapping sends the log back to the server to view it,
 * throttled by lastTap.
 */
using UnityEngine;
using LitJson;

public class SecretBase_FightRecord : MonitorBase {
	public UILabel labName;
	public UILabel labTime;
	public UILabel labResult;
	public UILabel labDelta;
	public UILabel labBack;
	public GameObject goLihuiParent;
	public UISprite sprUnknow;
	int lastTap = 0;		// 最后一次查看日志的时间
	DaldeDor.SecretBaseAttackLog myLog;
	int myLogType;			// 0表示的是别人攻击我的日志，1表示的我攻击别人的日志
	// Use this for initialization
	void Start () {
		this.gameObject.GetComponent<UIButton>().onClick.Add( new EventDelegate(OnTap));
	}
	void OnTap(){
		// Taps within 5 timestamp units of the last accepted one are dropped. lastTap starts at 0,
		// so the first tap passes.
		if( DaldeDor.Timer.TimestampNow() - lastTap > 5){
			JsonData jd = new JsonData();
			jd["fr"] = myLog.fr;
			jd["logType"] = myLogType;
			jd["log"] = myLog.ToJsonData();
			DaldeDor.WorldProxy.instance.SendDataToServer( "SecretBaseViewLog", jd);
			lastTap = DaldeDor.Timer.TimestampNow();
		}
	}
	void OnRoleCard( DaldeDor.WorldEvent oneEvent){
		int roleSerial = oneEvent.GetJsonInt("roleid");
		// The opponent is uid in defence logs (type 0) and id in attack logs (type 1).
		if( (myLogType==0 && roleSerial == myLog.uid) ||
			(myLogType==1 && roleSerial == myLog.id)){
			CancelMonitorEvent( "RoleCard");
			DaldeDor.RoleCard roleCard = DaldeDor.WorldProxy.instance.GetRoleCard( roleSerial);
			RoleLihuiInDlg.CreateHeadIcon( goLihuiParent.transform, roleCard.sex, roleCard.lihui, false);
		}
	}
	// Update is called once per frame
	void Update () {
	}
	public void SetAttackLog( DaldeDor.SecretBaseAttackLog log, int logType){
		myLog = log;
		myLogType = logType;
		if( log.dt1 > 0){
			labName.text = myLog.name;
			if( myLogType == 1){
				labName.text = myLog.tname;
			}
			this.sprUnknow.enabled = false;
		} else {
			labName.text = "匿名";
			this.sprUnknow.enabled = true;
		}
		// A res equal to the log type counts as a loss, shown red with a minus. Any other value,
		// negatives included, shows green with a plus. For example, type 0 with res 0 shows red
		// -|delta|.
		string deltaColor = (myLog.res >= 0 && myLog.res == myLogType) ? "[ff0000]" : "[007f00]";
		labDelta.text = string.Format( "{0}{1}{2}",
			deltaColor,
			(myLog.res >= 0 && myLog.res == myLogType) ? "-" : "+",
			Mathf.Abs(myLog.delta));
		int timeSpan = DaldeDor.Timer.TimestampNow() - log.dt;
		// Elapsed seconds map to one unit: 90000 gives 1 day, 7200 gives 2 hours, and 150 gives
		// 150/60 + 1 = 3 minutes. The +1 makes anything under a minute read as 1 minute.
		if( timeSpan >= 24*3600){
			labTime.text = string.Format( DaldeDor.StrInfo.GetVal("{0}天前"), timeSpan / (24*3600));
		} else if( timeSpan >= 60*60){
			labTime.text = string.Format( DaldeDor.StrInfo.GetVal("{0}小时前"), timeSpan / (60*60));
		} else {
			labTime.text = string.Format( DaldeDor.StrInfo.GetVal("{0}分钟前"), timeSpan / 60 + 1);
		}
		if( myLogType == 0){
			labResult.text = string.Format( "{0}{1}", deltaColor, DaldeDor.StrInfo.GetVal(log.res==0?"防守失败":"防守成功"));
		} else {
			labResult.text = string.Format( "{0}{1}", deltaColor, DaldeDor.StrInfo.GetVal(log.res==0?"攻击成功":"攻击失败"));
		}
		if( myLog.dt1 > 0){
			DaldeDor.RoleCard roleCard = DaldeDor.WorldProxy.instance.GetRoleCard(myLogType==0?myLog.uid:myLog.id);
			if( roleCard == null){
				MonitorEvent( "RoleCard");
			} else {
				RoleLihuiInDlg.CreateHeadIcon( goLihuiParent.transform, roleCard.sex, roleCard.lihui, false);
			}
		}
	}
}
