/*
 * A modal text prompt that always ends in a single call to the callback: with the trimmed text on
 * OK, or with null on cancel or timeout. An optional countdown is enabled by setting lifeTime
 * below 999.
 */
using System;
using UnityEngine;
using DaldeDor;

public delegate void InputDlgCallback(object param, string input);

public class DlgInput : MonoBehaviour {
	public UIButton btnOK;
	public UIButton btnCancel;
	public UIInput inputCmd;
	public UILabel labMsg;
	public UILabel labTime;

	InputDlgCallback funcCallback;
	object param;
	string inputVal = string.Empty;
	/// <summary>
	/// The default of 99999 turns the countdown off. Values under 999 are counted down in unscaled
	/// seconds, so the timer keeps running while the game is paused.
	/// </summary>
	public float lifeTime = 99999;
	void Start() {
		inputCmd.isSelected = true;
		btnOK.onClick.Add(new EventDelegate(this.OnBtnOK));
		btnCancel.onClick.Add(new EventDelegate(this.OnBtnCancel));
	}

	void Update()
	{
		if (lifeTime < 999) {
			lifeTime -= Time.unscaledDeltaTime;
			if (lifeTime <= 0) {
				OnBtnCancel ();
				return;
			} else {
				// Shows the seconds left, rounded to the nearest whole number, e.g. 4.6 shows 5.
				labTime.text = Convert.ToInt32 (lifeTime).ToString ();
			}
		}
	}

	void OnBtnCancel()
	{
		// A null input tells the caller that the prompt was cancelled or timed out.
		inputVal = null;
		Destroy(gameObject);
		// Unity delays Destroy to the end of the frame, so the callback still runs after it is
		// called.
		DoCallback ();
	}

	void DoCallback() {
		funcCallback (param, inputVal);
	}

	void OnBtnOK() {
		inputVal = inputCmd.value.Trim ();
		string filtered = StrInfo.FilterEmoji (inputVal);
		// If the input contained emoji, the filtered text is put back into the field and the
		// dialog stays open, so OK must be pressed again.
		if (inputVal != filtered) {
			inputVal = filtered;
			inputCmd.value = inputVal;
			DlgTips.Show ("不支持Emoji");
			return;
		}
		Destroy(gameObject);
		DoCallback();
	}

	public static DlgInput Show(string msg, InputDlgCallback callback, object callbackParam = null)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgInput", true);
		DlgInput dlg = go.GetComponent<DlgInput>();
		dlg.funcCallback = callback;
		dlg.labMsg.text = msg;
		dlg.param = callbackParam;
		return dlg;
	}

	public static DlgInput ShowMultiLine(string msg, InputDlgCallback callback, object callbackParam)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgInputMultiLine", true);
		DlgInput dlg = go.GetComponent<DlgInput>();
		dlg.funcCallback = callback;
		dlg.labMsg.text = msg;
		dlg.param = callbackParam;
		return dlg;
	}
}
