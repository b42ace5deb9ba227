/*
 * Account menu with change-account, password, trade-code and gift-code buttons. Each button opens
 * a dialog, and that dialog's callback either sends a server message or, for change-account, shuts
 * down the connection. The password and trade-code callbacks send the same three fields and differ
 * only in the message name.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgSettingAccount : MonoBehaviour {
	public UIButton btnModifyPassword;
	public UIButton btnModifyTradeCode;
	public UIButton btnChangeAccount;
	public UIButton btnGiftCode;
	public UIButton btnBack;

	void Start () {
		btnChangeAccount.onClick.Add (new EventDelegate (OnBtnChangeAccount));
		btnModifyPassword.onClick.Add (new EventDelegate (OnBtnModifyPassword));
		btnModifyTradeCode.onClick.Add (new EventDelegate (OnBtnModifyTradeCode));
		btnGiftCode.onClick.Add (new EventDelegate (OnBtnGiftCode));
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
	}

	void OnBtnBack() {
		Destroy (gameObject);
	}

	void OnBtnChangeAccount() {
		DlgConfirm.Show (StrInfo.GetVal("确定要退出当前账号回到登录界面吗？"), OnConfirmChangeAccount);
	}

	void OnConfirmChangeAccount(object param, int resp) {
		if (resp == 0) {
			// Only response 0 confirms. The switchAccount flag is raised before the TCP connection
			// is shut down.
			GameStart.switchAccount = true;
			WorldProxy.instance.tcpConn.Shutdown ();
		}
	}

	void OnBtnModifyPassword() {
		DlgModifyPassword.Show (StrInfo.GetVal("密码"), OnConfirmModifyPassword);
	}

	void OnConfirmModifyPassword(int resp, string old, string newPassword,string phoneNumber) {
		if (resp == 0) {
			// The message carries keys "old", "new" and "pn"; ModifyTradeCode below uses the same
			// shape.
			JsonData jd = new JsonData ();
			jd ["old"] = old;
			jd ["new"] = newPassword;
			jd ["pn"] = phoneNumber;

			WorldProxy.instance.SendDataToServer ("ModifyPassword", jd);
		}
	}

	void OnBtnModifyTradeCode() {
		DlgModifyPassword.Show (StrInfo.GetVal("交易码"), OnConfirmModifyTradeCode);
	}

	void OnConfirmModifyTradeCode(int resp, string old, string newPassword, string phoneNumber) {
		if (resp == 0) {
			JsonData jd = new JsonData ();
			jd ["old"] = old;
			jd ["new"] = newPassword;
			jd ["pn"] = phoneNumber;
			WorldProxy.instance.SendDataToServer ("ModifyTradeCode", jd);
		}
	}

	void OnBtnGiftCode() {
		DlgInput.Show (StrInfo.GetVal("请输入兑换码"), OnCodeInput);
	}

	/// <summary>
	/// Unlike the check in DlgSetting, an empty code is still sent here.
	/// </summary>
	void OnCodeInput(object param, string giftCode) {
		JsonData jd = new JsonData ();
		jd ["code"] = giftCode;

		WorldProxy.instance.SendDataToServer ("GiftCode", jd);
	}

	void Update () {
	
	}

	public static void Show() {
		DlgUtil.ShowDlg ("Dlg/DlgSettingAccount");
	}
}
