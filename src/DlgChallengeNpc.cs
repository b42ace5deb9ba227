/*
 * Lists defeated NPCs by region. Start builds the region buttons from RegionInfo entries that have
 * NPCs. Picking a region slides the panel left and builds that region's NPC list from the history
 * InitDlg loaded. Incoming Npc_History events update both the stored record and any visible row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LitJson;
using System;

using DaldeDor;

public class DlgChallengeNpc : MonitorBase 
{
    public UIButton btnBack;
	public UIScrollView listItem;
    public UIScrollView listRegion;
	public UILabel labTitle;
	public UILabel labTotal;
    public UIToggle togOnlyChallenge;
    public GameObject posItem;
    int curRegion = 0;
    int mode = 0; // 0表示查看 1表示挑战

    bool bOnlyCanFight = false;

    NpcHistoryMgr mgr;

    /// <summary>
    /// Maps NPC id to its visible row so history updates can refresh just that row. BuildList
    /// clears and refills it.
    /// </summary>
    Dictionary<int, GameObject> items = new Dictionary<int, GameObject>();

    // Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        togOnlyChallenge.onChange.Add(new EventDelegate(OnTog));
        MonitorEvent("Npc_History");
        labTitle.text = StrInfo.GetVal("击败过的Npc列表");
        labTotal.text = string.Empty;

        posItem.transform.localPosition = Vector3.zero;

        // 找到有npc的地区
        GameObject prefab = Resources.Load("dlg/dlgchallengenpcregionitem") as GameObject;
        InfoMgr<RegionInfo>.Traversal(delegate(RegionInfo regInfo) { 
            if(regInfo.listnpc>0){
                GameObject item = Instantiate(prefab, listRegion.transform) as GameObject;
                item.name = "region" + regInfo.id;
                // The new item is already a child, so the first region lands at y -100, the second
                // at -200.
                item.transform.localPosition = new Vector3(0, -listRegion.transform.childCount* 100);
                item.GetComponentInChildren<UILabel>().text = regInfo.GetName();
                item.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapRegion));
            }
        });

        listRegion.ResetPosition();
    }

    void OnBtnBack()
    {
        // A negative x means the NPC list is showing. Back first slides it away and only then
        // closes the dialog.
        if (posItem.transform.localPosition.x < 0)
        {
            TweenPosition.Begin(posItem, 0.2f, Vector3.zero);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void OnTapRegion() {
        // The id is read back from the "region" + id name given in Start.
        curRegion = System.Convert.ToInt32(UIButton.current.name.Substring("region".Length));
        
        // Stops any build in progress so two coroutines never fill the list together.
        StopAllCoroutines();
        StartCoroutine(BuildList());
        TweenPosition.Begin(posItem, 0.2f,new Vector3(-720,0));
    }

    void OnTog() {
        bOnlyCanFight = UIToggle.current.value;

        StopAllCoroutines();
        StartCoroutine(BuildList());
    }

    void OnNpc_History(WorldEvent oneEvent)
    {
        Npc_History data = new Npc_History();
        data.FromJsonData(oneEvent.GetJsonData("data"));
        // Any later BuildList sees the new record even if no row is shown now.
        mgr.ReplaceData(data);
        if (items.ContainsKey(data.id))
        {
            items[data.id].GetComponent<DlgChallengeNpcItem>().SetData(data, mode);
        }
    }

    IEnumerator BuildList()
    {
		NGUITools.DestroyChildren(listItem.transform);
        items.Clear();
		// Destroy runs at end of frame, so this wait keeps old children out of childCount when new
		// rows are placed.
		yield return null;

		int canChallenge = 0;
        GameObject prefab = Resources.Load("dlg/dlgchallengenpcitem") as GameObject;

		foreach (Npc_History his in mgr.table.Values) {
            if (!his.HasFightInfo()) continue;
            try
            {
                // Records with under 1440 minutes of cooldown are left out. When CooldownMinutes
                // throws, the record is logged and skipped rather than ending the build.
                if (his.CooldownMinutes() < 60*24) continue;
            }
            catch (Exception e) {
                Debug.Log("NpcHistory invalid " + his.id+","+e.Message);
                continue;
            }
            
            if (bOnlyCanFight) {
                // 冷却时间过 和 还有剩余普通挑战次数
                if (his.MinutesToNextChallenge() > 0) continue;
            }

            NpcFightInfo info = NpcFightInfo.GetInfo(his.id);
            int mapId = info.map_id;
            if (RegionInfo.GetRegionIdOfMap(mapId) != curRegion) continue;

			GameObject cloneItem = GameObject.Instantiate(prefab, listItem.transform) as GameObject;
            cloneItem.transform.localPosition = new Vector3(0, -listItem.transform.childCount* 100);
            cloneItem.GetComponent<DlgChallengeNpcItem>().SetData(his,mode);
            items.Add(his.id, cloneItem);
			if (his.MinutesToNextChallenge() <= 0)
			{
				canChallenge ++ ;
			}
		}
        listItem.ResetPosition();
		// Shows ready-to-challenge rows over all listed rows, e.g. "2/5".
		labTotal.text = StrInfo.Format("{0}/{1}",canChallenge, items.Count);
    }
    

    // Update is called once per frame
    void Update()
    {
    
    }

    void InitDlg(JsonData json)
    {
        mgr = new NpcHistoryMgr();
        // mgr exists only after this runs, so InitDlg must come before any region tap or history
        // event.
        mgr.FromJsonData(json["data"]);
        if (json.Keys.Contains("mode")) {
            mode = (int)json["mode"];
        }
    }
}
