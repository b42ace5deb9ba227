/*
 * Channel picker. It posts a signed request for the selected server's channel list and creates one
 * row per returned entry. Each row handles its own switching.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgChannel : MonoBehaviour 
{
    public UIButton btnBack;
    public UIScrollView listChannel;
    public UILabel labTitle;

    void Start() 
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        labTitle.text = StrInfo.Format("当前频道 {0}", UserBaseInfo.instance.myChannel);
        StartCoroutine(LoadChannelList());
    }


    IEnumerator LoadChannelList() {
        WWWForm form = new WWWForm();
        // The same local timestamp goes in the "dt" field and into the signature, so the two must
        // agree.
        string dt = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        form.AddField("sid", UserBaseInfo.instance.sel_server);
        form.AddField("dt", dt);
        // The signature is an MD5 over a fixed prefix, the server id, dt and the script name.
        form.AddField("sign", Cryption.getMd5Hash("game-site.example" + UserBaseInfo.instance.sel_server +
            dt + "list_channel.php"));
        WWW www = new WWW(GameStart.baseUrl + "/list_channel.php", form);
        yield return www;

        // A parse or build failure is only logged, leaving the list partly or fully empty.
        try
        {
            JsonData json = JsonMapper.ToObject(www.text);
            GameObject _orgItem=Resources.Load("Dlg/prefab/DlgChannel_Item") as GameObject;
            for (int i = 0; i < json.Count; i++) 
            {
                GameObject itemDlg = GameObject.Instantiate(_orgItem) as GameObject;
                itemDlg.transform.parent=listChannel.transform;
                itemDlg.transform.localScale=Vector3.one;
                // Rows sit 100 units apart from the top.
                itemDlg.transform.localPosition = new Vector3(0, -i * 100, 0);
                
                itemDlg.GetComponent<DlgChannel_Item>().SetChannel(json[i]);
            }
            listChannel.ResetPosition();

        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
        }
    }

    void OnBtnBack()
    {
        GameObject.Destroy(this.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgChannel");
    }
}
