/*
 * Shows the rules and rewards of one PvP activity. Show loads the dialog, then SetActivity fetches
 * the activity definition and the role's progress and calls Refresh. Refresh fills the text, the
 * per-win award lines, the box rewards at the first and last steps, the time window and the join
 * button. Tapping an award line selects that win count and refreshes. SetAwardSprites is static
 * and is shared with DlgPvp_ActivityProg.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;


public class DlgPvp_ActivityInfo : MonoBehaviour
{
	public UILabel labTitle;
	public UILabel labIntro;
	public UISprite sprBoxFrame;
	public UISprite sprTz;
	public UISprite sprCurrency;
	public UISprite sprItem;
	public UILabel labCnt;
	public UILabel labFinalWin;
	public UILabel lab0;
	public UILabel lab12;
	public GameObject goBar;
	public UISprite sprTiezhi0;
	public UISprite sprTiezhi12;
	public UILabel labP0;
	public UILabel labP12;
	public UILabel labTiezhi0;
	public UILabel labTiezhi12;
	public UIButton btnJoin;
	public UIButton btnQuestion;
	public UILabel labTime;
	public UILabel labJoin;
	public UILabel labCost;
	public UISprite sprCost;
	public UIButton btnBgClose;
	public GameObject goArrow;

	/// <summary>
	/// The definition and the role's progress; both are set by SetActivity and must exist before
	/// Refresh runs.
	/// </summary>
	PvpActivityInfo myInfo;
	RoleActivityData myData;
	/// <summary>
	/// The win count whose award is displayed. 0 means none has been chosen, and Refresh turns it
	/// into max_win.
	/// </summary>
	int curWin;
	/// <summary>
	/// The numeric item id of the displayed award, or 0 when the award string is not a number.
	/// </summary>
	int curWinAwardItem;
	List<PrefabPvpActivityAwardLine> lines = new List<PrefabPvpActivityAwardLine> ();

	// Use this for initialization
	void Start ()
	{
		btnBgClose.onClick.Add (new EventDelegate (this.OnBtnClose));
		btnJoin.onClick.Add (new EventDelegate (this.OnBtnJoin));
		sprBoxFrame.GetComponent<UIButton> ().onClick.Add (new EventDelegate (this.OnTapBoxFrame));
	}

	void OnBtnJoin ()
	{
		// Joining is allowed on a first entry, where dt is 0 and no coins are checked, or, for a
		// paid activity, after three or more losses. Refresh uses the same rule to show the
		// button.
		if (myData.dt == 0 || (myInfo.cost > 0 && myData.lose >= 3)) {
			if (myData.dt > 0 && WorldProxy.instance.mainRole.itemMgr.P < myInfo.cost) {
				
				DlgMsg.Show (StrInfo.GetFormatVal ("零花钱不足！"), 3, null);
				return;
			}
			LitJson.JsonData data = new LitJson.JsonData ();
			// Sends the activity id, the role's dt and reset count and the price, then closes the
			// dialog.
			data ["act"] = myInfo.id; 
			data ["dt"] = myData.dt; 
			data ["cost"] = myInfo.cost; 
			data ["reset"] = myData.resetTimes; 
			WorldProxy.instance.SendDataToServer ("PvpActivityJoin", data);
			Destroy (gameObject);
		}
	}

	void OnTapBoxFrame ()
	{
		// Only numeric ids below 990000 get a tip; sticker awards parse to 0 and are skipped.
		if (curWinAwardItem > 0 && curWinAwardItem < 990000) {
			ItemInfo item = ItemInfo.GetInfo (curWinAwardItem);
			if (item != null) {
				DlgTips.Show (item.GetName (), item.GetDesc ());
			}
		}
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

	void OnTapAward (int win)
	{
		curWin = win;
		Refresh ();
	}

	/// <summary>
	/// Clears all three icons, then fills one of them with a sticker colour, a chest, a cookie
	/// sticker, stone or coin currency, or an item icon. When a frame is passed its colour is set
	/// too. Each icon is then scaled down to fit a maxWid square.
	/// </summary>
	public static void SetAwardSprites (UISprite sprTiezhi, PvpActivityInfo info, int win, UISprite sprFrame, UISprite sprCurrency, UISprite sprItem, int maxWid = 50)
	{
		string[] colors = new string[]{ "whit_", "yellow_", "purple_", "rainbow_" };
		sprTiezhi.spriteName = " ";
		sprCurrency.spriteName = " ";
		sprItem.spriteName = " ";
		string awardStr = info.GetWinAwardString (win);
		if (awardStr.Contains ("贴纸")) {
			// 贴纸商品名以颜色结尾
			int color = 0;
			// The colour word is read as the two characters that start four from the end. Purple
			// maps to index 2, orange to 1 and multicolour to 3; anything else is white, 0.
			string strColor = awardStr.Substring (awardStr.Length - 4, 2);
			if (strColor == "紫色") {
				color = 2;
			} else if (strColor == "橙色") {
				color = 1;
			} else if (strColor == "彩色") {
				color = 3;
			} else {
				color = 0;
			}
			sprCurrency.spriteName = colors [color] + "d";
			if (sprFrame != null)
				sprFrame.spriteName = colors [color] + "frame";
		} else {
			int awardId = 0;
			// When parsing fails, awardId stays 0 and the award is drawn as chest 0 with a white
			// frame.
			if (!System.Int32.TryParse (awardStr, out awardId)) {
				Debug.Log ("InvalidItemId " + win + ", " + awardStr);
			}
			if (awardId < 10) {
				//宝箱铜银金
				PvpBoxInfo boxInfo = PvpBoxInfo.GetInfo (WorldProxy.instance.mainRole.pvpData.GetCurArenaBox (awardId));
				sprCurrency.spriteName = "chest" + awardId.ToString ();
				if (sprFrame != null)
					sprFrame.spriteName = colors [Mathf.Max (awardId - 2, 0)] + "frame";
			} else if (awardId > 100 && awardId < 99999) {
				int color = 0;
				// The frame colour comes from the cookie entry and stays white when no entry is
				// found.
				CookieInfo cookieInfo = CookieInfo.GetInfoByKey (awardId);
				if (cookieInfo != null)
					color = cookieInfo.color;
				// The sprite name is built from the id: 1205 gives "012_5".
				sprTiezhi.spriteName = string.Format ("{0}_{1}", (awardId / 100).ToString ("D3"), awardId % 100);
				if (sprFrame != null)
					sprFrame.spriteName = colors [color] + "frame";
			} else if (awardId == 990005) {
				sprCurrency.spriteName = "battle_chest_stone";
				if (sprFrame != null)
					sprFrame.spriteName = colors [0] + "frame";
			} else if (awardId == 990001) {
				sprCurrency.spriteName = "battle_chest_coin";
				if (sprFrame != null)
					sprFrame.spriteName = colors [0] + "frame";
			} else {
				if (sprItem != null) {
					ItemInfo item = ItemInfo.GetInfo (awardId);
					if (item != null) {
						if (item.atlas > 0) {
							sprItem.atlas = ResMgr.atlasItem1;
						} else {
							sprItem.atlas = ResMgr.atlasItem;
						}
						sprItem.spriteName = item.icon;
					}
				}
				if (sprFrame != null)
					sprFrame.spriteName = colors [0] + "frame";
			}
		}
		if (sprTiezhi != null) {
			sprTiezhi.MakePixelPerfect ();
			float wid = sprTiezhi.width;
			float hei = sprTiezhi.height;
			// Keeps the aspect ratio: with maxWid 90, a 120 x 60 sprite is scaled by 0.75 to 90 x
			// 45. Sprites already inside the square keep their pixel-perfect size.
			if (wid > maxWid || hei > maxWid) {
				float times = Mathf.Min (maxWid / wid, maxWid / hei);
				sprTiezhi.width = System.Convert.ToInt32 (wid * times);
				sprTiezhi.height = System.Convert.ToInt32 (hei * times);
			}
		}
		if (sprItem != null) {
			sprItem.MakePixelPerfect ();
			float wid = sprItem.width;
			float hei = sprItem.height;
			if (wid > maxWid || hei > maxWid) {
				float times = Mathf.Min (maxWid / wid, maxWid / hei);
				sprItem.width = System.Convert.ToInt32 (wid * times);
				sprItem.height = System.Convert.ToInt32 (hei * times);
			}
		}
		if (sprCurrency != null) {
			sprCurrency.MakePixelPerfect ();
			float wid = sprCurrency.width;
			float hei = sprCurrency.height;
			if (wid > maxWid || hei > maxWid) {
				float times = Mathf.Min (maxWid / wid, maxWid / hei);
				sprCurrency.width = System.Convert.ToInt32 (wid * times);
				sprCurrency.height = System.Convert.ToInt32 (hei * times);
			}
		}
	}

	private void Refresh ()
	{
		if (curWin == 0)
			curWin = myInfo.max_win;
		curWinAwardItem = 0;
		int.TryParse (myInfo.GetWinAwardString (curWin), out curWinAwardItem);
		// Assumes max_win is positive. Each win takes 600 / max_win units, so with max_win 12 and
		// curWin 12 the arrow sits at 50 * (12 - 6) - 24 = 276.
		int barWidth = 600 / myInfo.max_win;
		goArrow.transform.localPosition = new Vector3 (barWidth * (curWin - myInfo.max_win / 2) - 24, -168);
		labTitle.text = myInfo.GetName ();
		labIntro.text = myInfo.intro [StrInfo.language];
		SetAwardSprites (sprTz, myInfo, curWin, sprBoxFrame, sprCurrency, sprItem, 90);	
		labCnt.text = myInfo.GetWinAwardCnt (curWin).ToString ();
		labFinalWin.text = string.Format (StrInfo.GetFormatVal ("{0}胜奖励"), curWin);
		lab0.text = string.Format (StrInfo.GetFormatVal ("胜场 {0}"), 0);
		lab12.text = string.Format (StrInfo.GetFormatVal ("胜场 {0}"), myInfo.max_win);
		PvpBoxInfo box = PvpBoxInfo.GetInfo (myInfo.boxs [0]);
		if (box != null) {
			labP0.text = box.bp.ToString ();
			labTiezhi0.text = box.tz_total.ToString ();
		}
		// The last box is at index max_award, so boxs needs max_award + 1 entries.
		PvpBoxInfo box12 = PvpBoxInfo.GetInfo (myInfo.boxs [myInfo.max_award]);
		if (box12 != null) {
			labP12.text = box12.bp.ToString ();
			labTiezhi12.text = box12.tz_total.ToString ();
		}


		for (int i = 1; i <= myInfo.max_win; i++) {
			PrefabPvpActivityAwardLine line = null;
			// Lines are created once and reused through SetAwardIdx; the tap callback is attached
			// when a line is created.
			if (i > lines.Count) {
				line = PrefabPvpActivityAwardLine.Create (goBar.transform, myInfo, i, false);
				line.callback = this.OnTapAward;
				lines.Add (line);
			} else {
				line = ((PrefabPvpActivityAwardLine)lines [i - 1]);
				line.SetAwardIdx (myInfo, i, false);
			}
		}
		// Join is hidden before the start and after the end. In between it shows "free" for a
		// first entry, or the price after three losses on a paid activity.
		if (myData.info.tsBegin > Timer.TimestampNow ()) {
			labTime.text = string.Format (StrInfo.GetFormatVal ("距离开始还有：{0}"), myData.Time2Begin ());
			btnJoin.gameObject.SetActive (false);
		} else if (myData.info.tsEnd < Timer.TimestampNow ()) {
			labTime.text = StrInfo.GetVal ("活动已经结束");
			btnJoin.gameObject.SetActive (false);
		} else {
			labTime.text = string.Format (StrInfo.GetFormatVal ("距离结束还有：{0}"), myData.Time2End ());
			if (myData.dt == 0) {
				btnJoin.gameObject.SetActive (true);
				labCost.text = StrInfo.GetVal ("免费");
			} else if (myInfo.cost > 0 && myData.lose >= 3) {
				btnJoin.gameObject.SetActive (true);
				labCost.text = myInfo.cost.ToString ();
			} else {
				btnJoin.gameObject.SetActive (false);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	static public DlgPvp_ActivityInfo Show (int activityId)
	{
		GameObject dlgObj = DlgUtil.ShowDlg ("dlg/dlgpvp_activityInfo", true);
		DlgPvp_ActivityInfo dlg = dlgObj.GetComponent<DlgPvp_ActivityInfo> ();
		dlg.SetActivity (activityId);
		return dlg;
	}
}
