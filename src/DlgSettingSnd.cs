/*
 * Settings page of toggles. Each handler flips one setting, saves it, then calls Refresh, which
 * rewrites every label from the current values. Most flags live in GameSetting. The dual flag is
 * the role property NoDual instead, and it is saved to the server. Some toggles also notify other
 * objects: the movement and phone toggles message PanelMoveCtrl, showOthers notifies MapMonitor,
 * and music pauses or resumes playback at once.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgSettingSnd : MonoBehaviour {
	public UILabel labMusic;
	public UILabel labSnd;
	public UILabel labClickMove;
	public UILabel labKeyMove;
	public UILabel labOtherPlayer;

	public UIButton btnMusic;
	public UIButton btnSnd;
	public UIButton btnBack;
	public UIButton btnLogout;
	public UIButton btnKeyMove;
	public UIButton btnClickMove;
	public UIButton btnPassword;
	public UIButton btnTradeCode;
	public UIButton btnOtherPlayer;
	public UIButton btnDownloadRes;
	public UIButton btnDual;
	public UILabel labDual;
	public UIButton btnPhone;
	public UILabel labPhone;

	public UIButton btnChat;
	public UILabel labChat;

	public UIButton btnHeadIcon;
	public UILabel labHeadIcon;


	void Start () {
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		btnMusic.onClick.Add (new EventDelegate (OnBtnMusic));
		btnSnd.onClick.Add (new EventDelegate (OnBtnSnd));
		btnClickMove.onClick.Add (new EventDelegate (OnBtnClickMove));
		btnKeyMove.onClick.Add (new EventDelegate (OnBtnKeyMove));
		btnLogout.onClick.Add (new EventDelegate (OnBtnLogout));
		btnOtherPlayer.onClick.Add (new EventDelegate (OnBtnOtherPlayer));
		btnPassword.onClick.Add(new EventDelegate(OnBtnPassword));
		btnTradeCode.onClick.Add(new EventDelegate(OnBtnTradeCode));
		btnDownloadRes.onClick .Add (new EventDelegate (OnBtnDownload));
		btnDual.onClick.Add (new EventDelegate (OnBtnDual));
		btnPhone.onClick.Add (new EventDelegate (OnBtnPhone));
		btnChat.onClick.Add (new EventDelegate (OnBtnChat));
		btnHeadIcon.onClick.Add (new EventDelegate (OnBtnHeadIcon));
		// Refresh runs once at start so the labels match the saved settings before any tap.
		Refresh ();
	}
	void OnBtnHeadIcon(){
		GameSetting.enableChatIcon = !GameSetting.enableChatIcon;
		GameSetting.Save ();
		Refresh ();
	}
	void OnBtnChat(){
		GameSetting.enableChat = !GameSetting.enableChat;
		GameSetting.Save ();
		Refresh ();
	}

	void OnBtnPhone() {
		GameSetting.showPhone = !GameSetting.showPhone;
		GameSetting.Save ();

		Refresh ();
		// GameObject.Find only finds an active object named PanelMoveCtrl; if none is found it
		// returns null and SendMessage throws.
		GameObject.Find ("PanelMoveCtrl").SendMessage ("RefreshSetting");
	}

	void OnBtnDual() {
		// 1 - value toggles 0 and 1 into each other; any other stored value, such as 2, becomes
		// -1, which Refresh shows the same as 1.
		WorldProxy.instance.mainRole.propMgr.SetProp ("NoDual", 1 - WorldProxy.instance.mainRole.propMgr.GetPropInt("NoDual"));
		WorldProxy.instance.mainRole.SavePropToServer ("NoDual");
		Refresh ();
	}

	void OnBtnClickMove() {
		GameSetting.clickMove = !GameSetting.clickMove;
		GameSetting.Save ();

		Refresh ();
		GameObject.Find ("PanelMoveCtrl").SendMessage ("RefreshSetting");
	}

	void OnBtnKeyMove() {
		// Each key-move toggle also resets the stored MCPosX/MCPosY position to (-200, -300),
		// before the move panel is told to refresh.
		PlayerPrefs.SetFloat ("MCPosX", -200);
		PlayerPrefs.SetFloat ("MCPosY", -300);

		GameSetting.keyMove = !GameSetting.keyMove;
		GameSetting.Save ();

		Refresh ();
		GameObject.Find ("PanelMoveCtrl").SendMessage ("RefreshSetting");
	}

	void OnBtnLogout() {
		DlgConfirm.Show (StrInfo.GetVal("确定要退出当前账号回到登录界面吗？"), OnConfirmChangeAccount);
	}

	void OnConfirmChangeAccount(object param, int resp) {
		if (resp == 0) {
			GameStart.switchAccount = true;
			WorldProxy.instance.tcpConn.Shutdown ();
		}
	}

	void OnBtnOtherPlayer() {
		GameSetting.showOthers = !GameSetting.showOthers;
		GameSetting.Save ();

		Refresh ();
		MapMonitor.cs.OnShowOthersSettingChanged ();
	}

	void OnBtnPassword() {
		DlgModifyPassword.Show (StrInfo.GetVal("密码"), OnConfirmModifyPassword);
	}

	void OnConfirmModifyPassword(int resp, string old, string newPassword, string phoneNumber) {
		if (resp == 0) {
			JsonData jd = new JsonData ();
			jd ["old"] = old;
			jd ["new"] = newPassword;
			jd ["pn"] = phoneNumber;

			WorldProxy.instance.SendDataToServer ("ModifyPassword", jd);
		}
	}

	void OnBtnTradeCode() {
		// This uses a different title key from DlgSettingAccount but sends the same
		// ModifyTradeCode message.
		DlgModifyPassword.Show (StrInfo.GetVal("安全码"), OnConfirmModifyTradeCode);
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

	void OnBtnDownload() {
		// The request carries only the current local timestamp under key "t".
		WorldProxy.instance.SendDataToServer ("OnBtnDownloadAllRes", "t", Timer.TimestampNow ());
	}

	void OnBtnSnd() {
		GameSetting.snd = !GameSetting.snd;
		GameSetting.Save ();

		Refresh ();
	}

	void OnBtnMusic() {
		GameSetting.music = !GameSetting.music;
		GameSetting.Save ();

		// Unlike the sound flag, the music flag takes effect at once.
		if (GameSetting.music) {
			ResMgr.cs.ResumeMusic ();
		} else {
			ResMgr.cs.PauseMusic ();
		}

		Refresh ();
	}

	void Refresh() {
		// Music, sound, movement, dual and phone labels use the same two-key pair; the
		// others-visibility, chat and chat-icon labels use a second pair.
		labMusic.text = StrInfo.GetVal (GameSetting.music ? "开" : "关");
		labSnd.text = StrInfo.GetVal (GameSetting.snd ? "开" : "关");
		labClickMove.text = StrInfo.GetVal (GameSetting.clickMove ? "开" : "关");
		labKeyMove.text = StrInfo.GetVal (GameSetting.keyMove ? "开" : "关");
		labOtherPlayer.text = StrInfo.GetVal (GameSetting.showOthers ? "显示" : "屏蔽");
		// This label is inverted against its property: NoDual 0 shows the same key as an enabled
		// flag elsewhere.
		labDual.text = StrInfo.GetVal (WorldProxy.instance.mainRole.propMgr.GetPropInt("NoDual") == 0 ? "开" : "关");
		labPhone.text = StrInfo.GetVal (GameSetting.showPhone ? "开" : "关");
		labChat.text = StrInfo.GetVal (GameSetting.enableChat ? "显示" : "屏蔽");
		labHeadIcon.text = StrInfo.GetVal (GameSetting.enableChatIcon ? "显示" : "屏蔽");
	}

	void OnBtnBack() {
		Destroy (gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

	void Update () {
	
	}


	public static void Show() {
		DlgUtil.ShowDlg ("Dlg/DlgSettingSnd");
	}
}
