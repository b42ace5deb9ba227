/*
 * Shows one move in the normal pet panel: its name, its element and, for moves that are not status
 * moves, a rating of how well it hits the opposing field pet.
 */
using UnityEngine;
using DaldeDor;

public class DlgFight_SelPet2_Skill : MonoBehaviour {
	public UISprite sprAttr;
	public UILabel labAttr;
	public UILabel labName;
	public UILabel labEffect;
	public UISprite sprEffect;
	public GameObject container;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetSkill(PetData pet, int skId){
		// A skill id of 0 marks an empty slot and hides the whole row.
		if(skId == 0){
			container.SetActive(false);
			return;
		}
		
		container.SetActive(true);
		SkillInfo skill = SkillInfo.GetInfo(skId);
		labName.text = skill.GetName();
		PetDetail.SetAttr(skill.attr_i, sprAttr, labAttr);
		// Skills of type 2, or a main-role UiSkEff property of 0, clear the effect label and hide
		// its sprite.
		if(skill.type_i == 2 || //状态技能
			WorldProxy.instance.mainRole.propMgr.GetPropInt("UiSkEff") == 0)//2012-9-12 关闭效果显示
		{
			labEffect.text = string.Empty;
			sprEffect.enabled = false;
		}else{
			sprEffect.enabled = true;
			
			PetData foePet = WorldProxy.instance.curFight.GetUpFighter(0).curPet;
			// The rates against the foe's two elements are multiplied, so 2 times 0.5 gives 1.0,
			// which is rated normal.
			double effect = AttrInfo.GetRate(skill.attr, foePet.info.attr[0]); 
			double effect2 = AttrInfo.GetRate(skill.attr, foePet.info.attr[1]); 
			effect *= effect2;
			// Below 0.1 is rated no effect, below 0.9 low, above 1.1 high, and anything from 0.9
			// to 1.1 normal, each with its own gradient.
			if(effect < 0.1f){
				labEffect.gradientTop = new Color(218f/255, 52f/255, 52f/255);
				labEffect.gradientBottom = new Color(152f/255, 30f/255, 30f/255);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal("no_effect");
			}else if(effect < 0.9f){
		        labEffect.gradientTop = new Color(192f/255, 216f/255, 254f/255);
				labEffect.gradientBottom = new Color(157f/255, 131f/255, 204f/255);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal("low_effect");
			}else if(effect > 1.1f){
				labEffect.gradientTop = new Color(221f/255, 207f/255, 131f/255);
				labEffect.gradientBottom = new Color(193f/255, 144f/255, 42f/255);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal("high_effect");
			}else{
				labEffect.gradientTop = new Color(218f/255, 218f/255, 218f/255);
				labEffect.gradientBottom = new Color(152f/255, 152f/255, 152f/255);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal("normal_effect");
			}
		}
	}
}
