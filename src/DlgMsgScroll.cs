/*
 * Shows a scrollable message box with a title. Client code opens it through Show and Init, and
 * server data opens it through InitDlg. Pressing OK destroys the box and runs the stored callback.
 * For server data that carries respProto, that callback is RespServer.
 */
using LitJson;
using UnityEngine;


public class DlgMsgScroll : MonoBehaviour {

    public UIButton btnOK;
    public UILabel labelMsg;
    public UILabel labTitle;

    DlgMsgCallback callback=null;

    JsonData myJson=null;
	// Use this for initialization
	void Start () {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
	}

    void OnBtnOK() {
        Destroy(gameObject);
        if (callback != null)
            callback();
    }

    void Init(string title, string message, DlgMsgCallback func)//当调用方法时调用 初始化数据
    {
        labTitle.text = title;
        labelMsg.text = DaldeDor.StrInfo.GetFormatVal(message);
        callback = func;//点击确认后的回调函数
    }

    //当服务器端下发DlgMsgScroll数据时调用 初始化数据
    void InitDlg(JsonData json)
    {
        myJson = json;
        if (json != null)
        {
            // Title and content are replaced only when their keys are present, so a missing key
            // leaves the prefab's text. Unlike in Init, the content here does not go through
            // GetFormatVal.
            if (json.Keys.Contains("title"))
            {
                labTitle.text = (string)json["title"];
            }
            if (json.Keys.Contains("content"))
            {
                labelMsg.text = (string)json["content"];
            }
            //如果有respProto这个字段的话 则点击确定后回应服务器
            if (json.Keys.Contains("respProto"))
            {
                callback = RespServer;
            }
        }
    }

    //响应的方法 点击确认按钮后调用
    private void RespServer()
    {
        // The reply reuses the received JSON with its content blanked. It is sent under the
        // protocol named by respProto.
        myJson["content"] = string.Empty;
        DaldeDor.WorldProxy.instance.SendDataToServer((string)myJson["respProto"], myJson);
    }



    //弹窗的调用接口
    static public GameObject Show(string title,string message, DlgMsgCallback callback = null)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgMsgScroll", true);
        go.GetComponent<DlgMsgScroll>().Init(title,message, callback);
        return go;
    }
}
