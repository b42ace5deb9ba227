/*
 * Fills a skill detail panel from the SkillInfo for an id, showing the name, type sprite
 * "sk_type_" plus type_i, power, hit rate, formatted description and an attribute background such
 * as "attr05-3". The type text is filled but its label is disabled in Start, so only the sprite is
 * shown.
 */
using UnityEngine;

public class PetSkillDetail : MonoBehaviour {

	public UILabel labSkName;
	public UILabel labSkillType;
	public UISprite sprSkillType;
	public UILabel labSkillPower;
	public UILabel labSkillHitRate;
	public UILabel labSkillDesc;
	public UISprite sprBg;
	// Use this for initialization
	void Start () {
		labSkillType.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetSkill(int skId) {
		DaldeDor.SkillInfo skInfo = DaldeDor.SkillInfo.GetInfo(skId);
		labSkName.text = skInfo.GetName();
		labSkillType.text = DaldeDor.StrInfo.GetVal(skInfo.tp);
		sprSkillType.spriteName = "sk_type_"+skInfo.type_i;
		// A power or hit rate of zero or less shows "--" instead of the number.
		labSkillPower.text = skInfo.power>0?skInfo.power.ToString():"--";
		labSkillHitRate.text = skInfo.hitrate>0?skInfo.hitrate.ToString():"--";
		labSkillDesc.text = DaldeDor.StrInfo.GetFormatVal(skInfo.GetDesc());
		sprBg.spriteName = "attr"+skInfo.attr_i.ToString("D2")+"-3";
	}
}
