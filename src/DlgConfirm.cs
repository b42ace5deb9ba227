/*
 * Shows a message with OK and Cancel and reports the choice through one return callback: 0 for OK,
 * 1 for Cancel. Escape and an expired countdown both count as Cancel. The overload taking an
 * object-parameter delegate wraps it so that it runs only on OK.
 */
using System;
using UnityEngine;
using DaldeDor;

public delegate void OnDlgConfirmReturn(object param, int response);

public class DlgConfirm : MonoBehaviour
{
	public UILabel		labMsg;
	public UIButton		btnOK;
	public UIButton		btnCancel;
    public UILabel      labTime;

	DelegateObjParam        confirmCallback;
	object				    callbackParam;
	OnDlgConfirmReturn	    callbackOnReturn;

    /// <summary>
    /// Values of 999 or more turn the countdown off; a caller can set a smaller value on the
    /// returned dialog to start a visible timer.
    /// </summary>
    public float            lifeTime = 99999f;

	void Start () {
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
	}

	void OnBtnOK() {
		callbackOnReturn(callbackParam, 0);
		Destroy(gameObject);
	}

	void OnBtnCancel() {
		callbackOnReturn(callbackParam, 1);
		Destroy(gameObject);
	}

    void Init(string msg, OnDlgConfirmReturn callback, object param) {
        labMsg.text = msg;
        callbackOnReturn = callback;
        callbackParam = param;
	}

	void Init(string msg, DelegateObjParam callback, object param) {
		labMsg.text = msg;
		callbackOnReturn = DefaultCallbackOnReturn;
		confirmCallback = callback;
		callbackParam = param;
	}

	/// <summary>
	/// The wrapper for the object-parameter overload: it forwards the parameter only when the
	/// response is 0 and a callback was given.
	/// </summary>
	void DefaultCallbackOnReturn(object param, int response) {
		if (response == 0 && confirmCallback != null) {
			confirmCallback(param);
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnBtnCancel();
		}

        // Counts down in unscaled time, so a paused time scale does not stop it. The label shows
        // Convert.ToInt32's nearest-integer rounding, so 4.6 shows 5 and 2.5 shows 2.
        if (lifeTime < 999f) {
            lifeTime -= Time.unscaledDeltaTime;
            if (lifeTime <= 0f) {
                OnBtnCancel();
            }
            else {
                labTime.text = Convert.ToInt32(lifeTime).ToString();
            }

        }
	}

	public static DlgConfirm Show(string msg, DelegateObjParam confirmCallback, object param = null) {
		GameObject dlgObj = DlgUtil.ShowDlg("Dlg/DlgConfirm");
		var dlg = dlgObj.GetComponent<DlgConfirm>();
		dlg.Init(msg, confirmCallback, param);
		return dlg;
	}

	public static DlgConfirm Show(string msg, OnDlgConfirmReturn	confirmCallback, object param = null) {
		GameObject dlgObj = DlgUtil.ShowDlg("Dlg/DlgConfirm");
		var dlg = dlgObj.GetComponent<DlgConfirm>();
		dlg.Init(msg, confirmCallback, param);
		return dlg;
	}
}
