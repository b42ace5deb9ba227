/*
 * Shows a message dialog with an OK button and an optional countdown that closes it automatically.
 * Show or InitDlg sets the message and the lifetime. Closing by button or by timeout destroys the
 * dialog and then runs the callback, if one was set.
 */
using System;
using LitJson;
using DaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class DlgWaiting : MonitorBase
{
    public UIButton btnOK;
    public UILabel labelMsg;
    public UILabel labLifeTime;
    private DelegateNoParam callback;
    /// <summary>
    /// A lifetime above 999 seconds turns the countdown off, so the default of 1000 keeps the
    /// dialog open until OK is pressed.
    /// </summary>
    private float lifeTime = 1000;

    // Use this for initialization
    void Start()
    {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
    }

    void OnBtnOK()
    {
        Destroy(gameObject);

        if (callback != null)
        {
            callback();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (this.lifeTime <= 999)
        {
            // Uses scaled deltaTime, so the countdown follows the game's timeScale. The label
            // shows the remaining seconds, rounded.
            lifeTime -= Time.deltaTime;
            if (lifeTime < 0)
            {
                OnBtnOK();
            }
            else
            {
                labLifeTime.text = Convert.ToInt32(this.lifeTime).ToString();
            }
        }
    }

    void Init(string message, float seconds, DelegateNoParam func)
    {
        this.labelMsg.text = message;
        this.lifeTime = seconds;
        this.callback = func;
    }

    public static GameObject Show(string message, float secondsAutoClose, DelegateNoParam callback)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgWaiting");
        go.GetComponent<DlgWaiting>().Init(message, secondsAutoClose, callback);
        return go;
    }

    void InitDlg(JsonData json)
    {
        this.labelMsg.text = (string)json["msg"];
        this.lifeTime = (int)json["seconds"];
        if (json.Keys.Contains("btnCancel"))
        {
            // When btnCancel is present, the button is shown only for values above 0. InitDlg
            // never sets a callback.
            this.btnOK.gameObject.SetActive((int)json["btnCancel"] > 0);
        }
    }
}
