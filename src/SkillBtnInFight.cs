/*
 * Draws one fight skill button from a pet's skill slot: attribute background and icon, the skill
 * name, and remaining over maximum PP.
 */
using UnityEngine;

public class SkillBtnInFight : MonoBehaviour {
	// 两部分内容:技能属性和技能名称
	public UILabel labSkillName;
	public UILabel labSkillAttr;
	public UILabel labPP;
	public UISprite sprBg;
	public UISprite sprAttr;
	public GameObject goContainer;
	// Use this for initialization
	void Start () {
	}
	public void SetPetSkill( DaldeDor.PetData pet, int skillIdx){
		int skillId = pet.skills[skillIdx];
		// A zero id marks an empty slot, so the contents are hidden and the method returns before
		// any skill lookup.
		if( skillId == 0){
			// 不存在这个技能
			sprBg.spriteName = "empty";
			goContainer.SetActive(false);
			return;
		}
		goContainer.SetActive(true);
		DaldeDor.SkillInfo skInfo = pet.GetSkill(skillId);
		labSkillName.text = skInfo.GetName();
		sprBg.spriteName = "attr" + skInfo.attr_i.ToString("D2");
		PetDetail.SetAttr( skInfo.attr_i, sprAttr, labSkillAttr);
		int pp1 = pet.ppRemain[skillIdx];
		int pp2 = pet.ppMax[skillIdx];
		string ppColor = string.Empty;
		// PP is coloured red at zero or below, orange up to a third of the skill's base pp, yellow
		// up to half, and otherwise left uncoloured. For example, with base 30, 10 remaining is
		// orange, 15 is yellow and 16 is uncoloured.
		if( pp1 <= 0){
			ppColor = "[FF0000]";
		} else if( pp1 <= skInfo.pp / 3){
			ppColor = "[EA9B0E]";
		} else if( pp1 <= skInfo.pp/2){
			ppColor = "[ffff00]";
		}
		labPP.text = "PP " + ppColor + pp1.ToString() + "[ffffff]/" + ppColor + pp2.ToString();
	}
	// Update is called once per frame
	void Update () {
	}
}
