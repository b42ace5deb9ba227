/*
 * Shows a detail panel for one fighter. Show spawns it under FightMonitor and calls SetFighter,
 * which draws the icon, name, level, HP and experience bars, types, status, stat-stage arrows and
 * active buffs from the FighterProxy and its fight. HP numbers, the special attribute and the held
 * item appear only for the side being monitored. Tapping a buff, the item or the special attribute
 * opens DlgFighterBuffDetail. Buff buttons carry the buff id in their GameObject name, which
 * SetFighter sets and OnBuffDetail reads back.
 */
using UnityEngine;
using DaldeDor;

public class DlgFighterState : MonoBehaviour 
{
	//在此创建公共变量
	public UISprite sprPetIcon;
	public UIProgressBar barHp;
	public UIProgressBar barExp;
	public UILabel labName;
	public UILabel labLevel;
	public UILabel labHp;
	public UILabel labHpMax;
	public UISprite sprSex;
	public UILabel[] labState;
	public UILabel[] labBuff;
	public UILabel labSpecState;
	public UISprite sprSpecState;
	public UISprite sprAttr0;
	public UISprite sprAttr1;
	public UILabel labAttr0;
	public UILabel labAttr1;
	public UILabel labSpecAttr;
	public UILabel labItem;
	public UIButton btnBack;
	//在此创建私有变量
	private FighterProxy myFighter;

	//在此进行初始化
	private void Start () 
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		foreach (UILabel lab in labBuff) 
		{
			UIButton btn = lab.GetComponentInChildren<UIButton>();
			btn.onClick.Add(new EventDelegate(OnBuffDetail));
		}

		labItem.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(OnBtnItemTip));
		labSpecAttr.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(OnBtnSpecAttrTip));
	}

	//在此添加触发函数
	private void OnBtnItemTip()
	{
		DlgFighterBuffDetail.Show(myFighter.curPet.itemName, myFighter.curPet.itemInfo.GetDesc());
	}

	private void OnBtnSpecAttrTip()
	{
		DlgFighterBuffDetail.Show(myFighter.CurSpecAttrName, SpecAttrInfo.GetInfo(myFighter.GetCurSpecAttr()).GetDesc());
	}

	private void OnBuffDetail()
	{
		// The button's name was set to the buff id when the buffs were listed, so it parses as an
		// int.
		int id = System.Convert.ToInt32(UIButton.current.name);
		BuffInfo info = BuffInfo.GetInfo(id);
		string buffIntro = StrInfo.GetFormatVal(info.GetDesc());
		// For buffs 26 and 27 the description is a format string, and its placeholder is filled
		// with the name of the skill stored in the buff's "sk" property.
		if(id == 26 || id == 27)
		{
			BuffData buff = myFighter.myFight.FindBuff(id, myFighter.myPos);
			int sk = buff.propMgr.GetPropInt("sk");
			buffIntro = string.Format(StrInfo.GetFormatVal(info.GetDesc()), SkillInfo.GetInfo(sk).GetName());
		}
		DlgFighterBuffDetail.Show(info.GetName(), buffIntro);
	}

	private void OnBtnBack()
	{
		Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	private void SetFighter(FighterProxy fighter)
	{
		myFighter = fighter;
		PetDetail.SetPetIcon(myFighter.curPet, sprPetIcon, 80f);
		labName.text = myFighter.GetName();
		labLevel.text = myFighter.curPet.lv > 200 ? "???" : myFighter.curPet.lv.ToString();
		sprSex.spriteName = PetDetail.petSexSprite[myFighter.curPet.sex];
		barHp.value = myFighter.curPet.hp * 1f / myFighter.GetHpMax();
		// The bar colour follows the HP ratio: a quarter or less is red, half or less is yellow,
		// and anything above is green. For example, 30 of 100 HP gives 0.3 and a yellow bar.
		if(barHp.value <= 0.25f)
		{
			barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_red";
		}else if(barHp.value <= 0.5f)
		{
			barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_yellow";
		}else{
			barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_green";
		}
		barExp.value = myFighter.curPet.exp * 1f / myFighter.curPet.GetExpLevelUp();
		if(myFighter.mySide != myFighter.myFight.monitorFightSide)
		{
			labHp.text = string.Empty;
			labHpMax.text = string.Empty;
		}else{
			labHp.text = myFighter.curPet.hp.ToString();
			labHpMax.text = "/" + myFighter.GetHpMax().ToString();
		}

		labAttr0.text = AttrInfo.GetInfo(myFighter.attr0).GetName();
		labAttr1.text = myFighter.attr1 > 0 ? AttrInfo.GetInfo(myFighter.attr1).GetName() : string.Empty;
		// Sprite names use the type id padded to two digits, so type 3 gives "attr03-1".
		sprAttr0.spriteName = "attr" + myFighter.attr0.ToString("D2") + "-1";
		sprAttr1.spriteName = "attr" + myFighter.attr1.ToString("D2") + "-1";

		labSpecState.text = string.Empty;
		sprSpecState.spriteName = string.Empty;
		PetDetail.SetPetState(fighter.curPet, sprSpecState, labSpecState, true);
		GetComponent<FlashContainer>().Flash(fighter.curPet.yc > 0);

		labSpecAttr.gameObject.SetActive(fighter.myFight.monitorFightSide == fighter.mySide);
		labSpecAttr.text = myFighter.CurSpecAttrName;

		if(fighter.curPet.item > 0 && fighter.myFight.monitorFightSide == fighter.mySide)
		{
			labItem.gameObject.SetActive(true);
			labItem.text = fighter.curPet.itemName;
		}else{
			labItem.gameObject.SetActive(false);
		}

		// There are seven stat rows with six arrow slots each. A stage of +2 fills the first two
		// slots with up arrows, -3 fills three with down arrows, and the rest are cleared.
		for (int i = 0; i < 7; i++) 
		{
			for (int j = 0; j < 6; j++) 
			{
				if(myFighter.stat_level[i] > 0 && Mathf.Abs(myFighter.stat_level[i]) > j)
				{
					labState[i].transform.GetChild(j).GetChild(0).GetComponent<UISprite>().spriteName = "fight_sprit_arrow_up";
				}else if(myFighter.stat_level[i] < 0 && Mathf.Abs(myFighter.stat_level[i]) > j){
					labState[i].transform.GetChild(j).GetChild(0).GetComponent<UISprite>().spriteName = "fight_sprit_arrow_down";
				}else{
					labState[i].transform.GetChild(j).GetChild(0).GetComponent<UISprite>().spriteName = string.Empty;
				}

			}
		}

		int buffShowCnt = 0;
		foreach (BuffData buff in myFighter.myFight.buffTable) 
		{
			// A buff gets a label only if its id is above 6, BuffValid accepts it for this fighter
			// and its info is visible. Labels are filled in table order until they run out, and
			// the leftover labels are hidden below.
			if(buff.buffId > 6 && myFighter.BuffValid(buff))
			{
				BuffInfo info = BuffInfo.GetInfo(buff.buffId);
				if(info.visible > 0)
				{
					labBuff[buffShowCnt].gameObject.SetActive(true);
					labBuff[buffShowCnt].text = info.GetName();
					UILabel labCnt = labBuff[buffShowCnt].transform.Find("Label").GetComponent<UILabel>();
					labCnt.text = buff.clientShow;
					UIButton btn = labBuff[buffShowCnt].GetComponentInChildren<UIButton>();
					// Stores the buff id as the button name, for OnBuffDetail to read.
					btn.gameObject.name = buff.buffId.ToString();
					buffShowCnt++;
					if(buffShowCnt >= labBuff.Length)
					{
						break;
					}
				}
			}
		}
		
		for (int i = buffShowCnt; i < labBuff.Length; i++) 
		{
			labBuff[i].gameObject.SetActive(false);
		}
	}

	//在此添加静态函数
	public static void Show(FighterProxy fighter)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFighterState", true);
		go.transform.parent = FightMonitor.cs.transform;
		go.GetComponent<DlgFighterState>().SetFighter(fighter);
	}

}
