/*
 * Lists the player's unclaimed mail and claims attachments. Start asks the server to reload mail
 * when the cached load time is more than 30 seconds old; otherwise it builds the list at once. It
 * also monitors the MailMgr event. RefreshMailList rebuilds one row for each mail below the
 * received state and records each row in mail2go by guid. Claiming, whether from the content
 * dialog or the claim-all button, sends a request, removes the row and drops the mail from MailMgr
 * locally.
 */
using System.Collections;
using System.Collections.Generic;
using DaldeDor;
using UnityEngine;
using JsonMapper = LitJson.JsonMapper;
using DateTime = System.DateTime;

/// <summary>
/// 查看邮件
/// </summary>
public class DlgMail : MonitorBase
{
    public UILabel labMailCnt;      //邮件数量

    public UILabel labBtnGet;
    public UIButton btnGet;         //收取附件
    public UIScrollView listMail;   //邮件列表
    public UIButton btnBack;

    private Mail curMail;       //当前查看的邮件，还没收取附件

    private Dictionary<string, GameObject> mail2go = new Dictionary<string, GameObject>();   //邮件GUID对应的UI节点

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnGet.onClick.Add(new EventDelegate(OnBtnGet));
        labMailCnt.text = StrInfo.GetVal("获取中……");
        MailMgr mailMgr = WorldProxy.instance.mainRole.mailMgr;
        // A load made 10 seconds ago is reused, while one made 40 seconds ago triggers a new
        // LoadMail request with the current timestamp.
        if (mailMgr.dtLoad < DateTime.Now.AddSeconds(-30))
        {
            WorldProxy.instance.SendDataToServer("LoadMail", "t", Timer.TimestampNow());
        }
        else
        {
            OnMailMgr(null);
        }
        MonitorEvent("MailMgr");

    }

    private void OnMailMgr(WorldEvent oneEvent)
    {
        RefreshMailList();
    }

    private void RefreshMailList()
    {
        MailMgr mailMgr = WorldProxy.instance.mainRole.mailMgr;
        // Rows and the guid map are cleared together, so mail2go holds only rows that are rebuilt
        // below.
        NGUITools.DestroyChildren(listMail.transform);
        mail2go.Clear();

        GameObject goPrefab = Resources.Load("dlg/prefab/mailinlist") as GameObject;
        mailMgr.DoEach(delegate (Mail mail)
        {
            if (mail.state >= MailState.received) { return; }       //已收取附件的，不再显示
            GameObject go = GameObject.Instantiate(goPrefab, listMail.transform) as GameObject;
            // Uses the child count after instantiating, so rows step down by 94 units: in an empty
            // list the first row sits at -94 and the second at -188.
            go.transform.localPosition = new Vector3(0, -listMail.transform.childCount*94);
            go.GetComponent<MailInList>().SetMail(mail, OnSelMail);
            mail2go.Add(mail.guid, go);
        });

        listMail.ResetPosition();

        // Counts displayed rows, so mails already received are not included.
        labMailCnt.text = mail2go.Count.ToString();
    }

    /// <summary>
    /// 选中某个邮件，查看详细内容
    /// </summary>
    private void OnSelMail(Mail m)
    {
        curMail = m;
        DlgMailContent.Show(curMail, OnGetMailAttachment);
    }

    /// <summary>
    /// 收取附件
    /// </summary>
    private void OnGetMailAttachment(Mail myMail)
    {
        WorldProxy.instance.SendDataToServer("GetMailAttachment", "guid", myMail.guid);
        GameObject go;
        // A mail may have no row, for instance one filtered out as received; then only the request
        // and the local removal happen.
        if (mail2go.TryGetValue(myMail.guid, out go))
            Destroy(go);
        mail2go.Remove(myMail.guid);
        MailMgr mailMgr = WorldProxy.instance.mainRole.mailMgr;
        mailMgr.RemoveData(myMail.guid);
        labMailCnt.text = mail2go.Count.ToString();
    }

    private void OnBtnBack()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// 一次性领取所有附件
    /// </summary>
    private void OnBtnGet()
    {
        // The table values are copied first because OnGetMailAttachment removes entries from that
        // same table while the loop runs.
        var list = new List<Mail>(WorldProxy.instance.mainRole.mailMgr.table.Values);
        StartCoroutine(GetAttachmentOneByOne(list));
    }

    private IEnumerator GetAttachmentOneByOne(List<Mail> list)
    {
        // Frames are yielded before and around each claim, which spreads the requests over
        // successive frames; the list is rebuilt once at the end.
        yield return null;
        for (int i = 0; i < list.Count; i++)
        {
            yield return null;
            OnGetMailAttachment(list[i]);
            yield return null;
        }
        RefreshMailList();
    }

    void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgMail", true);
    }
}
