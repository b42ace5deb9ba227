/*
 * Fills a pet status panel from one PetData, showing the icon, exp and HP bars, name, one or two
 * attribute labels with sprites, level, HP text and five stat values. SetPet is the only working
 * entry point, and it reads every value fresh from the pet on each call.
 */
using UnityEngine;

public class PetCurParam : MonoBehaviour {

	public UISprite sprIcon;
	public UILabel labName;
	public UILabel labAttr0;
	public UILabel labAttr1;
	public UISprite sprAttr0;
	public UISprite sprAttr1;
	public UILabel labLv;
	public UISprite sprSex;
	public UILabel labCurHp;
	public UILabel labMaxHp;
	public UIProgressBar barHp;
	public UIProgressBar barExp;
	public UILabel[] labParams;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetPet(DaldeDor.PetData pet)
	{
        PetDetail.SetPetIcon(pet, sprIcon, 80);

		// The float casts make the ratios fractional, so 30 exp of a 120 level-up shows a bar at
		// 0.25 rather than 0 from integer division.
		barExp.value = (float)pet.exp / (float)pet.GetExpLevelUp();
		barHp.value = (float)(pet.hp) / (float)(pet.GetHpMax());

		labName.text = pet.GetName();
		labAttr0.text = DaldeDor.AttrInfo.GetInfo(pet.info.attr_i[0]).GetName();
		// The attribute id is padded to two digits, so attribute 3 becomes sprite "attr03-1".
		sprAttr0.spriteName = "attr" + pet.info.attr_i[0].ToString("D2") + "-1";
		// A second attribute exists only when its id is positive; otherwise its sprite object is
		// hidden and its label is left as it was.
		if (pet.info.attr_i[1] > 0) {
			sprAttr1.gameObject.SetActive(true);
			sprAttr1.spriteName = "attr" + pet.info.attr_i[1].ToString("D2") + "-1";
			labAttr1.text = DaldeDor.AttrInfo.GetInfo(pet.info.attr_i[1]).GetName();
		}
		else {
			sprAttr1.gameObject.SetActive(false);
		}
		
		labLv.text = pet.lv.ToString();
		labCurHp.text = pet.hp.ToString();
		// The leading slash lets the two labels read together as, for example, "45" and "/120".
		labMaxHp.text = "/"+pet.GetHpMax().ToString();
		
		// labParams must hold at least five labels, in the order attack, defence, special attack,
		// special defence and speed.
		labParams[0].text = pet.GetAttack().ToString();
		labParams[1].text = pet.GetDefence().ToString();
		labParams[2].text = pet.GetSpecAttack().ToString();
		labParams[3].text = pet.GetSpecDefence().ToString();
		labParams[4].text = pet.GetSpeed().ToString();
	}
}
