/*
 * Prompts for one line of text and answers the server through the JSON it was opened with.
 * ShowRename creates the dialog, passes the JSON to Init and sets the optional callback. OK writes
 * "val" and resp 1, Cancel writes resp 0, and both destroy the dialog. The reply is sent from
 * OnDestroy under the JSON's "proto" name and is then passed to the callback.
 */
using LitJson;
using DaldeDor;
using UnityEngine;

public class DlgRename : MonoBehaviour
{
    public UILabel labTitle;
    public UIInput input;
    public UIButton btnOK;
    public UIButton btnCancel;
    public DelegateObjParam callback;
    JsonData json;

    public static void ShowRename(JsonData json, DelegateObjParam callback = null)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgRename");
        go.GetComponent<DlgRename>().Init(json);
        go.GetComponent<DlgRename>().callback = callback;
    }
    void Start()
    {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));

    }

    void OnBtnOK()
    {
        var normalStr = input.value.Trim();
        var emojiFilterStr = StrInfo.FilterEmoji(normalStr);

        // If filtering changed the text, the filtered value is put back into the input and the
        // dialog stays open, so the user sees the cleaned text before confirming.
        if (normalStr != emojiFilterStr)
        {
            input.value = emojiFilterStr;
            DlgTips.Show("不支持Emoji");
            return;
        }

        json["val"] = emojiFilterStr;
        json["resp"] = 1;

        Destroy(gameObject);
        
    }

    void OnBtnCancel()
    {
        json["resp"] = 0;

        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        //发送协议
        WorldProxy.instance.SendDataToServer((string)json["proto"], json);

        if(callback != null)
        {
            callback(json);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Init(JsonData jsonIn)
    {
        json = jsonIn;
        labTitle.text = (string)json["t"];
        // A "c" value of 0 or less hides Cancel and moves OK to the horizontal centre, leaving one
        // way to answer.
        if ((int)json["c"] > 0)
        {
            
        }
        else
        {
            btnCancel.gameObject.SetActive(false);
            btnOK.gameObject.transform.localPosition = new Vector3(0, btnOK.transform.localPosition.y);
        }

    }
}
