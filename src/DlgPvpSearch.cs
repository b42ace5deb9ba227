/*
 * Shows the matchmaking screen while the server looks for an opponent. Start tells the server
 * searching has begun, shows a random tip, circles a search icon, and sets the background from the
 * player's arena for the current mode. Pressing cancel tells the server to stop and closes the
 * screen. The FightStart event closes it as well. InitDlg or Show supply the activity id, and only
 * InitDlg sets the mode.
 */
using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpSearch : MonitorBase
{
    public GameObject goSearch;
    public UILabel labTips;
    public UIButton btnCancel;
    public UIButton btnNextTip;
    public UISprite sprBg;
    public UITexture texField;
    public UITexture[] texFieldEx;
    int posIdx = 0;
    int myActivityId = 0;
    int mode = 0;
    /// <summary>
    /// Eight points on the unit circle at 45° steps, starting at the top and going clockwise.
    /// </summary>
    Vector3[] circlePos = new Vector3[]{
        new Vector3(0,1),
        new Vector3(0.707f, 0.707f),
        new Vector3(1,0),
        new Vector3(0.707f, -0.707f),
        new Vector3(0,-1),
        new Vector3(-0.707f, -0.707f),
        new Vector3(-1,0),
        new Vector3(-0.707f, 0.707f)
    };
    /// <summary>
    /// Radius of the icon's circle. For example, point 1 becomes (5.656, 5.656).
    /// </summary>
    float circleR = 8;
    // Use this for initialization
    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(this, "OnBtnCancel"));
        btnNextTip.onClick.Add(new EventDelegate(this, "OnBtnNextTip"));
        OnBtnNextTip();
        // Moves the icon every 0.1 s, so one full circle takes 0.8 s.
        InvokeRepeating("CircleIcon", 0.1f, 0.1f);
        UpdateStateToServer(1);
        MonitorEvent("FightStart");
        RefreshBg();
    }
    void OnFightStart(WorldEvent oneEvent)
    {
        Destroy(gameObject);
    }
    void UpdateStateToServer(int newState)
    {
        // State 1 starts a search and state 0 cancels it. Activity and mode go with each state
        // change.
        JsonData jd = new JsonData();
        jd["state"] = newState;
        jd["activity"] = myActivityId;
        jd["mode"] = mode;
        WorldProxy.instance.SendDataToServer("PvpSearch", jd);
    }

    void OnBtnCancel()
    {
        // Tells the server the search has stopped before the dialog is destroyed.
        UpdateStateToServer(0);
        Destroy(gameObject);
    }
    void OnBtnNextTip()
    {
        TextAsset ta = Resources.Load<TextAsset>("tips");
        // Splits the tips text into lines, dropping empty entries so blank lines and CRLF pairs
        // produce no empty tips.
        string[] strs = ta.text.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
        string tip = strs[MyRandom.Rand(strs.Length)];
        labTips.text = tip;
    }
    void CircleIcon()
    {
        goSearch.transform.localPosition = circleR * circlePos[posIdx];
        // Wraps back to 0 after the eighth point.
        if (++posIdx >= circlePos.Length)
            posIdx = 0;
    }
    void RefreshBg()
    {
        // Mode 1 and 2 read their own arena fields. Any other mode uses the default arenaInfo.
        ArenaInfo myArena = WorldProxy.instance.mainRole.pvpData.arenaInfo;
        if (mode == 1)
            myArena = WorldProxy.instance.mainRole.pvpData.arenaInfo1;
        else if (mode == 2)
            myArena = WorldProxy.instance.mainRole.pvpData.arenaInfo2;
        int sec = myArena.sec;
        int arena = myArena.arena;
        sprBg.spriteName = DlgPvp_PageFight.modeBg[mode];
        // Activity ids of 100 or more override the mode background.
        if (myActivityId >= 100)
            sprBg.spriteName = "battle_base_bg4";
        texField.mainTexture = Resources.Load<Texture2D>("pvp/battle_sports"+arena.ToString());
        // Both extra field textures use the per-mode texture, with mode 0 mapping to
        // "battle_base_texture1".
        texFieldEx[0].mainTexture = Resources.Load<Texture2D>("pvp/battle_base_texture"+(mode+1).ToString());
        texFieldEx[1].mainTexture = texFieldEx[0].mainTexture;
    }
    // Update is called once per frame
    void Update()
    {

    }
    void SetActivityId(int aId)
    {
        myActivityId = aId;
    }
    public static void Show(int activityId)
    {
        GameObject o = DlgUtil.ShowDlg("Dlg/DlgPvpSearch", true);
        o.GetComponent<DlgPvpSearch>().SetActivityId(activityId);
    }
    void InitDlg(JsonData jData)
    {
        int nAcId = 0;
        if (jData != null && jData.Keys.Contains("activityId"))
            nAcId = (int)jData["activityId"];
        if (jData != null && jData.Keys.Contains("mode"))
            mode = (int)jData["mode"];
        SetActivityId(nAcId);
    }
}
