/*
 * Shows a role's progress in one PvP activity: the win count, the current and next box rewards, a
 * win bar with one award line per win, loss markers and the award that can be collected now. Show
 * or InitDlg calls SetActivity, which loads the definition and progress and runs Refresh. Refresh
 * runs again on each "RoleActivityData" event. The fight button opens the search dialog for this
 * activity, and the rule button opens DlgPvp_ActivityInfo.
 */
using System;
using UnityEngine;
using DaldeDor;
using System.Collections.Generic;


public class DlgPvp_ActivityProg : MonitorBase
{
	public UILabel labTitle;
	public UIButton btnRule;
	public UILabel labWinTimes;
	public GameObject[] goLose;
	public UILabel labCurAwardP;
	public UILabel labCurAwardCard;
	public UISprite sprCurAwardCard;
	public UILabel labNextAwardP;
	public UILabel labNextAwardCard;
	public UISprite sprNextAwardCard;
	public UIProgressBar bar;
	public UILabel labWinProg;
	public UIButton btnFight;
	public UIButton btnGetFinalAward;
	public UIButton btnBgClose;
	public GameObject goGetCurAward;
	public UISprite sprCurAwardCurrency;
	public UISprite sprCurAwardTiezhi;
	public UISprite sprCurAwardItem;
	public UILabel labCurAwardCnt;
	public UIButton btnGetNow;
	public GameObject goGetNowArrow;
	public GameObject goGetNowFrame;
	public GameObject goContrainerType1;

	PvpActivityInfo myInfo;
	RoleActivityData myData;
	/// <summary>
	/// Award lines on the bar, created once and reused by later refreshes.
	/// </summary>
	List<PrefabPvpActivityAwardLine> lines = new List<PrefabPvpActivityAwardLine> ();

	// Use this for initialization
	void Start ()
	{
		btnBgClose.onClick.Add (new EventDelegate (this.OnBtnClose));
		btnFight.onClick.Add (new EventDelegate (this.OnBtnFight));
		btnGetFinalAward.onClick.Add (new EventDelegate (this.OnBtnGetFinalAward));
		btnRule.onClick.Add (new EventDelegate (this.OnBtnRule));
		btnGetNow.onClick.Add (new EventDelegate (this.OnBtnGetNow));
		MonitorEvent ("RoleActivityData");
	}

	void OnRoleActivityData (WorldEvent evt)
	{
		Refresh ();
	}

	void OnBtnGetNow ()
	{
		LitJson.JsonData data = new LitJson.JsonData ();
		data ["act"] = myInfo.id;
		// Claims the win count that AwardGetable reports as collectable.
		data ["win"] = myData.AwardGetable ();
		WorldProxy.instance.SendDataToServer ("ActivityGetAward", data);
	}

	void OnBtnRule ()
	{
		DlgPvp_ActivityInfo.Show (myInfo.id);
	}

	void OnBtnFight ()
	{
		DlgPvpSearch.Show (myInfo.id);
		Destroy (gameObject);
	}

	void OnBtnGetFinalAward ()
	{
		LitJson.JsonData data = new LitJson.JsonData ();
		data ["act"] = myInfo.id;
		WorldProxy.instance.SendDataToServer ("ActivityGetFinalAward", data);
		Destroy (gameObject);
	}

	void OnBtnClose ()
	{
		Destroy (gameObject);
	}

	void SetActivity (int actId)
	{
		myInfo = PvpActivityInfo.GetInfo (actId);
		myData = WorldProxy.instance.mainRole.GetActivityData (actId);
		Refresh ();
	}

	private void Refresh ()
	{
		labTitle.text = myInfo.GetName ();
		labWinTimes.text = myData.win.ToString ();
		// Free activities show the win count enlarged in the centre and hide the type-1 container;
		// paid ones move the count aside and show the container.
		if (myInfo.cost == 0) {
			labWinTimes.transform.localPosition = new Vector3 (0, 0);
			labWinTimes.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
			goContrainerType1.SetActive (false);
		} else {
			labWinTimes.transform.localPosition = new Vector3 (-150, 60);
			labWinTimes.transform.localScale = Vector3.one;
			goContrainerType1.SetActive (true);
		}

		// Boxes step every max_win / max_award wins. With max_win 12 and max_award 4 the step is
		// 3, so 7 wins give box 2 and the next box is min(3, 4) = 3. A step of 0 would divide by
		// zero.
		PvpBoxInfo boxInfo = PvpBoxInfo.GetInfo (myInfo.boxs [myData.win / (myInfo.max_win / myInfo.max_award)]);
		if (boxInfo != null) {
			labCurAwardP.text = "+" + boxInfo.bp.ToString ();
			labCurAwardCard.text = "x" + boxInfo.tz_total.ToString ();
		}
		// The next box is clamped by max_award, the last box step.
		PvpBoxInfo boxInfo1 = PvpBoxInfo.GetInfo (myInfo.boxs [Mathf.Min (myData.win / (myInfo.max_win / myInfo.max_award) + 1, myInfo.max_award)]);
		if (boxInfo1 != null) {
			labNextAwardP.text = "+" + boxInfo1.bp.ToString ();
			labNextAwardCard.text = "x" + boxInfo1.tz_total.ToString ();
		}
		labWinProg.text = string.Format (StrInfo.GetFormatVal ("胜场：{0}/{1}"), myData.win, myInfo.max_win);
		// The fill trails the win ratio by 30/600 of the share of wins still missing. With 6 of 12
		// wins it is 0.5 - 6 * 30 / 12 / 600 = 0.475, and a full bar reaches exactly 1.
		bar.value = myData.win * 1.0f / myInfo.max_win - (myInfo.max_win - myData.win) * 30.0f / myInfo.max_win / 600;
		int curCanGet = myData.AwardGetable ();
		for (int i = 1; i <= myInfo.max_win; i++) {
			PrefabPvpActivityAwardLine line = null;
			if (i > lines.Count) {
				line = PrefabPvpActivityAwardLine.Create (bar.transform, myInfo, i, true);
				lines.Add (line);
			} else {
				line = ((PrefabPvpActivityAwardLine)lines [i - 1]);
				line.SetAwardIdx (myInfo, i, true);
			}
			// Only the line for the collectable win moves the arrow and frame. When curCanGet is 0
			// no line matches and the award panel is hidden below.
			if (curCanGet == i) {
				DlgPvp_ActivityInfo.SetAwardSprites (sprCurAwardTiezhi, myInfo, curCanGet, null, sprCurAwardCurrency, sprCurAwardItem, 90);	
				labCurAwardCnt.text = myInfo.GetWinAwardCnt (curCanGet).ToString ();
				float x = line.transform.localPosition.x;
				float y = bar.transform.localPosition.y;
				goGetNowArrow.transform.localPosition = new Vector3 (x, -136);
				float frameX = x;
				// The frame follows the arrow's x but is clamped to -230..230, while the arrow is
				// not clamped.
				if (frameX > 230) {
					frameX = 230;
				} else if (frameX < -230) {
					frameX = -230;
				}
				goGetNowFrame.transform.localPosition = new Vector3 (frameX, -20);
			}
		}

		for (int i = 0; i < goLose.Length; i++) {
			// One marker per loss: with 2 losses the first two markers are shown.
			goLose [i].SetActive (i < myData.lose);
		}
		goGetCurAward.SetActive (curCanGet > 0);
		// Fighting is hidden once awardGet reaches max_win.
		if (myData.awardGet >= myData.info.max_win) {
			btnFight.gameObject.SetActive (false);
		}
		btnGetFinalAward.gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	private void InitDlg (LitJson.JsonData json)
	{
		// The param string is the activity id.
		string label = (string)json ["param"];
		SetActivity (System.Convert.ToInt32 (label));
	}

	static public DlgPvp_ActivityProg Show (int activityId)
	{
		GameObject dlgObj = DlgUtil.ShowDlg ("dlg/dlgpvp_activityprog", true);
		DlgPvp_ActivityProg dlg = dlgObj.GetComponent<DlgPvp_ActivityProg> ();
		dlg.SetActivity (activityId);
		return dlg;
	}
}
