/*
 * Runs the fight page of the PvP dialog. Start wires every button, and Refresh then redraws the
 * cup, star progress, arena background and fight button for the mode held in the static curMode.
 * The two arrow buttons cycle curMode through 0, 1 and 2 and call Refresh. Other dialogs read
 * curMode and modeBg, so the selected mode outlives this component. A repeating one-second timer
 * calls RefreshBoxTime, which updates the special box countdown, the task button sprite and the
 * box slots. Player actions are sent to the server as requests, and the only state changed locally
 * is a default team.
 */
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgPvp_PageFight : MonoBehaviour {

	public UISprite sprSection;
	public UIPanel panelHeadIcon;
	public UILabel labCup;
	public UISprite sprCup;
	public UILabel labName;
	public UILabel labGuild;
	public UILabel labProg;
	public UIProgressBar barProg;
	public UISprite sprCrown;
	public UILabel labSpecBoxWaitTime;
	public UIButton btnFight;
	public UIButton btnTask;
	public UIButton btnSpecBox;
	public UIButton btnToplist;
	public UIButton btnMyVideo;
	public UIButton btnVideo;
	public UIButton btnRule;
	public UIButton btnField;
	public UISprite sprBg;
	public UITexture texField;
	public UITexture[] texFieldEx;
	public UITexture texField4_1;
	public UITexture texBg5;
	public GameObject goSlots;
	public UIButton btnBoxDay;
	public UIButton btnBoxMonth;

	public UIButton btnModeLeft;
	public UIButton btnModeRight;

	public UILabel labBtnFight;
	public UISprite sprBtnFight;

	public UILabel labMode;

	RolePvpData pvpData;
	/// <summary>
	/// Four slots are created in Start. RefreshSlot skips any entry that is still null.
	/// </summary>
	DlgPvp_BoxSlot[] boxSlots = new DlgPvp_BoxSlot[4];

	/// <summary>
	/// Fight button tint per mode, indexed by curMode, so it needs one entry for each of the three
	/// modes.
	/// </summary>
	Color32[] crBtns = new Color32[] {
		new Color32(255, 0, 0, 255),
		new Color32( 0, 215, 255, 255),
		new Color32(255, 198,  71, 255),
	};

	/// <summary>
	/// Static, so the chosen mode survives closing this page and can be read by DlgPvp_Record.
	/// Valid values are 0 to 2, matching the three entries in crBtns, modeName and modeBg.
	/// </summary>
	public static int curMode = 0;
	/// <summary>
	/// Display text for the fight button, one entry per mode index.
	/// </summary>
	public static string[] modeName = new string[] {
		"常规联赛",    
		"分级天梯(OU)",
		"分级天梯(AG)",
	};

	/// <summary>
	/// Background sprite per mode. DlgPvp_Res also indexes this array with the fight's mode
	/// property.
	/// </summary>
	public static string[] modeBg = new string[] {
		"battle_base_bg1",
		"battle_base_bg2",
		"battle_base_bg3",
	};

	void Start() {
		pvpData = WorldProxy.instance.mainRole.pvpData;
		btnFight.onClick.Add(new EventDelegate(OnBtnFight));
		btnSpecBox.onClick.Add(new EventDelegate(OnTapSpecBox));
		btnToplist.onClick.Add(new EventDelegate(OnBtnToplist));
		btnMyVideo.onClick.Add(new EventDelegate(OnBtnMyVideo));
		btnVideo.onClick.Add(new EventDelegate(OnBtnVideo));
		btnTask.onClick.Add(new EventDelegate(OnBtnTask));
		texField.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapArena));
		btnRule.onClick.Add(new EventDelegate(OnBtnRule));

		btnBoxDay.onClick.Add(new EventDelegate(OnBtnDay));
		btnBoxMonth.onClick.Add(new EventDelegate(OnBtnMonth));

		// The left arrow steps down through the modes and wraps, so mode 0 goes to 2. The right
		// arrow wraps 2 back to 0.
		btnModeLeft.onClick.Add(new EventDelegate(()=>{
			--curMode;
			if(curMode < 0) {
				curMode = 2;
			}
			Refresh();
		}));
		btnModeRight.onClick.Add(new EventDelegate(()=>{
			++curMode;
			if(curMode > 2) {
				curMode = 0;
			}
			Refresh();
		}));
		labMode.gameObject.active = false;

		// The first tick comes after one second and then every second, keeping the countdown and
		// slots current while the page exists.
		InvokeRepeating("RefreshBoxTime", 1f, 1f);
		for(int i = 0; i < 4; ++i) {
			// Slots sit under goSlots at x = -240, -80, 80 and 240, and each gets its index.
			boxSlots[i] = DlgPvp_BoxSlot.Create(goSlots.transform, new Vector3(-240 + 160*i, 0), i);
		}
		RefreshSlot();

		RoleLihuiData lh = WorldProxy.instance.mainRole.lihui;
		RoleLihuiInDlg.CreateHeadIcon(panelHeadIcon.transform, WorldProxy.instance.mainRole.visual.sex, lh);
	}

	void RefreshBtnFight() {
		sprBtnFight.color = crBtns[curMode];
		labBtnFight.text = modeName[curMode];
		// The daily and monthly box buttons show only in mode 0, and only while the matching role
		// property is positive.
		btnBoxDay.gameObject.SetActive(curMode == 0 && WorldProxy.instance.mainRole.propMgr.GetPropInt("PvpBoxDay") > 0);
		btnBoxMonth.gameObject.SetActive(curMode == 0 && WorldProxy.instance.mainRole.propMgr.GetPropInt("PvpBoxMonth") > 0);

		// The mode description shows only for modes 1 and 2, and only when the server's current
		// mode equals the selected one.
		labMode.gameObject.active = (curMode > 0 && curMode == DlgPvp.svrPvpMode);
		labMode.text = DlgPvp.modeDesc;

		Debug.Log("mode =" + DlgPvp.svrPvpMode + "," + DlgPvp.modeDesc);
	}

	void OnBtnDay() {
		// The button hides at once without waiting for a reply. RefreshBtnFight shows it again
		// only if PvpBoxDay is still positive.
		WorldProxy.instance.SendDataToServer("OnBtnPvpBoxDay", "t", Timer.TimestampNow());
		btnBoxDay.gameObject.SetActive(false);
	}

	void OnBtnMonth() {
		WorldProxy.instance.SendDataToServer("OnBtnPvpBoxMonth", "t", Timer.TimestampNow());
		btnBoxMonth.gameObject.SetActive(false);
	}

	void OnBtnRule() {
		// Mode 0 uses the base rule key. Other modes append the mode number, so mode 2 opens
		// pvp_rule2.
		if(curMode == 0) {
			DlgIntro.Show("竞技场规则", "pvp_rule");
		} else {
			DlgIntro.Show("竞技场规则" + curMode, "pvp_rule" + curMode);
		}
	}

	void OnTapArena() {
		DlgPvpRule.Show(curMode);
	}

	void OnBtnTask() {
		DlgPvp_Quest.Show();
	}

	void OnBtnMyVideo() {
		DlgPvp_Record.Show();
	}

	void OnBtnVideo() {
		DlgPvp_TV.Show(0);
	}

	void OnBtnToplist() {
		// Mode 0 opens the local toplist dialog. Modes 1 and 2 ask the server for the table Pvp1
		// or Pvp2.
		if(curMode == 0) {
			DlgPvp_TopList.Show();
		} else {
			JsonData ud = new JsonData();
			ud["tname"] = "Pvp" + curMode;
			WorldProxy.instance.SendDataToServer("ShowToplist", ud);
		}
	}

	void OnTapSpecBox() {
		RoleProxy role = WorldProxy.instance.mainRole;
		if(role.pvpData.CanOpenSpecBox()) {
			WorldProxy.instance.SendDataToServer("PvpOpenSpecBox", "t", Timer.TimestampNow());
		}
	}

	void OnBtnFight() {
		// A team number below 1 is replaced by team 1, both locally and on the server, before the
		// team lookup.
		if(WorldProxy.instance.mainRole.pvpData.team < 1) {
			WorldProxy.instance.mainRole.pvpData.team = 1;
			WorldProxy.instance.SendDataToServer("PvpSetTeam", "team", 1);
		}
		Team team = WorldProxy.instance.mainRole.teamMgr.FindById(WorldProxy.instance.mainRole.pvpData.team);
		// An empty team shows a message for 5 and stops, so no search request is sent.
		if(team.pets.Count == 0) {
			DlgMsg.Show(StrInfo.GetFormatVal("请先设置出战队伍！"), 5);
			return;
		}
		JsonData ud = new JsonData();
		ud["mode"] = curMode;
		// The search carries the server timestamp, while the box requests above send
		// Timer.TimestampNow.
		ud["t"] = Timer.SvrTimestampNow();
		WorldProxy.instance.SendDataToServer("OnBtnPvpSearch", ud);
	}

	void Update () {
	
	}

	public void RefreshSlot() {
		for(int i = 0; i < boxSlots.Length; ++i) {
			if(boxSlots[i] != null) {
				boxSlots[i].Refresh();
			}
		}
	}

	/// <summary>
	/// Called every second and from Refresh. The progress bar's parent shows only once the special
	/// box wait is over, and the countdown's parent shows only while seconds remain.
	/// </summary>
	public void RefreshBoxTime() {
		RoleProxy role = WorldProxy.instance.mainRole;
		int waitSecs = role.pvpData.SecondsToSpecBox();
		barProg.transform.parent.gameObject.SetActive(waitSecs <= 0);
		labSpecBoxWaitTime.transform.parent.gameObject.SetActive(waitSecs > 0);
		labSpecBoxWaitTime.text = Timer.Seconds2String(waitSecs, 2);
		RoleToday today = WorldProxy.instance.mainRole.today;
		int times = today.GetTimes("dg_times");
		int ts = today.GetTimes("dg_ts");
		// timePass is how far ts + 14400 lies ahead of the server time. For example, ts 1000 and a
		// server time of 15500 give -100.
		int timePass = ts + 14400 - Timer.SvrTimestampNow();
		// The highlighted task sprite is used when any quest is done, when dg_times is 0, or when
		// dg_times is below 3 and timePass has reached 0 or less.
		if(role.pvpQuestMgr.HasQuestDone() || times == 0 ||
		   (times < 3 && timePass <= 0)) {
			btnTask.normalSprite = "battle_chest_base_accomplish";
		} else {
			btnTask.normalSprite = "battle_chest_base";
		}
		RefreshSlot();
	}

	public void Refresh() {
		RoleProxy role = WorldProxy.instance.mainRole;
		labName.text = role.id.name;
		labGuild.text = string.Empty;
		sprCrown.spriteName = string.Empty;

		// Mode 0 shows cup with the plain cup sprite and no crown. Modes 1 and 2 show cup1 or
		// cup2, a crown from DlgToplist, and sprite battle_icon_cup1 or battle_icon_cup2.
		string cup = StrInfo.GetNumberString(role.pvpData.cup);
		string spr = "battle_icon_cup";
		if(curMode > 0) {
			if(curMode == 1) {
				cup = StrInfo.GetNumberString(role.pvpData.cup1);
				sprCrown.spriteName = DlgToplist.GetCrownOU(role.id.serial, role.pvpData.cup1);
			} else if(curMode == 2) {
				cup = StrInfo.GetNumberString(role.pvpData.cup2);
				sprCrown.spriteName = DlgToplist.GetCrownAG(role.id.serial, role.pvpData.cup2);
			}
			spr = "battle_icon_cup" + curMode;
		}
		labCup.text = cup;
		sprCup.spriteName = spr;

		// Stars needed for the box: 20 unless the constant table gives another value.
		int needStarCnt = ConstVal.GetVal("pvp_box_star", 20);

		// The label caps the star count at the need, but the bar is given the raw ratio. For
		// example, 25 stars of 20 show 20/20 and a value of 1.25.
		labProg.text = string.Format("{0}/{1}", Mathf.Min(needStarCnt, role.pvpData.star), needStarCnt);
		barProg.value = (role.pvpData.star * 1.0f / needStarCnt);

		// Order used here: box time first, then the background, then the fight button, which also
		// sets the mode label.
		RefreshBoxTime();
		RefreshBg();
		RefreshBtnFight();
	}

	public void RefreshBg() {
		// Picks arenaInfo, arenaInfo1 or arenaInfo2 by mode. Its arena and section values name the
		// textures and sprite below.
		ArenaInfo info = WorldProxy.instance.mainRole.pvpData.arenaInfo;
		if(curMode == 1) {
			info = WorldProxy.instance.mainRole.pvpData.arenaInfo1;
		} else if(curMode == 2) {
			info = WorldProxy.instance.mainRole.pvpData.arenaInfo2;
		}

		int sec = info.sec;
		int arenaId = info.arena;

		sprBg.spriteName = modeBg[curMode];
		// Loaded from Resources by name. For example, arena 3 loads pvp/battle_sports3, and
		// section 2 then gives sprite battle_sports3_2.
		texField.mainTexture = Resources.Load("pvp/battle_sports" + arenaId) as Texture2D;

		// Both extra field textures share one texture per mode: battle_base_texture1 for mode 0,
		// up to battle_base_texture3 for mode 2.
		texFieldEx[0].mainTexture = Resources.Load("pvp/battle_base_texture" + (curMode + 1)) as Texture2D;
		texFieldEx[1].mainTexture = texFieldEx[0].mainTexture;

		// These two textures are cleared on every refresh.
		texField4_1.mainTexture = null;
		texBg5.mainTexture = null;

		sprSection.spriteName = "battle_sports" + arenaId + "_" + sec;
	}

}
