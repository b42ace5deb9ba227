/*
 * Shows the PvP result screen after a fight. Show creates the dialog and sets fight and jsonRes,
 * and Start depends on both. jsonRes holds one result object per fight side, keyed by the side
 * number as text. The monitored side fills the left portrait, name, defeat markers and every
 * award. The enemy side sets only its portrait, name and win sprite. Closing the dialog, by button
 * or timer, reports to the server unless a replay record is present.
 */
using LitJson;
using DaldeDor;
using UnityEngine;

public class DlgPvp_Res : MonoBehaviour {

	public UIButton btnBack;
	public GameObject[] goLihuiParent;
	public UISprite sprBg;
	public UIScrollView listAward;
	public UIGrid grid;
	public UISprite[] sprWinLose;
	public GameObject[] stars0;
	public GameObject[] stars1;
	public UILabel[] labName;
	/// <summary>
	/// Indexed by a side's win value, which must be 0, 1 or 2.
	/// </summary>
	static string[] pvpResSpr = new string[]{ "chest_fightgrade_lose", "chest_fightgrade_win", "chest_fightgrade_draw" };

	FightProxy fight;
	JsonData jsonRes;

	void Start() {
		// The background follows the fight's mode, but an activity value of 100 or more replaces
		// it with battle_base_bg4.
		sprBg.spriteName = DlgPvp_PageFight.modeBg[fight.propMgr.GetPropInt("mode")];
		Debug.Log("fightActivity=" + fight.propMgr.GetPropInt("activity"));
		if(fight.propMgr.GetPropInt("activity") >= 100) {
			sprBg.spriteName = "battle_base_bg4";
		}
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));

		// Each side is looked up by its number turned to text, so side 0 reads jsonRes["0"].
		JsonData res = jsonRes[fight.monitorFightSide.ToString()];
		JsonData resEnemy = jsonRes[fight.enemyFightSide.ToString()];

		RoleLihuiInDlg lihuiSelf = RoleLihuiInDlg.Create(goLihuiParent[0].transform, 0.6667f*Vector3.one, new Vector3(20, -20));
		RoleLihuiData lh = fight.personList[fight.monitorFightSide].lihui;
		// Portrait data from the result, when present, replaces the one in the fight's person
		// list.
		if(res.Keys.Contains("lihui")) {
			lh = new RoleLihuiData();
			lh.FromJsonData(res["lihui"]);
		}
		lihuiSelf.SetLihuiData(lh, false);

		// The negative x scale mirrors the enemy portrait horizontally.
		RoleLihuiInDlg lihuiEnemy = RoleLihuiInDlg.Create(goLihuiParent[1].transform, new Vector3(-0.6667f, 0.6667f), new Vector3(-20, -20));
		// The person list is indexed with 1 - monitorFightSide here, while the fighters below use
		// enemyFightSide.
		RoleLihuiData lhEnemy = fight.personList[1-fight.monitorFightSide].lihui;
		if(resEnemy.Keys.Contains("lihui")) {
			lhEnemy = new RoleLihuiData();
			lhEnemy.FromJsonData(resEnemy["lihui"]);
		}
		lihuiEnemy.SetLihuiData(lhEnemy, false);

		labName[0].text = fight.personList[fight.monitorFightSide].id.name;
		labName[1].text = fight.personList[1-fight.monitorFightSide].id.name;
		if(res.Keys.Contains("rolename")) {
			labName[0].text = (string)res["rolename"];
		}
		if(resEnemy.Keys.Contains("rolename")) {
			labName[1].text = (string)resEnemy["rolename"];
		}

		// Checks six team positions per side. A marker shows for a pet that exists and is not
		// alive. stars1 belong to the monitored side and stars0 to the enemy.
		for(int i = 0; i < 6; ++i) {
			PetData p = fight.fighters[fight.monitorFightSide].team.GetByIdx(i);
			stars1[i].SetActive(p != null && !p.Alive());
			p = fight.fighters[fight.enemyFightSide].team.GetByIdx(i);
			stars0[i].SetActive(p != null && !p.Alive());
		}

		sprWinLose[0].spriteName = pvpResSpr[(int)res["win"]];
		sprWinLose[1].spriteName = pvpResSpr[(int)resEnemy["win"]];

		// Each award appears only when its key is present and its value counts. Boxes must be
		// above 0, while cups, bp and exp only need to be non-zero, so a cup loss is listed too.
		if(res.Keys.Contains("box") && (int)res["box"] > 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			// The second argument is the mode whose slots are checked for room: 0 for box, 1 for
			// box1, 2 for box2.
			award.SetAwardBox((int)res["box"], 0);
		}
		if(res.Keys.Contains("box1") && (int)res["box1"] > 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardBox((int)res["box1"], 1);
		}
		if(res.Keys.Contains("box2") && (int)res["box2"] > 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardBox((int)res["box2"], 2);
		}

		if(res.Keys.Contains("cup") && (int)res["cup"] != 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCup((int)res["cup"], 0);
		}
		if(res.Keys.Contains("cup1") && (int)res["cup1"] != 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCup((int)res["cup1"], 1);
		}
		if(res.Keys.Contains("cup2") && (int)res["cup2"] != 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCup((int)res["cup2"], 2);
		}

		if(res.Keys.Contains("bp") && (int)res["bp"] != 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardBP((int)res["bp"]);
		}

		if(res.Keys.Contains("exp") && (int)res["exp"] != 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardExp((int)res["exp"]);
		}

		// Currency awards need both the id key and the count key. The count is then shown whatever
		// its value.
		if(res.Keys.Contains("currency") && res.Keys.Contains("currencyCnt")) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCurrency((int)res["currency"], (int)res["currencyCnt"]);
		}
		if(res.Keys.Contains("currency1") && res.Keys.Contains("currency1Cnt")) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCurrency((int)res["currency1"], (int)res["currency1Cnt"]);
		}
		if(res.Keys.Contains("currency2") && res.Keys.Contains("currency2Cnt")) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCurrency((int)res["currency2"], (int)res["currency2Cnt"]);
		}

		if(res.Keys.Contains("item") && (int)res["item"] > 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			string itemLab = string.Empty;
			// The item title is optional and defaults to empty.
			if(res.Keys.Contains("itemlab")) {
				itemLab = (string)res["itemlab"];
			}
			award.SetAwardItem((int)res["item"], (int)res["itemcnt"], itemLab);
		}

		if(res.Keys.Contains("item1") && (int)res["item1"] > 0) {
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			string itemLab = string.Empty;
			if(res.Keys.Contains("item1lab")) {
				itemLab = (string)res["item1lab"];
			}
			award.SetAwardItem((int)res["item1"], (int)res["item1cnt"], itemLab);
		}

		listAward.ResetPosition();

		// When a replay record is present, the award list is hidden and the dialog closes itself
		// after 3 seconds. A Duration in jsonRes replaces that delay in either case, and a value
		// of 0 or less keeps the dialog open until Back is pressed.
		int duration = 0;
		if(FightMonitor.record != null) {
			listAward.gameObject.SetActive(false);
			duration = 3;
		}
		if(jsonRes.Keys.Contains("Duration")) {
			duration = (int)jsonRes["Duration"];
		}
		if(duration > 0) {
			Destroy(gameObject, duration);	
		}
	}

	void OnBtnBack() {
		Destroy(gameObject);
	}

	void OnDestroy() {
		// Replays send nothing. A live result reports PvpResDone, or the message name given in
		// RepOnClose.
		if(FightMonitor.record == null) {
			string rep = "PvpResDone";
			if(jsonRes.Keys.Contains("RepOnClose")) {
				rep = (string)jsonRes["RepOnClose"];
			}
			WorldProxy.instance.SendDataToServer(rep, "t", Timer.TimestampNow());
		}
	}

	void Update () {
	}

	/// <summary>
	/// The fields are set right after ShowDlg returns, before the new dialog's Start runs and reads
	/// them.
	/// </summary>
	public static void Show(FightProxy fight, JsonData jsonRes) {
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvp_Res");
		DlgPvp_Res dlg = go.GetComponent<DlgPvp_Res>();
		dlg.fight = fight;
		dlg.jsonRes = jsonRes;
	}
}
