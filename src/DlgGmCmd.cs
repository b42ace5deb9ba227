/*
 * A command prompt that opens only in the editor. A submitted line is trimmed and stripped of
 * surrogate characters. If at least two characters remain, the line is saved to a history shared
 * by all instances and sent to the server as a GmCmd message, and then the dialog closes.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Text.RegularExpressions;
using DaldeDor;

public class DlgGmCmd : MonoBehaviour {
	public UIButton	btnOK;
	public UIButton btnCancel;
	public UIInput	inputCmd;

	private static List<string> cmdHistory = new List<string>();
	private int curSelCmd = 0;

	void Start () {
		// The Push here and the Pop in OnDestroy keep the key-input registration paired with the
		// dialog's lifetime.
		KeyInputMgr.Push(this);
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
		inputCmd.onSubmit.Add(new EventDelegate(OnBtnOK));
		SetSelCommand();
	}

	void OnDestroy() {
		KeyInputMgr.Pop(this);
	}

	void SetSelCommand() {
		if (curSelCmd < cmdHistory.Count) {
			inputCmd.value = cmdHistory[curSelCmd];
		}
		inputCmd.isSelected = true;
	}

	void Update () {
	}

	void HandlerKeyInput() {
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			// The history is newest-first, so Up moves to older commands and stops at the oldest,
			// while Down moves back toward the newest.
			if (curSelCmd < cmdHistory.Count-1) {
				++curSelCmd;
			}
			SetSelCommand();
		}
		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			if (curSelCmd > 0) {
				--curSelCmd;
			}
			SetSelCommand();
		}
	}

	void OnBtnCancel() {
		Destroy(gameObject);
	}

	string FilterEmoji(string str) {
		string result = Regex.Replace(str, @"\p{Cs}", "");
		return result;
	}

	void OnBtnOK() {
		string strCmd = inputCmd.value.Trim();
		strCmd = FilterEmoji(strCmd);
		if (strCmd.Length < 2) {
			return;
		}
		cmdHistory.Insert(0, strCmd);
		JsonData json = new JsonData();
		json["cmd"] = strCmd;
		WorldProxy.instance.SendDataToServer("GmCmd", json);
		Destroy(gameObject);
	}

	public static void Show() {
		if (Application.isEditor) {
			DlgUtil.ShowDlg("Dlg/DlgGmCmd", true);
		}
	}
}
