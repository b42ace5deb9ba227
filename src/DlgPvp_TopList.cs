/*
 * Shows the PvP leaderboard. It has a current-season list and the top three of the previous
 * season. Start requests current data every time and last-season data only when the cached copy is
 * missing, empty or from another season. It draws whatever is cached at once. The toplist event
 * then redraws the current list or the last-season rows, depending on its "cur" flag.
 */
using System.IO;

using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvp_TopList : MonitorBase
{
    public UIToggle[] tabs;
    public UILabel labTitle;
    public UILabel[] tabName;
    public UILabel[] labLast3Name;
    public UILabel[] labLast3Cup;
    public UIScrollView list;
    public UIButton btnClose;
    public UIButton btnBg;
    public UIButton btnViewLast;
    public UILabel labDays;
    // Use this for initialization
    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(this, "OnBtnClose"));
        btnViewLast.onClick.Add(new EventDelegate(this, "OnBtnViewLast"));
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].onChange.Add(new EventDelegate(OnTabChange));
            // Each tab is named after its index.
            tabs[i].gameObject.name = i.ToString();
        }
        // Counts the days left in the month including today. For example, the 28th of a 30-day
        // month shows 3.
        labDays.text = StrInfo.Format("{0}天",System.DateTime.DaysInMonth(System.DateTime.Now.Year,System.DateTime.Now.Month)-System.DateTime.Now.Day+1);
        MonitorEvent("toplist");
        // The expected season is the day value of the previous month's last day, since subtracting
        // today's day-of-month lands there.
        if (WorldProxy.instance.toplistLast == null || WorldProxy.instance.toplistLast.roles.Count == 0 || WorldProxy.instance.toplistLast.season != Timer.GetDay(System.DateTime.Now.AddDays(-System.DateTime.Now.Day)))
            WorldProxy.instance.SendDataToServer("PvpLoadToplist", "cur", 0);
        WorldProxy.instance.SendDataToServer("PvpLoadToplist", "cur", 1);
        RefreshToplistCur();
        RefreshToplistLast();
    }
    void OnTabChange()
    {
        // Assumes two tabs. The selected tab's label gets one color tag and the other gets the
        // second tag.
        tabName[0].text = (tabs[0].value ? "[2F596CFF]" : "[FFFFFFFF]") + StrInfo.GetVal("玩家");
        tabName[1].text = (tabs[1].value ? "[2F596CFF]" : "[FFFFFFFF]") + StrInfo.GetVal("公会");
    }
    private void Ontoplist(WorldEvent oneEvent)
    {
        // A nonzero "cur" refers to the current list. Zero refers to last season.
        if (oneEvent.GetJsonInt("cur") != 0)
        {
            RefreshToplistCur();
        }
        else
        {
            RefreshToplistLast();
        }
    }
    private void RefreshToplistLast()
    {
        // Fills exactly three rows. Rows without a matching role, or all rows when there is no
        // data, are cleared.
        for (int i = 0; i < 3; i++)
        {
            if (WorldProxy.instance.toplistLast != null && i < WorldProxy.instance.toplistLast.roles.Count)
            {
                RoleInTopList role = WorldProxy.instance.toplistLast.roles[i];
                labLast3Name[i].text = string.Format("{0}.{1}", role.rank, role.name);
                labLast3Cup[i].text = string.Format("{0}", role.cup);
            }
            else
            {
                labLast3Name[i].text = string.Empty;
                labLast3Cup[i].text = string.Empty;
            }
        }
    }
    void RefreshToplistCur()
    {
        // Without current data the existing list is left as it is.
        if (WorldProxy.instance.toplistCur == null)
            return;
        NGUITools.DestroyChildren(list.transform);
        foreach (var role in WorldProxy.instance.toplistCur.roles)
        {
            PvpToplistItem.Create(list.transform, role);
        }
        list.ResetPosition();
    }
    void OnBtnClose()
    {
        Destroy(gameObject);
    }
    void OnBtnViewLast()
    {
        // Requests last season only when nothing is cached. A stale cached copy is not reloaded
        // here.
        if (WorldProxy.instance.toplistLast == null)
            WorldProxy.instance.SendDataToServer("PvpLoadToplist", "cur", 0);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgPvp_toplist", true);
    }
}
