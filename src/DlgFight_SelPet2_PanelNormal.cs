/*
 * Fills the normal panel for one pet with its four moves, held item, name, elements, state, sex,
 * level, HP and experience. Unlike the detail panel, it keeps no reference to the pet after
 * Refresh.
 */
using UnityEngine;
using DaldeDor;

public class DlgFight_SelPet2_PanelNormal : MonoBehaviour {
	
	public DlgFight_SelPet2_Skill[] skills;
	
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

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Refresh(PetData curPet){
		for(int i=0; i<4; i++){
			// Each row gets the skill id stored on the pet; a zero id hides that row in
			// DlgFight_SelPet2_Skill.
			skills[i].SetSkill(curPet, curPet.skills[i]);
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
		// Experience fills as exp divided by the amount needed to level up, so 30 of 120 gives
		// 0.25.
		barExp.value = curPet.exp*1f/curPet.GetExpLevelUp();
		
		
	}
}
