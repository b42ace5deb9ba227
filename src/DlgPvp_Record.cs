/*
 * Lists the player's own PvP fight records for the mode selected on the fight page. Start asks the
 * server for up to five records, at most once per ten seconds of real time across openings. It
 * then draws whatever list WorldProxy already holds, and redraws when a MyRecordList event
 * arrives.
 */
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgPvp_Record : MonitorBase {

	public UIScrollView listRecord;
	public UIButton btnClose;
	public UIButton btnBg;

	/// <summary>
	/// Static and starting at -10, so the first opening passes the ten-second check.
	/// </summary>
	static float tLoadRecord = -10f;

	void Start() {
		btnBg.onClick.Add(new EventDelegate(OnBtnClose));
		btnClose.onClick.Add(new EventDelegate(OnBtnClose));

		if(Time.realtimeSinceStartup - tLoadRecord > 10f) {
			JsonData ud = new JsonData();
			ud["mode"] = DlgPvp_PageFight.curMode;
			ud["cnt"] = 5;
			WorldProxy.instance.SendDataToServer("PvpMyRecord", ud);
			tLoadRecord = Time.realtimeSinceStartup;
		}

		OnMyRecordList(null);
		MonitorEvent("MyRecordList");
	}

	void OnMyRecordList(WorldEvent oneEvent) {
		// A null list leaves the dialog as it is. Otherwise old rows are removed before the new
		// ones are drawn.
		if(WorldProxy.instance.myRecordList != null) {
			foreach(Transform child in listRecord.transform) {
				Destroy(child.gameObject);
			}
			int itemCnt = 0;
			foreach(FightRecord r in WorldProxy.instance.myRecordList) {
				if(r.mode == DlgPvp_PageFight.curMode) {
					// Matching records stack downward 420 units apart from y 280, so the first
					// three rows sit at 280, -140 and -560.
					MyFightRecordItem it = MyFightRecordItem.Create(listRecord.transform, new Vector3(0, 280 - itemCnt*420), r);
					++itemCnt;
				}
			}
			listRecord.ResetPosition();
		}
	}

	void OnBtnClose() {
		Destroy(gameObject);
	}

	void Update () {
	
	}

	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/DlgPvp_Record");
	}
}
