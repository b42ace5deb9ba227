/*
 * Runs the battle control panel. Start wires the buttons and subscribes to server response events.
 * Each action handler sends a request through WorldProxy.instance.SendDataToServer and locks input
 * with EnableOperate(false). A response handler then unlocks input and either opens the next
 * picker (skill, item or pet) or shows the server's message. While a replay runs
 * (FightMonitor.record set), the action handlers refuse to act and only the close and pause
 * buttons are added. Battle speed is a static 1, 2 or 4 that drives Time.timeScale and is saved in
 * PlayerPrefs outside replays; the weather and ball icons are redrawn from fight and role
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LitJson;
using DaldeDor;
using UnityEngine;

public class UIFight : MonitorBase
{
	/// <summary>
	/// Registers the static instance and starts with input locked, so no action can be sent until
	/// something calls EnableOperate(true).
	/// </summary>
	private void Awake()
	{
		Debug.Log("UIFight awake");
		UIFight.cs = this;
		this.EnableOperate(false);
	}

	private void Start()
	{
		this.btnFight.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnFight)));
		this.btnBag.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnBag)));
		this.btnEscape.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnEscape)));
		this.btnPet.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnPet)));
		this.btnBall.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnBall)));
		this.btnPoison.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnPoison)));
		this.btnReport.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnReport)));
		this.btnSpeed.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnSpeed)));
		this.btnClose.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnCloseRecord)));
		this.btnPause.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnPauseRecord)));
		this.btnChat.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnChat)));
		this.sprWeatherIcon.gameObject.SetActive(false);
		this.RefreshBtnBall();
		base.MonitorEvent("Prop");
		base.MonitorEvent("BtnItemResp");
		base.MonitorEvent("BtnEscapeResp");
		base.MonitorEvent("BtnChangePetResp");
		base.MonitorEvent("BtnFightResp");
		base.MonitorEvent("SelSkillResp");
		// A missing key reads as 0, and the clamp turns it into 1. A stored 3 passes the clamp
		// unchanged; OnBtnSpeed later doubles it to 6 and wraps it to 1.
		UIFight.curSpeed = PlayerPrefs.GetInt("FightSpeed");
		if (UIFight.curSpeed < 1)
		{
			UIFight.curSpeed = 1;
		}
		if (UIFight.curSpeed > 4)
		{
			UIFight.curSpeed = 4;
		}
		this.btnClose.gameObject.SetActive(false);
		this.btnPause.gameObject.SetActive(false);
		if (FightMonitor.record != null)
		{
			this.btnClose.gameObject.SetActive(true);
			this.btnPause.gameObject.SetActive(true);
		}
		// In fight type 2 the ball button is hidden and chat is shown. Outside replays the speed
		// button is also hidden, and the speed is forced to the PvpSpeed constant (default 4)
		// without being clamped or saved.
		if (FightMonitor.cs.fight.fightType == 2)
		{
			this.btnBall.gameObject.SetActive(false);
			this.btnChat.gameObject.SetActive(true);
			if (FightMonitor.record == null)
			{
				this.btnSpeed.gameObject.SetActive(false);
				UIFight.curSpeed = ConstVal.GetVal("PvpSpeed", 4);
			}
		}
		else
		{
			this.btnBall.gameObject.SetActive(true);
			this.btnChat.gameObject.SetActive(false);
		}
		// Must run after the fight type 2 override, because it copies curSpeed into
		// Time.timeScale.
		this.RefreshBtnSpeed();
	}

	private void OnBtnCloseRecord()
	{
		UnityEngine.Object.Destroy(FightMonitor.cs.gameObject);
	}

	private void OnBtnPauseRecord()
	{
		// A time scale below 0.1 counts as paused. Resuming goes through RefreshBtnSpeed, which
		// restores curSpeed and the stop sprite, so one button both pauses and resumes.
		if (Time.timeScale < 0.1f)
		{
			this.RefreshBtnSpeed();
		}
		else
		{
			Time.timeScale = 0f;
			this.sprPause.spriteName = "battle_tv_fight_start";
			this.sprPause.MakePixelPerfect();
		}
	}

	private void OnBtnChat()
	{
	}

	private void RefreshBtnSpeed()
	{
		Time.timeScale = (float)UIFight.curSpeed;
		this.labSpeed.text = StrInfo.Format("速度X{0}", UIFight.curSpeed);
		// Speed 1 lights one indicator, 2 lights two and 4 lights three.
		this.srpSpeed[0].gameObject.SetActive(UIFight.curSpeed >= 1);
		this.srpSpeed[1].gameObject.SetActive(UIFight.curSpeed >= 2);
		this.srpSpeed[2].gameObject.SetActive(UIFight.curSpeed >= 4);
		this.sprPause.spriteName = "battle_tv_fight_stop";
		this.sprPause.MakePixelPerfect();
	}

	private void OnBtnSpeed()
	{
		// Cycles 1→2→4→1, because doubling 4 gives 8, which wraps. The new value is saved only
		// outside replays, so changing replay speed leaves the stored battle speed alone.
		UIFight.curSpeed *= 2;
		if (UIFight.curSpeed > 4)
		{
			UIFight.curSpeed = 1;
		}
		if (FightMonitor.record == null)
		{
			PlayerPrefs.SetInt("FightSpeed", UIFight.curSpeed);
			PlayerPrefs.Save();
		}
		this.RefreshBtnSpeed();
	}

	private void OnBtnReport()
	{
		FightReportBoard.Show();
	}

	private void OnProp(WorldEvent oneEvent)
	{
		this.RefreshBtnBall();
	}

	public void RefreshBtnBall()
	{
		if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null)
		{
			return;
		}
		// An unset last_ball reads as 0 and falls back to id 160001. The sprite is named by the id
		// as text.
		int ballId = WorldProxy.instance.mainRole.propMgr.GetPropInt("last_ball");
		if (ballId == 0)
		{
			ballId = 160001;
		}
		this.sprBall.spriteName = ballId.ToString();
	}

	public void RefreshWeather()
	{
		Debug.Log("UIFight RefreshWeather");
		FightProxy fight = FightMonitor.cs.fight;
		if (fight == null)
		{
			return;
		}
		int weather = fight.GetWeather();
		// Weather is rebuilt only when its value changes. lastWeather starts at 0, so a fight with
		// no weather does nothing on the first call.
		if (weather != this.lastWeather)
		{
			this.lastWeather = weather;
			this.sprWeatherIcon.gameObject.SetActive(weather > 0);
			if (weather > 0)
			{
				// The weather value indexes weatherNames, so weather 1 gives the icon suffix
				// "rain".
				this.sprWeatherIcon.spriteName = "fight_icon_weather_" + UIFight.weatherNames[weather];
			}
			// The previous effect is destroyed first, so at most one weather effect exists at a
			// time.
			if (this.goWeather != null)
			{
				UnityEngine.Object.Destroy(this.goWeather);
				this.goWeather = null;
			}
			if (weather > 0)
			{
				// The prefab path is built from the number, e.g. weather 3 loads
				// Weather/SpriteWeather3, which is then parented under goWeatherParent at unit
				// scale and zero offset.
				this.goWeather = (UnityEngine.Object.Instantiate(Resources.Load("Weather/SpriteWeather" + weather.ToString())) as GameObject);
				this.goWeather.transform.parent = this.goWeatherParent.transform;
				this.goWeather.transform.localScale = Vector3.one;
				this.goWeather.transform.localPosition = Vector3.zero;
			}
		}
	}

	public override void OnDestroy()
	{
		// The static reference is cleared only if it still points here. Time.timeScale is reset to
		// 1 so a chosen speed or a pause does not carry past the panel.
		if (UIFight.cs == this)
		{
			UIFight.cs = null;
		}
		base.OnDestroy();
		Time.timeScale = 1f;
	}

	/// <summary>
	/// btnIdx indexes the current pet's skill list. The skill id is sent with the fight id, own
	/// position, the mega value and z.
	/// </summary>
	public void OnSelSkill(int btnIdx, int megeEvo, int z)
	{
		FightProxy fight = FightMonitor.cs.fight;
		PetData curPet = fight.GetDownFighter(0).curPet;
		int skillId = curPet.skills[btnIdx];
		JsonData jsonData = new JsonData();
		jsonData["fid"] = WorldProxy.instance.curFight.fightId;
		jsonData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		jsonData["sk"] = skillId;
		jsonData["mega"] = megeEvo;
		jsonData["z"] = z;
		// The pvp flag is added only for fight type 2 whose Dual property is 0; every request
		// builder below repeats this test.
		if (fight.fightType == 2 && fight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("OnSelSkill", jsonData);
	}

	public void OnSelSkillResp(WorldEvent oneEvent)
	{
		// A resp of 0 or less is ignored. A positive resp shows the message for 1.5 seconds and
		// reopens skill selection with an empty string.
		if (oneEvent.GetJsonInt("resp") <= 0)
		{
			return;
		}
		DlgFightMsg.Show(StrInfo.GetVal(oneEvent.GetJsonStr("msg")), 1.5f);
		FightSelSkill.Show(string.Empty);
	}

	private void SendActionSkill(int skId)
	{
		FightProxy curFight = WorldProxy.instance.curFight;
		FightAction fightAction = new FightAction();
		// Action 3 carries the skill id and targets the opposing first fighter's position.
		fightAction.action = 3;
		fightAction.skill_id = skId;
		fightAction.target = curFight.GetUpFighter(0).myPos;
		this.SendFightAction(fightAction);
	}

	/// <summary>
	/// Wraps the action's JSON with the fight id (under "fight", not "fid") and own position, then
	/// locks input until the next response.
	/// </summary>
	public void SendFightAction(FightAction act)
	{
		FightProxy curFight = WorldProxy.instance.curFight;
		JsonData jsonData = new JsonData();
		jsonData["fight"] = curFight.fightId;
		jsonData["pos"] = curFight.GetDownFighter(0).myPos;
		jsonData["act"] = act.ToJsonData();
		if (curFight.fightType == 2 && curFight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("FightAction", jsonData);
		this.EnableOperate(false);
	}

	public void OnChangePet(PetData newPet, object param)
	{
		// A null or fainted pet is rejected locally. Otherwise action 1 carries the chosen pet's
		// guid.
		if (newPet == null || newPet.Alive() == false)
		{
			Debug.Log("invalid pet.");
			return;
		}
		string guid = newPet.guid;
		FightAction fightAction = new FightAction();
		fightAction.action = 1;
		fightAction.json["pet"] = guid;
		this.SendFightAction(fightAction);
	}

	/// <summary>
	/// Shared guard for the actions that need a living active pet; on failure it shows a message
	/// for 2 seconds.
	/// </summary>
	private bool CheckPetAlive()
	{
		if (WorldProxy.instance.curFight.GetDownFighter(0).curPet.Alive())
		{
			return true;
		}
		DlgFightMsg.Show(StrInfo.GetVal("现在只能换一只精灵出场"), 2f);
		return false;
	}

	private void OnBtnFight()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3f, null);
			return;
		}
		if (!this.CheckPetAlive())
		{
			return;
		}
		JsonData jsonData = new JsonData();
		jsonData["fid"] = WorldProxy.instance.curFight.fightId;
		jsonData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		if (WorldProxy.instance.curFight.fightType == 2 && WorldProxy.instance.curFight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("OnBtnFight", jsonData);
		this.EnableOperate(false);
	}

	private void OnBtnFightResp(WorldEvent oneEvent)
	{
		// resp 0 means the turn can proceed, and msg is handed to FightSelSkill. Any other value
		// shows msg for curSpeed × 1.5 seconds, e.g. 3 seconds at speed 2. Input is unlocked in
		// both cases.
		if (oneEvent.GetJsonInt("resp") == 0)
		{
			this.EnableOperate(true);
			FightSelSkill.Show(oneEvent.GetJsonStr("msg"));
			return;
		}
		this.EnableOperate(true);
		DlgFightMsg.Show(oneEvent.GetJsonStr("msg"), (float)UIFight.curSpeed * 1.5f);
	}

	private void OnBtnBall()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3f, null);
			return;
		}
		// Balls are offered only in fight type 0.
		if (WorldProxy.instance.curFight.fightType != 0)
		{
			DlgFightMsg.Show(StrInfo.GetFormatVal("不可以捕捉其他训练师的精灵"), 2f);
			return;
		}
		if (!this.CheckPetAlive())
		{
			return;
		}
		int lastBall = WorldProxy.instance.mainRole.propMgr.GetPropInt("last_ball");
		List<ItemData> balls = new List<ItemData>();
		ItemData defaultBall = null;
		int hunt = WorldProxy.instance.curFight.propMgr.GetPropInt("Hunt");
		int enableBallCount = WorldProxy.instance.curFight.propMgr.CountArrayProp("EnableBall");
		// Each ball in stock is tested in turn. With Hunt > 0 only id 160005 passes, with Hunt 0
		// id 160005 is excluded, and a negative Hunt passes all. If EnableBall has entries, only
		// listed ids pass; DisableBall always excludes; id 160013 passes only when EnableBall
		// lists it. Example: Hunt 0 with both lists empty offers every ball except 160005 and
		// 160013.
		foreach (ItemData ball in WorldProxy.instance.mainRole.itemMgr.table.Values)
		{
			if (ball.cnt > 0 && ball.info != null && ball.info.IsBall())
			{
				if (hunt <= 0 || ball.id == 160005)
				{
					if (hunt != 0 || ball.id != 160005)
					{
						if (enableBallCount <= 0 || WorldProxy.instance.curFight.propMgr.ArrayPropContains("EnableBall", ball.id))
						{
							if (!WorldProxy.instance.curFight.propMgr.ArrayPropContains("DisableBall", ball.id))
							{
								if (ball.id != 160013 || WorldProxy.instance.curFight.propMgr.ArrayPropContains("EnableBall", ball.id))
								{
									balls.Add(ball);
									if (lastBall == ball.id)
									{
										// The last used ball is preselected only if it survives
										// the filter; otherwise the default stays null.
										defaultBall = ball;
									}
								}
							}
						}
					}
				}
			}
		}
		if (balls.Count == 0)
		{
			DlgFightMsg.Show(StrInfo.GetFormatVal("没有可用的精灵球！"), 1.5f);
			return;
		}
		DlgFight_UseItem.Show(2, balls, new DelegateOnSetUseItemParam(this.OnUseItemToPet), defaultBall, WorldProxy.instance.curFight.GetDownFighter(0).curPet);
	}

	private void OnBtnPoison()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3f, null);
			return;
		}
		// Items are refused in fight type 2.
		if (WorldProxy.instance.curFight.fightType == 2)
		{
			DlgFightMsg.Show(StrInfo.GetFormatVal("在玩家对战中禁止使用物品"), 1f);
			return;
		}
		if (!this.CheckPetAlive())
		{
			return;
		}
		FightProxy curFight = WorldProxy.instance.curFight;
		JsonData jsonData = new JsonData();
		jsonData["fid"] = WorldProxy.instance.curFight.fightId;
		jsonData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		// quickItem is stored before the request (1 here, 0 for the bag), so OnBtnItemResp can
		// tell which picker mode to open.
		this.quickItem = 1;
		if (curFight.fightType == 2 && curFight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("OnBtnItem", jsonData);
		this.EnableOperate(false);
	}

	private void OnBtnBag()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3f, null);
			return;
		}
		if (!this.CheckPetAlive())
		{
			return;
		}
		FightProxy curFight = WorldProxy.instance.curFight;
		JsonData jsonData = new JsonData();
		jsonData["fid"] = WorldProxy.instance.curFight.fightId;
		jsonData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		this.quickItem = 0;
		if (curFight.fightType == 2 && curFight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("OnBtnItem", jsonData);
		this.EnableOperate(false);
	}

	private void OnBtnItemResp(WorldEvent oneEvent)
	{
		// A positive resp is a refusal with a message. Otherwise the item picker opens with the
		// remembered quickItem mode.
		if (oneEvent.GetJsonInt("resp") > 0)
		{
			this.EnableOperate(true);
			DlgFightMsg.Show(oneEvent.GetJsonStr("msg"), (float)UIFight.curSpeed * 1.5f);
			return;
		}
		DlgFight_SelItem.Show(new DelegateOnSetUseItemParam(this.OnUseItemToPet), this.quickItem);
		this.EnableOperate(true);
	}

	public void OnUseItemToPet(PetData pet, ItemData item, JsonData json)
	{
		Debug.Log(string.Concat(new object[]
		{
			"OnUseItemToPet ",
			item.info.GetName(),
			",json=",
			json
		}));
		// On the first pass json is null. Items whose first name contains "PP" but not "多", and
		// item 223006, detour through the target skill picker. That picker comes back through
		// OnSelTargetSkillBack with json holding "sk", so the re-entry skips this branch.
		if (json == null && ((item.info.GetName(0).Contains("PP") && !item.info.GetName(0).Contains("多")) || item.id == 223006))
		{
			DlgFight_SelItemTargetSk.Show(pet, item, new DelegateOnSetUseItemParam(this.OnSelTargetSkillBack));
			return;
		}
		// Balls are refused whenever fightType is above 0.
		if (item.info.IsBall() && WorldProxy.instance.curFight.fightType > 0)
		{
			DlgFightMsg.Show(StrInfo.GetFormatVal("不可以捕捉其他训练师的精灵"), 2f);
			return;
		}
		// Items whose sub contains "复活" may be used only on a fainted pet, and all other items
		// only on a living one. Both checks are skipped when pet is null.
		if (pet != null && pet.Alive() == false && item.info.sub.Contains("复活") == false)
		{
			DlgFightMsg.Show(StrInfo.GetFormatVal("不能对濒死的精灵使用"), 2f);
			return;
		}
		if (pet != null && pet.Alive() && item.info.sub.Contains("复活"))
		{
			DlgFightMsg.Show(StrInfo.GetFormatVal("不能对活着的精灵使用"), 2f);
			return;
		}
		FightAction fightAction = new FightAction();
		int skID = 0;
		if (json != null)
		{
			skID = (int)json["sk"];
		}
		string targetGuid = string.Empty;
		if (pet != null)
		{
			targetGuid = pet.guid;
		}
		fightAction.SetActionUseItem(item.id, pet, skID);
		// The target is set to 0 after SetActionUseItem has filled in the item, pet and skill id.
		fightAction.target = 0;
		// A confirmation is required when the ConfirmUse+id constant is positive. Only item 160004
		// defaults to 1, so without configuration it is confirmed and every other item is sent at
		// once.
		if (ConstVal.GetVal("ConfirmUse" + item.id, (item.id == 160004) ? 1 : 0) > 0)
		{
			DlgConfirm.Show(StrInfo.Format("确定要使用{0}吗？", ItemInfo.GetInfo(item.id).GetName()), new OnDlgConfirmReturn(this.OnConfirmUseItemAction), fightAction);
			return;
		}
		this.SendFightAction(fightAction);
	}

	private void OnConfirmUseItemAction(object param, int resp)
	{
		// Only resp 0 sends the stored action; any other answer drops it.
		if (resp == 0)
		{
			this.SendFightAction(param as FightAction);
		}
	}

	private void OnSelTargetSkillBack(PetData pet, ItemData item, JsonData json)
	{
		// A null json means the skill picker was cancelled, so nothing is sent.
		if (json == null)
		{
			return;
		}
		this.OnUseItemToPet(pet, item, json);
	}

	private void OnBtnEscape()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3f, null);
			return;
		}
		FightProxy curFight = WorldProxy.instance.curFight;
		// A positive surrender property opens the surrender dialog instead. This check comes
		// before the living-pet check.
		if (curFight.propMgr.GetPropInt("surrender") > 0)
		{
			DlgFightSurrender.Show();
			return;
		}
		if (!this.CheckPetAlive())
		{
			return;
		}
		// In fight type 0, if the opposing pet at position 1 has sg above 0, a confirmation is
		// asked before escaping.
		if (curFight.fightType == 0 && curFight.GetFighterAt(1).curPet.sg > 0)
		{
			DlgConfirm.Show(StrInfo.GetVal("此精灵是闪光精灵，确定要逃走吗?"), new DelegateObjParam(this.OnConfirmEscape), curFight);
		}
		else
		{
			this.DoEscape(curFight);
		}
	}

	private void OnConfirmEscape(object obj)
	{
		this.DoEscape(obj as FightProxy);
	}

	/// <summary>
	/// The pvp test reads the passed fight, but the ids come from WorldProxy.instance.curFight.
	/// </summary>
	private void DoEscape(FightProxy fight)
	{
		JsonData jsonData = new JsonData();
		jsonData["fid"] = WorldProxy.instance.curFight.fightId;
		jsonData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		if (fight.fightType == 2 && fight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("OnBtnEscape", jsonData);
		this.EnableOperate(false);
	}

	private void OnBtnEscapeResp(WorldEvent oneEvent)
	{
		// Only a positive resp is handled here; otherwise nothing happens and input stays locked.
		if (oneEvent.GetJsonInt("resp") > 0)
		{
			this.EnableOperate(true);
			DlgFightMsg.Show(oneEvent.GetJsonStr("msg"), 1.5f);
		}
	}

	/// <summary>
	/// There is no living-pet check, because this is the path for replacing a fainted pet.
	/// EnableOperate calls it automatically in that case.
	/// </summary>
	private void OnBtnPet()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3f, null);
			return;
		}
		FightProxy curFight = WorldProxy.instance.curFight;
		JsonData jsonData = new JsonData();
		jsonData["fid"] = WorldProxy.instance.curFight.fightId;
		jsonData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		if (curFight.fightType == 2 && curFight.propMgr.GetPropInt("Dual") == 0)
		{
			jsonData["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("OnBtnChangePet", jsonData);
		this.EnableOperate(false);
	}

	private void OnBtnChangePetResp(WorldEvent oneEvent)
	{
		// resp 0 opens the pet chooser, whose choice returns through OnChangePet.
		if (oneEvent.GetJsonInt("resp") == 0)
		{
			DlgFight_SelPet.ChoosePet(new DelegateOnChoosePet(this.OnChangePet), null);
			this.EnableOperate(true);
		}
		else
		{
			DlgFightMsg.Show(oneEvent.GetJsonStr("msg"), 1.5f);
			this.EnableOperate(true);
		}
	}

	public void EnableOperate(bool bEnable)
	{
		// goCanNotOperate is the input-blocking overlay. A replay always hides it and returns
		// before any other step.
		bool activeSelf = this.goCanNotOperate.activeSelf;
		if (FightMonitor.record != null)
		{
			this.goCanNotOperate.SetActive(false);
			return;
		}
		this.goCanNotOperate.SetActive(!bEnable);
		if (bEnable)
		{
			// When input unlocks while no pet chooser is open and the own pet is null or fainted,
			// a pet change is requested at once. That request relocks input until its response
			// opens the chooser.
			PetData curPet = WorldProxy.instance.curFight.GetDownFighter(0).curPet;
			if (DlgFight_SelPet.cs == null)
			{
				if (curPet == null || curPet.Alive() == false)
				{
					this.OnBtnPet();
				}
			}
		}
		else
		{
			// Locking closes any open pet chooser and hides the skill picker, so a stale choice
			// can't be made while a request is pending.
			if (DlgFight_SelPet.cs != null)
			{
				DlgFight_SelPet.cs.CloseDlg();
			}
			FightSelSkill.Hide();
		}
	}

	private void Update()
	{
	}

	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/UIFight", true);
	}

	public UIButton btnClose;
	public UIButton btnPause;
	public UISprite sprPause;
	public UISprite[] srpSpeed;
	public UIButton btnChat;
	public UIButton btnFight;
	public UIButton btnBag;
	public UIButton btnEscape;
	public UIButton btnPet;
	public UIButton btnBall;
	public UIButton btnPoison;
	public UIButton btnReport;
	public GameObject goCanNotOperate;
	public UIButton btnSpeed;
	public UILabel labSpeed;
	public UISprite sprWeatherIcon;
	public UISprite sprBall;
	public GameObject goWeatherParent;
	public static UIFight cs = null;
	/// <summary>
	/// Being static, the speed carries over between fights within a session.
	/// </summary>
	private static int curSpeed = 1;
	private GameObject goWeather;
	/// <summary>
	/// The last applied weather value, compared on each refresh so the effect is rebuilt only on
	/// change.
	/// </summary>
	private int lastWeather;
	/// <summary>
	/// Indexed by the weather value; indexes 0 and 5 hold empty names.
	/// </summary>
	private static string[] weatherNames = new string[]
	{
		string.Empty,
		"rain",
		"sunny",
		"hail",
		"sandstorm",
		string.Empty,
		"heavyrain",
		"sunshine",
		"turbulence"
	};
	private int quickItem;
}
