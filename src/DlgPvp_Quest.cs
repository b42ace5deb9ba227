/*
 * Shows the PvP quest dialog: a super box progress bar for the type 2 quest, and a scroll list
 * holding a daily gift entry followed by the type 1 quests. Start draws both parts and subscribes
 * to the today and PvpQuest events. The handlers redraw the parts those events affect, so server
 * updates appear without reopening the dialog.
 */
using UnityEngine;
using DaldeDor;

public class DlgPvp_Quest : MonitorBase {

	public UISprite sprSuprerBoxBg;
	public UIButton btnSuperBox;
	public UIProgressBar barSuper;
	public UISprite sprSuperBox;
	public UILabel labSuperBoxProg;
	public UIButton btnBack;
	public UIScrollView listQuest;

	void Start() {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnSuperBox.onClick.Add(new EventDelegate(OnBtnSuperBox));
		RefreshSuperBox();
		RefreshQuestList();
		MonitorEvent("today");
		MonitorEvent("PvpQuest");
	}

	void Ontoday() {
		RefreshQuestList();
	}

	void OnPvpQuest() {
		RefreshSuperBox();
		RefreshQuestList();
	}

	void OnBtnSuperBox() {
		PvpQuest q = WorldProxy.instance.mainRole.pvpQuestMgr.GetQuestByType(2);
		if(q == null) {
			Debug.Log("Why no superbox quest?");
			return;
		}
		// Only a finished super box quest sends the completion request. Otherwise the tap does
		// nothing.
		if(q.IsDone()) {
			WorldProxy.instance.SendDataToServer("PvpQuest_Complete", "qid", q.id);
		}
	}

	void OnBtnBack() {
		Destroy(gameObject);
	}

	void RefreshSuperBox() {
		PvpQuest q = WorldProxy.instance.mainRole.pvpQuestMgr.GetQuestByType(2);
		if(q == null) {
			Debug.Log("Why no superbox quest?");
			return;
		}
		// Progress is dt over the quest's target. For example, 3 of 10 gives 0.3 and the label
		// 3/10.
		barSuper.value = q.dt * 1.0f / q.info.target;
		labSuperBoxProg.text = q.dt.ToString() + "/" + q.info.target.ToString();
		// The chest sprite number is derived from the quest id, so id 42 gives chest3.
		sprSuperBox.spriteName = "chest" + (q.id - 42 + 3).ToString();
	}

	void RefreshQuestList() {
		// The list is rebuilt from scratch on each call, so entries are never duplicated.
		NGUITools.DestroyChildren(listQuest.transform);
		PvpQuest_DailyGift.Create(listQuest.transform);
		PvpQuestMgr mgr = WorldProxy.instance.mainRole.pvpQuestMgr;
		int type1cnt = 0;
		mgr.DoEach((PvpQuest q)=>{
			if(q.info.tp == 1) {
				PvpQuest_Item.Create(listQuest.transform, q);
				++type1cnt;
			}
		});
		// With fewer than two type 1 quests, one extra item built with a null quest is added at
		// the end.
		if(type1cnt < 2) {
			PvpQuest_Item.Create(listQuest.transform, null);
		}
		listQuest.ResetPosition();
	}

	void Update () {
	
	}

	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/DlgPvp_Quest");
	}
}
