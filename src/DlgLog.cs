/*
 * Shows the quest log. The static Show opens the dialog only when the main role has a visible
 * quest; the instance Show then builds one DlgLog_Item row per visible quest and selects one.
 * Tapping a row calls OnTapQuest, which fills the title, the description and the client line and
 * stores the quest in curQuest. The location and monitor buttons then act on that stored quest.
 */
using System.Collections.Generic;
using LitJson;
using DaldeDor;
using UnityEngine;

public class DlgLog : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView listLog;
    public UILabel labTitle;
    public UILabel labContent;
    public UILabel labTime0;
    public UILabel labTime1;
    public UIButton btnLocation;
    public UIButton btnMonitor;
    public GameObject goMon;

    /// <summary>
    /// Hold the selected quest and its row; both stay null until OnTapQuest first runs.
    /// </summary>
    private Quest curQuest;
    private GameObject curItem;

    private void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnLocation.onClick.Add(new EventDelegate(OnBtnLocation));
        btnMonitor.onClick.Add(new EventDelegate(OnMonitor));
    }

    private void Show(List<Quest> listQuests, Quest qSel)
    {
        // Rows are ordered by ascending quest id.
        listQuests.Sort((left, right) => left.id - right.id);
        var prefab = Resources.Load("Dlg/prefab/DlgLog_Item") as GameObject;
        int index = 0;
        foreach (var q in listQuests)
        {
            // Quests with no info or with hide above zero get no row. Index counts only the rows
            // actually made, so the third shown row sits at y = -200.
            if (q.info == null)
                continue;
            if (q.info.hide > 0)
                continue;
            GameObject objTask = Instantiate(prefab);
            objTask.transform.parent = listLog.transform;
            objTask.transform.localScale = Vector3.one;
            objTask.transform.localPosition = new Vector3(0, -index*100);
            objTask.GetComponent<DlgLog_Item>().SetQuest(q, OnTapQuest);
            // Only one row is selected here. With qSel null it is the first visible quest;
            // otherwise it is the row whose id equals qSel.id, and once curQuest is set, later
            // rows are skipped.
            if (curQuest == null)
            {
                if (qSel == null || qSel.id == q.id)
                    OnTapQuest(q, objTask);
            }
            ++index;
        }
        listLog.ResetPosition();
    }

    private void OnMonitor()
    {
        // Flips the Monitor flag, so 0 gives 1 and 1 gives 0.
        int val = 1 - curQuest.propMgr.GetPropInt("Monitor");
        if (val > 0)
        {
            // The limit of three is checked only when monitoring is turned on. At three or more
            // monitored quests, the message is shown and nothing changes.
            if (WorldProxy.instance.mainRole.questMgr.CountMonitorQuest() >= 3)
            {
                DlgMsg.Show("最多同时关注3个任务！", 3.0f, null);
                return;
            }
        }
        // The local flag, the server message and the marker are updated together.
        curQuest.propMgr.SetProp("Monitor", val);
        JsonData proto = new JsonData();
        proto["qid"] = curQuest.id;
        proto["mon"] = val;
        WorldProxy.instance.SendDataToServer("MonitorQuest", proto);
        goMon.SetActive(val > 0);
    }

    private void OnBtnLocation()
    {
        DlgWorld.Show(curQuest.GetLocationMapName());
    }

    private void OnTapQuest(Quest q, GameObject item)
    {
        // Tapping the quest that is already selected does nothing.
        if (q == curQuest)
            return;
        if (curItem != null)
        {
            curItem.GetComponent<DlgLog_Item>().SetSel(false);
        }
        curQuest = q;
        curItem = item;
        curItem.GetComponent<DlgLog_Item>().SetSel(true);
        labTitle.text = q.info.GetName();
        labContent.text = q.GetDesc();

        int npcType = q.propMgr.GetPropInt("NpcT");
        // The client line is added only when NpcT is above zero and its NPC info exists. The map
        // name in brackets is added only when MapT resolves to a MapInfo.
        if (npcType > 0)
        {
            NpcBaseInfo nbi = NpcBaseInfo.GetInfo(npcType);
            if (nbi != null)
            {
                MapInfo mi = MapInfo.GetInfo(q.propMgr.GetPropInt("MapT"));
                if (mi != null)
                    labContent.text += StrInfo.Format("\n委托人：{0}({1})", nbi.GetName(), mi.GetName());
                else
                    labContent.text += StrInfo.Format("\n委托人：{0}", nbi.GetName());
            }
        }

        labTime0.text = string.Empty;
        labTime1.text = string.Empty;
        btnLocation.gameObject.SetActive(!string.IsNullOrEmpty(q.GetLocationMapName()));
        goMon.SetActive(curQuest.propMgr.GetPropInt("Monitor") > 0);
    }

    private void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    private void Update()
    {
    }

    public static void Show(DaldeDor.Quest qSel)
    {
        // Opens the dialog only when at least one current quest is not hidden; otherwise it shows
        // a five-second message.
        bool bShow = false;
        var qs = WorldProxy.instance.mainRole.questMgr.GetCurQuests();
        foreach (var q in qs)
        {
            if (q.info.hide > 0)
                continue;
            bShow = true;
            break;
        }
        if (bShow)
        {
            var d = DlgUtil.ShowDlg("Dlg/DlgLog");
            d.GetComponent<DlgLog>().Show(qs, qSel);
        }
        else
            DlgMsg.Show(StrInfo.GetVal("现在没有什么可以看的内容！"), 5.0f, null);
    }

    /// <summary>
    /// With no quest to preselect, the first visible quest is selected.
    /// </summary>
    public static void Show()
    {
        Show(null);
    }
}
