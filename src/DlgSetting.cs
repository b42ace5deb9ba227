/*
 * Builds the main settings menu from btnLabels, adding one button per frame in a coroutine. Each
 * button passes its index back to OnTapBtn, which opens the matching sub-dialog.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using LitJson;

public class DlgSetting : MonoBehaviour {
	public UIButton btnBack;

	/// <summary>
	/// Each label's index is the option number sent to OnTapBtn, so this order must match the
	/// switch cases there.
	/// </summary>
	private string[] btnLabels = {"游戏设置", "黑名单","切换频道","公告","修改密码","修改手机号"};

	public UIScrollView list;

	void Start () {
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		StartCoroutine (BuildOpts ());
	}

	void OnBtnBack() {
		Destroy (gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

	IEnumerator BuildOpts() {
		Color cr = new Color32(56,62,103,255);
		// The coroutine waits one frame before it builds the first button, then adds one more
		// button each frame.
		yield return null;

		GameObject prefab = Resources.Load("dlg/prefab/dlgsetting_btn") as GameObject;
		for (int i = 0; i < btnLabels.Length; i++) {
			GameObject opt = (GameObject)GameObject.Instantiate(prefab);

			opt.transform.parent = list.transform;
			opt.transform.localScale = Vector3.one;
			// childCount already counts the new button, so with a panel height of 600 the first
			// button lands at 300-100=200 and the second at 100.
			opt.transform.localPosition = new Vector3(0,list.panel.height / 2 - list.transform.childCount * 100,0);

			opt.GetComponent<DlgSetting_Btn>().SetOpt(this, i, btnLabels[i], cr);
			yield return null;
		}
	}

	public void OnTapBtn(int opt) {
		switch (opt) {
		case 0:
			DlgSettingSnd.Show ();
			break;
		case 1:
			DlgBlacklist.Show();
			break;
		case 2:
			DlgChannel.Show();
			break;
		case 3:
			DlgMsgScroll.Show(StrInfo.GetVal("最新公告"), ServerListMgr.instance.news, null);
			break;

		case 4:
			DlgPasswordReset.Show ("密码", GameStart.cs.ResetPassword);
			break;
        case 5:
            DlgPhoneReset.Show("手机号", GameStart.cs.ResetPhone);
            break;
		}
	}

	/// <summary>
	/// A null or empty code sends nothing.
	/// </summary>
	void OnCodeInput(object param, string giftCode) {
        if (!string.IsNullOrEmpty(giftCode)) {
			JsonData jd = new JsonData ();
			jd ["code"] = giftCode;

			WorldProxy.instance.SendDataToServer ("GiftCode", jd);
		}
	}

	void Update () {

	}


	public static void Show() {
		DlgUtil.ShowDlg ("Dlg/DlgSetting");
	}
}
