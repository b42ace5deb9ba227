/*
 * Main PvP screen, kept as a single instance in cs. Start shows only the current page, wires the
 * tabs and back button, reads the main role's pvp data, reports state 1 to the server and listens
 * for "pvp" and "Prop" events. The handlers Onpvp and OnProp match those event names and both call
 * RefreshInfo. OnDestroy reports state 0 and clears cs so that Show can open the screen again.
 */
using UnityEngine;
using DaldeDor;

public class DlgPvp : MonitorBase
{
	public UILabel labLevel, labExp, labGold, labD, lab23;
	public UIButton btnBack;
	public UIToggle[] tabs;
	public GameObject[] pages;
	public static DlgPvp cs;
	public static int svrPvpMode;
	private DaldeDor.RolePvpData pvpData;
	/// <summary>
	/// The visible page, used as an index into both pages and tabs. It starts at 2, the page whose
	/// fight component RefreshInfo refreshes.
	/// </summary>
	private int curPage = 2;

	void Start ()
	{
		for (int i = 0; i < pages.Length; i++) {
			pages [i].SetActive (i == curPage);
		}
		foreach (UIToggle tb in tabs) {
			tb.onChange.Add (new EventDelegate (this.OnTabChange));
		}
		btnBack.onClick.Add (new EventDelegate (this.OnBtnBack));
		pvpData = WorldProxy.instance.mainRole.pvpData;
		RefreshInfo ();
		WorldProxy.instance.SendDataToServer ("PvpMain", "state", 1);
		MonitorEvent ("pvp");
		MonitorEvent ("Prop");
		ResMgr.cs.PlayMusicLoop ();
	}

	void OnProp (WorldEvent oneEvent)
	{
		RefreshInfo ();
	}

	private void OnBoxAward (WorldEvent oneEvent)
	{
		DaldeDor.BoxContent bc = new BoxContent ();
		bc.FromJsonData (oneEvent.json);
		DlgBoxAward.Show (bc);
	}

	private void Onpvp (WorldEvent oneEvent)
	{
		RefreshInfo ();
	}

	override public void OnDestroy ()
	{
		base.OnDestroy ();
		if (cs == this)
			cs = null;
		WorldProxy.instance.SendDataToServer ("PvpMain", "state", 0);
		ResMgr.cs.PlayMusicLoop ();
	}

	public void RefreshInfo ()
	{
		labLevel.text = pvpData.lv.ToString ();
		labExp.text = pvpData.exp.ToString () + "/" + PvpExpInfo.GetLevelUpExp (pvpData.lv).ToString ();
		labGold.text = StrInfo.GetNumberString (WorldProxy.instance.mainRole.itemMgr.GetItemCount (990019));
		lab23.text = StrInfo.GetNumberString (WorldProxy.instance.mainRole.itemMgr.GetItemCount (990023));
		labD.text = StrInfo.GetNumberString (WorldProxy.instance.mainRole.itemMgr.BP);		//得到背包bp数

		// Page 2 must carry DlgPvp_PageFight; it is refreshed even while hidden.
		DlgPvp_PageFight pfight = pages [2].GetComponent<DlgPvp_PageFight> ();
		pfight.Refresh ();
	}

	void OnBtnBack ()
	{
		Destroy (gameObject);
	}

	void OnTabChange ()
	{
		if (UIToggle.current.value) {
			// A toggle's GameObject name is its page number, so tabs must be named "0", "1" and so
			// on to match pages.
			int idx = System.Convert.ToInt32 (UIToggle.current.name);
			if (idx != curPage) {
				pages [curPage].SetActive (false);
				curPage = idx;
				pages [curPage].SetActive (true);
			}
		}
	}

	private void InitDlg (LitJson.JsonData json)
	{
		if (json != null && json.Keys.Contains ("param") && json ["param"].IsString) {
			// The param packs mode and page: "23" gives curMode 2 and, after 0.2 s, calls
			// SetPageTo3. Only pages 0 to 3 have a handler.
			int newPage = System.Convert.ToInt32 ((string)json ["param"]);
			Debug.Log ("newPage=" + newPage);
			DlgPvp_PageFight.curMode = newPage / 10;
			Invoke ("SetPageTo" + newPage % 10, 0.2f);
		}
	}

	private void SetPageTo3 ()
	{
		tabs [3].Set (true, true);
	}

	private void SetPageTo2 ()
	{
		tabs [2].Set (true, true);
	}

	private void SetPageTo0 ()
	{
		tabs [0].Set (true, true);
	}

	private void SetPageTo1 ()
	{
		tabs [1].Set (true, true);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public static void Show ()
	{
		// Repeated calls do nothing while a DlgPvp is alive.
		if (null != DlgPvp.cs)
			return;
		DlgPvp.cs = DlgUtil.ShowDlg ("Dlg/DlgPvp", true).GetComponent<DlgPvp> ();
	}

	public static string modeDesc = string.Empty;
}
