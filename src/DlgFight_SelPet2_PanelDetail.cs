/*
 * Fills the detail panel for one pet: four skill buttons, the held item, name, elements, state,
 * sex, level, HP and experience bars, the special attribute and five stats. Refresh stores the pet
 * so that the two tip buttons wired in Start describe the item and the special attribute of
 * whichever pet was shown last.
 */
using UnityEngine;
using DaldeDor;

public class DlgFight_SelPet2_PanelDetail : MonoBehaviour {

	public SkillBtnInFight[] skills;
	public GameObject goItem;
	public UILabel labItem;
	public UILabel labName;
	public UISprite sprAttr1;
	public UISprite sprAttr2;
	public UILabel labAttr1;
	public UILabel labAttr2;
	public UILabel labLv;
	public UILabel labCurHp;
	public UILabel labMaxHp;
	public UIProgressBar barHp;
	public UIProgressBar barExp;
	public UISprite sprBuff;
	public UILabel labBuff;
	public UISprite sprSex;
	
	public UIButton btnSpecAttr;
	public UILabel labSpecAttr;
	
	public UIButton btnItemTip;
	
	//数值 小写1：攻击 小写2：防御 小写3：特攻 小写4：特防 小写5：速度
	public UILabel[] labParams;
	
	private PetData curPet;
	
	// Use this for initialization
	void Start () {
		btnItemTip.onClick.Add(new EventDelegate(OnBtnItemTip));
		btnSpecAttr.onClick.Add(new EventDelegate(OnBtnSpecAttr));
	}
	
	void OnBtnItemTip(){
		DlgTips.Show(curPet.itemName, curPet.itemInfo.GetDesc());
	}
	
	void OnBtnSpecAttr(){
		DlgTips.Show(curPet.SpecAttrName, SpecAttrInfo.GetInfo(curPet.tx).GetDesc());
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Refresh(PetData pet){
		curPet = pet;
		// Exactly four skill buttons are filled, so the skills array must hold at least four
		// entries.
		for(int i=0; i<4; i++){
			skills[i].SetPetSkill(curPet, i);
		}
		
		
		goItem.SetActive(curPet.item > 0);
		labItem.text = curPet.itemName;
		labName.text = curPet.GetName();
		PetDetail.SetAttr(curPet.info.attr_i[0], sprAttr1, labAttr1);
		PetDetail.SetAttr(curPet.info.attr_i[1], sprAttr2, labAttr2);
		PetDetail.SetPetState(curPet, sprBuff, labBuff, true);
		
		PetDetail.SetPetSex(curPet, sprSex);
		labLv.text = curPet.lv.ToString();
		labCurHp.text = curPet.hp.ToString();
		
		int hpMax = curPet.GetHpMax();
		//如果是自己的场上精灵，显示战中的血量上限
		if(curPet == WorldProxy.instance.curFight.GetDownFighter(0).curPet){
			hpMax = WorldProxy.instance.curFight.GetDownFighter(0).GetHpMax();
		}
		labMaxHp.text = "/"+hpMax;
		barHp.value = curPet.hp*1f/hpMax;
		barExp.value = curPet.exp*1f/curPet.GetExpLevelUp();
		labSpecAttr.text = curPet.SpecAttrName;
		
		// Stats fill the labels in this order: attack, defence, special attack, special defence,
		// speed.
		labParams[0].text = curPet.GetAttack().ToString();
		labParams[1].text = curPet.GetDefence().ToString();
		labParams[2].text = curPet.GetSpecAttack().ToString();
		labParams[3].text = curPet.GetSpecDefence().ToString();
		labParams[4].text = curPet.GetSpeed().ToString();
		
		
	}
}
