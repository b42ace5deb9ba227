/*
 * Runs the pre-fight step in which the player either sets the order of their own pets or picks
 * enemy pets to ban, as chosen by the fight's orderMode property. Show hands in the FightProxy.
 * Start reads labels, limits and the deadline from fight.propMgr, builds both portraits and team
 * views, and wires every index button. Taps toggle indices in orderList, and a submit button
 * appears once orderList holds exactly OrderMax entries. A 0.2 s repeating timer submits
 * automatically at the deadline. Submitting sends PvpOrderPets and hides labOrder or labBan, which
 * both the tap handlers and the timer then read as already submitted.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgPvp_OrderPets : MonoBehaviour
{
	public PrefabPvpTeam team1;
	public PrefabPvpTeam team0;
	public UISprite sprBg;
	public GameObject[] container;
	public UILabel[] labName;
	public UIButton btnOK;
	public UIButton btnBan;
	public UIButton[] petIdxs;
	public UIButton[] banIdxs;
	public UIButton[] banDetail;
	public UIButton[] orderDetail;
	public UILabel labTime;
	public UILabel labTime1;
	public UILabel labOrder;
	public UILabel labBan;
	public UILabel labCnt;
	public UILabel labBanCnt;
	public GameObject[] containers;
	
	FightProxy fight;
	/// <summary>
	/// 0 means ordering own pets (containers[0]); 1 means banning enemy pets (containers[1]).
	/// </summary>
	int orderOrBan = 0;

	/// <summary>
	/// Indices chosen so far, in tap order. It holds own pet indices when ordering and enemy pet
	/// indices when banning.
	/// </summary>
	System.Collections.Generic.List<int> orderList = new System.Collections.Generic.List<int>();
	// Use this for initialization
	void Start ()
	{
		
		sprBg.spriteName = DlgPvp_PageFight.modeBg[fight.propMgr.GetPropInt("mode")];

		bool activity = fight.propMgr.GetPropInt("activity") >= 100;
		bool showInfo = fight.propMgr.GetPropInt("DisableInfoOnOrder") == 0;
		
		if(activity)
		{
			// An activity value of 100 or more replaces the mode background.
			sprBg.spriteName = "battle_base_bg4";
		}
		

		RoleLihuiInDlg lihui = RoleLihuiInDlg.Create(container[0].transform,0.64f * Vector3.one,Vector3.zero);
		lihui.SetLihuiData(fight.personList[fight.monitorFightSide].lihui,false);
		// The negative x scale mirrors the opponent's portrait so it faces the player's.
		RoleLihuiInDlg lihui2 = RoleLihuiInDlg.Create(container[1].transform,new Vector3(-0.64f,0.64f),Vector3.zero);
		lihui2.SetLihuiData(fight.personList[1-fight.monitorFightSide].lihui,false);

		labName[0].text = fight.personList[fight.monitorFightSide].id.name;
		labName[1].text = fight.personList[1-fight.monitorFightSide].id.name;

		team0.SetTeam(fight.fighters[fight.monitorFightSide].team.pets,labName[0].text + StrInfo.GetVal("的队伍"),new Color32(94,195,255,255));
		team1.SetTeam(fight.fighters[1-fight.monitorFightSide].team.pets,labName[1].text + StrInfo.GetVal("的队伍"),new Color32(255,149,82,255));

		// init my side
		for( int i=0; i<petIdxs.Length; i++)
		{
			// Each button's name is its index, which the click handlers read back through
			// UIButton.current.name.
			petIdxs[i].name = string.Empty + i;
			petIdxs[i].onClick.Add(new EventDelegate(OnTapPet));
			orderDetail[i].name = string.Empty + i;
			orderDetail[i].onClick.Add(new EventDelegate(OnViewMyPet));
			// Detail buttons show only in activity fights, only when DisableInfoOnOrder is 0, and
			// only for indices that have a pet.
			orderDetail[i].gameObject.SetActive(activity && showInfo && i<fight.fighters[fight.monitorFightSide].team.pets.Count);
		}

		btnOK.onClick.Add(new EventDelegate(OnTapOK));
		btnOK.gameObject.SetActive(false);
		labOrder.text = fight.propMgr.GetProp("labOrder");

		// init the enemy
		for( int i=0; i<banIdxs.Length; i++)
		{
			banIdxs[i].name = string.Empty + i;
			banIdxs[i].onClick.Add(new EventDelegate(OnBanPet));
			banDetail[i].name = string.Empty + i;
			banDetail[i].onClick.Add(new EventDelegate(OnViewPet));
			banDetail[i].gameObject.SetActive(activity && showInfo && i<fight.fighters[1-fight.monitorFightSide].team.pets.Count);
		}
		
		btnBan.onClick.Add(new EventDelegate(OnBanOK));
		btnBan.gameObject.SetActive(false);
		labOrder.text = fight.propMgr.GetProp("labOrder");

		labBan.text = fight.propMgr.GetProp("labBan");

		orderOrBan = fight.propMgr.GetPropInt("orderMode");
		containers[0].gameObject.SetActive(orderOrBan == 0);
		containers[1].gameObject.SetActive(orderOrBan == 1);

		// Runs the countdown five times a second for the dialog's lifetime.
		InvokeRepeating("RefreshRemainSeconds",0.2f, 0.2f);
	}

	void OnViewMyPet()
	{
		int petIdx = System.Convert.ToInt32(UIButton.current.name);
		if(petIdx >= fight.fighters[fight.monitorFightSide].team.pets.Count)
		{
			return;
		}
		PetData pd = fight.fighters[fight.monitorFightSide].team.pets[petIdx];
		DlgPetDetail.ShowForChatContent(pd);
	}

	void OnViewPet()
	{
		int petIdx = System.Convert.ToInt32(UIButton.current.name);
		if(petIdx >= fight.fighters[fight.enemyFightSide].team.pets.Count)
		{
			return;
		}
		PetData pd = fight.fighters[fight.enemyFightSide].team.pets[petIdx];
		DlgPetDetail.ShowForChatContent(pd);
	}

	void OnBanPet()
	{
		// labBan is hidden after submitting, so later taps do nothing.
		if(!labBan.gameObject.activeInHierarchy)
		{
			return;
		}
		int petIdx = System.Convert.ToInt32(UIButton.current.name);
		if(petIdx >= fight.fighters[fight.enemyFightSide].team.pets.Count)
		{
			return;
		}
		// Tapping a chosen pet removes it; a new pet is added only while fewer than OrderMax are
		// chosen.
		if(orderList.Contains(petIdx))
		{
			orderList.Remove(petIdx);
		}
		else if(orderList.Count < fight.propMgr.GetPropInt("OrderMax"))
		{
			orderList.Add(petIdx);
		}
		
		for(int i=0; i<fight.fighters[fight.enemyFightSide].team.pets.Count; i++)
		{
			banIdxs[i].GetComponentInChildren<UILabel>().text = string.Empty;
		}
		for(int i=0; i<orderList.Count; i++)
		{
			banIdxs[orderList[i]].GetComponentInChildren<UILabel>().text = fight.propMgr.GetProp("PetOrderPrefix") + "X";
		}
		
		// Submitting needs exactly OrderMax bans; with OrderMax 2, a single pick keeps the button
		// hidden.
		btnBan.gameObject.SetActive(orderList.Count == fight.propMgr.GetPropInt("OrderMax"));
	}

	void OnBanOK()
	{
		JsonData jd = new JsonData();
		jd["fight"] = fight.fightId;
		jd["pos"] = fight.GetDownFighter(0).myPos;
		jd["order"] = Generic2Json.ListInt2Json(orderList);
		// pvp is flagged only for fightType 2 when Dual is 0.
		if(fight.fightType == 2 && fight.propMgr.GetPropInt("Dual") == 0)
		{
			jd["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("PvpOrderPets",jd);
		btnBan.gameObject.SetActive(false);
		labTime1.text = StrInfo.GetVal("等待对方禁用我方……");
		labBan.gameObject.SetActive(false);
	}


	void RefreshRemainSeconds()
	{
		if(orderOrBan == 0)
		{
			labCnt.text = string.Format("{0}/{1}",orderList.Count,fight.propMgr.GetPropInt("OrderMax"));
			// Seconds left until tsOrderPets on the server clock, clamped to 0.
			int seconds = (fight.propMgr.GetPropInt("tsOrderPets") - Timer.SvrTimestampNow());
			if(seconds<0)
			{
				seconds = 0;
			}
			labTime1.text = StrInfo.Format("倒计时：{0}",seconds);
			// After submission labOrder is hidden, so labTime keeps its waiting text and the
			// automatic submit does not repeat.
			if(labOrder.gameObject.activeInHierarchy)
			{
				labTime.text = StrInfo.Format("倒计时：{0}",seconds);
				if(seconds<=0)
				{
					OnTapOK();
				}
			}
		}
		if(orderOrBan == 1)
		{
			labBanCnt.text = string.Format("{0}/{1}",orderList.Count,fight.propMgr.GetPropInt("OrderMax"));
			int seconds = (fight.propMgr.GetPropInt("tsOrderPets") - Timer.SvrTimestampNow());
			if(seconds<0)
			{
				seconds = 0;
			}
			labTime.text = StrInfo.Format("倒计时：{0}",seconds);
			if(labBan.gameObject.activeInHierarchy)
			{
				labTime1.text = StrInfo.Format("倒计时：{0}",seconds);
				if(seconds<=0)
				{
					OnBanOK();
				}
			}
		}
	}

	void OnTapOK()
	{
		JsonData jd = new JsonData();
		jd["fight"] = fight.fightId;
		jd["pos"] = fight.GetDownFighter(0).myPos;
		jd["order"] = Generic2Json.ListInt2Json(orderList);
		if(fight.fightType == 2 && fight.propMgr.GetPropInt("Dual") == 0)
		{
			jd["pvp"] = 1;
		}
		WorldProxy.instance.SendDataToServer("PvpOrderPets",jd);
		btnOK.gameObject.SetActive(false);
		labTime.text = StrInfo.GetVal("等待对方调整次序……");
		labOrder.gameObject.SetActive(false);
	}

	void OnTapPet()
	{
		if(!labOrder.gameObject.activeInHierarchy)
		{
			return;
		}
		int petIdx = System.Convert.ToInt32(UIButton.current.name);
		if(petIdx >= fight.fighters[fight.monitorFightSide].team.pets.Count)
		{
			return;
		}
		if(orderList.Contains(petIdx))
		{
			orderList.Remove(petIdx);
		}
		else if(orderList.Count < fight.propMgr.GetPropInt("OrderMax"))
		{
			orderList.Add(petIdx);
		}

		for(int i=0; i<fight.fighters[fight.monitorFightSide].team.pets.Count; i++)
		{
			petIdxs[i].GetComponentInChildren<UILabel>().text = string.Empty;
		}
		for(int i=0; i<orderList.Count; i++)
		{
			// Labels are renumbered by list position: tapping pets 2 then 0 marks them 1 and 2,
			// and removing pet 2 then makes pet 0 show 1.
			petIdxs[orderList[i]].GetComponentInChildren<UILabel>().text = fight.propMgr.GetProp("PetOrderPrefix") + (i+1).ToString();
		}
		
		btnOK.gameObject.SetActive(orderList.Count == fight.propMgr.GetPropInt("OrderMax"));
	}

	// Update is called once per frame
	void Update ()
	{
	
	}


	/// <summary>
	/// fight is set right after ShowDlg and before Start runs, which reads it at once.
	/// </summary>
	public static void Show(FightProxy fight)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvp_OrderPets", true);
		DlgPvp_OrderPets d = go.GetComponent<DlgPvp_OrderPets>();
		d.fight = fight;
	}
}
