/*
 * Collects two text inputs, sends them to the server and closes. InitDlg stores the incoming JSON
 * and, key by key, fills the title, description, input labels and character limits from it.
 * Pressing OK or Cancel goes through Resp, which writes the trimmed inputs and the button code (0
 * for OK, 1 for Cancel) into that same JSON. Resp then sends it under "InputRealInfo" unless the
 * JSON names another proto in "RespFunc".
 */
using System;
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgRealName : MonoBehaviour
{
    public UILabel labTitle;
    public UILabel labDesc;
    public UILabel labInput0;
    public UILabel labInput1;
    public UIInput inputName;
    public UIInput inputID;
    public UIButton btnOK;
    public UIButton btnCancel;

    JsonData myJson;

    // Use this for initialization
    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
    }

    void OnBtnOK()
    {
        Resp(0);
    }

    void Resp(int btn)
    {
        JsonData jd = new JsonData();
        // When InitDlg ran, the caller's JSON object itself is reused, so every field it carried
        // goes back to the server alongside the new ones.
        if (myJson != null)
            jd = myJson;
        jd["xm"] = inputName.value.Trim();
        jd["sfz"] = inputID.value.Trim();
        jd["btn"] = btn;

        String protoName = "InputRealInfo";
        if (jd.Keys.Contains("RespFunc"))
            protoName = (String)jd["RespFunc"];
        WorldProxy.instance.SendDataToServer(protoName, jd);

        // The dialog is destroyed right after sending, whichever button was pressed.
        Destroy(gameObject);
    }

    void OnBtnCancel()
    {
        Resp(1);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void InitDlg(JsonData json)
    {
        myJson = json;
        if (json.Keys.Contains("title"))
        {
            labTitle.text = StrInfo.GetVal((String)json["title"]);
        }
        if (json.Keys.Contains("desc"))
        {
            labDesc.text = StrInfo.GetVal((String)json["desc"]);
        }
        if (json.Keys.Contains("input0"))
        {
            labInput0.text = StrInfo.GetVal((String)json["input0"]);
        }
        if (json.Keys.Contains("input1"))
        {
            labInput1.text = StrInfo.GetVal((String)json["input1"]);
        }
        if (json.Keys.Contains("input0limit"))
        {
            // Each limit is applied only when its key is present; the label texts above are looked
            // up through StrInfo.GetVal, not shown raw.
            inputName.characterLimit = (int)json["input0limit"];
        }
        if (json.Keys.Contains("input1limit"))
        {
            inputID.characterLimit = (int)json["input1limit"];
        }
    }
}
