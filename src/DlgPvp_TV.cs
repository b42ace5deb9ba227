/*
 * Shows the fight-record viewer. It covers either one arena of a mode, stepped through arenas 1 to
 * 5 with the arrows, or one activity. ShowRecordList uses the records cached on WorldProxy when
 * they are fresh. Otherwise it asks the server, and the RecordList event triggers BuildRecordList,
 * which rebuilds one item per frame from the cache. The static cs points at the live instance.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvp_TV : MonitorBase
{
    /// <summary>
    /// Cleared in OnDestroy only if it still points to this instance, so destroying an older copy
    /// does not clear a newer one.
    /// </summary>
    public static DlgPvp_TV cs = null;
    public UIScrollView list;
    public UIButton btnClose;
    public UIButton btnBg;
    public UILabel labTitle;

    public UIButton btnLeft;
    public UIButton btnRight;
    public int mode = 0;
    public int curActivity = 0;
    /// <summary>
    /// Arena index within the mode, kept between 1 and 5 by the arrow buttons.
    /// </summary>
    public int curArena = 1;

    List<FightRecord> recordList;
    Coroutine buildRoutine;
    /// <summary>
    /// Static and shared between arena and activity lookups. Any request in the last 30 units lets
    /// later opens use the cache.
    /// </summary>
    private static int tsLastOpen = 0;
    // Use this for initialization
    void Start()
    {
        cs = this;
        btnBg.onClick.Add(new EventDelegate(this, "OnBtnClose"));
        btnClose.onClick.Add(new EventDelegate(this, "OnBtnClose"));
        btnLeft.onClick.Add(new EventDelegate(this, "OnBtnLeft"));
        btnRight.onClick.Add(new EventDelegate(this, "OnBtnRight"));

        MonitorEvent("RecordList");
        if (mode == 0)
            mode = DlgPvp_PageFight.curMode;
        ShowRecordList();
    }
    public override void OnDestroy()
    {
        if (cs == this)
            cs = null;
        base.OnDestroy();
    }
    void ShowRecordList()
    {
        if (curActivity == 0)
        {
            // Cache key for this mode's arena. The title uses a different id, mode*20 +
            // curArena*3. For example, mode 1 arena 2 uses key 22 and title id 27.
            int arenaKey = mode * 20 + curArena;
            labTitle.text = ArenaInfo.GetInfo(mode*20+curArena*3).GetArenaName();
            NGUITools.DestroyChildren(list.transform);
            // Asks the server again when there is no cached list, the list is empty, or more than
            // 30 have passed since the last request. Otherwise it builds straight from the cache.
            if (!WorldProxy.instance.arenaRecordList.ContainsKey(arenaKey) || WorldProxy.instance.arenaRecordList[arenaKey].Count == 0 || Timer.TimestampNow() - tsLastOpen > 30)
            {
                tsLastOpen = Timer.TimestampNow();
                JsonData jd = new JsonData();
                jd["mode"] = mode;
                jd["arena"] = curArena;
                WorldProxy.instance.SendDataToServer("PvpLoadRecord", jd);
            }
            else
                OnRecordList(null);
        }
        else
        {
            // Activity records have no arena to step through, so the arrows are hidden.
            btnLeft.gameObject.SetActive(false);
            btnRight.gameObject.SetActive(false);
            PvpActivityInfo info = PvpActivityInfo.GetInfo(curActivity);
            if (info != null)
            {
                labTitle.text = info.GetName();
            }
            NGUITools.DestroyChildren(list.transform);
            if (!WorldProxy.instance.activityRecordList.ContainsKey(curActivity) || WorldProxy.instance.activityRecordList[curActivity].Count == 0 || Timer.TimestampNow() - tsLastOpen > 30)
            {
                tsLastOpen = Timer.TimestampNow();
                WorldProxy.instance.SendDataToServer("ActivityLoadRecord", "act", curActivity);
            }
            else
                OnRecordList(null);
        }
    }
    void OnBtnLeft()
    {
        // Wraps from arena 1 back to 5. OnBtnRight wraps from 5 to 1.
        if (curArena > 1)
            curArena--;
        else
            curArena = 5;
        ShowRecordList();
    }
    void OnBtnRight()
    {
        if (curArena < 5)
            curArena++;
        else
            curArena = 1;
        ShowRecordList();
    }
    void OnRecordList(WorldEvent oneEvent)
    {
        // Stops any build still running so two builds don't interleave and fill the list twice.
        if (buildRoutine != null)
            StopCoroutine(buildRoutine);
        buildRoutine = StartCoroutine(BuildRecordList());
    }
    IEnumerator BuildRecordList()
    {
        NGUITools.DestroyChildren(list.transform);
        // Waits one frame after clearing before new items are added.
        yield return null;
        if (curActivity == 0)
        {
            int arenaKey = mode * 20 + curArena;
            if (WorldProxy.instance.arenaRecordList.ContainsKey(arenaKey))
                recordList = WorldProxy.instance.arenaRecordList[arenaKey];
            else
                recordList = null;
        }
        else
        {
            if (WorldProxy.instance.activityRecordList.ContainsKey(curActivity))
                recordList = WorldProxy.instance.activityRecordList[curActivity];
            else
                recordList = null;
        }

        if (recordList != null)
        {
            int idx = 0;
            foreach (var fr in recordList)
            {
                // Items are spaced 328 apart starting at y = 280. For example, idx 2 sits at -376.
                FightRecordItem item = FightRecordItem.Create(list.transform, new Vector3(0, 280 - idx * 328), fr);
                idx++;
                yield return null;
            }
            // Reset happens only once every item exists, so the scroll bounds cover the whole
            // list.
            list.ResetPosition();
        }
    }
    void OnBtnClose()
    {
        Destroy(gameObject);
    }
    // Update is called once per frame
    void Update()
    {

    }
    void InitDlg(JsonData json)
    {
        if (json != null)
        {
            if (json.Keys.Contains("activity"))
                curActivity = (int)json["activity"];
            if (json.Keys.Contains("title"))
                labTitle.text = DaldeDor.StrInfo.GetVal((string)json["title"]);
            if (json.Keys.Contains("mode"))
                mode = (int)json["mode"];
            if (json.Keys.Contains("records"))
            {
                recordList = GenericJsonable<FightRecord>.Json2Arr(json["records"]);
            }
        }
    }
    public static void Show(int activity = 0)
    {
        GameObject o = DlgUtil.ShowDlg("Dlg/DlgPvp_TV", true);
        o.GetComponent<DlgPvp_TV>().curActivity = activity;
    }
}
