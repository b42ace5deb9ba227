/*
 * Shows up to four skill name labels with attribute backgrounds, taken either from a pet's skills
 * array or from a list. A slot is hidden when its id is zero or less or lies past the list's end.
 * Entries beyond four are ignored.
 */
using UnityEngine;

public class PetSkillsMini : MonoBehaviour {

	public UILabel[] labNames;
	public UISprite[] sprBg;
	// Use this for initialization
	void Start () {
	
	}

	public void SetPet(DaldeDor.PetData pet) {
		for (int i = 0; i < 4; ++i) {
			labNames[i].gameObject.SetActive(pet.skills[i] > 0);
			if (pet.skills[i] > 0) {
				DaldeDor.SkillInfo skInfo = DaldeDor.SkillInfo.GetInfo(pet.skills[i]);
				labNames[i].text = skInfo.GetName();
				// The background is "attr" plus the two-digit attribute id, such as "attr07".
				sprBg[i].spriteName = "attr"+skInfo.attr_i.ToString("D2");
			}
		}
	}

	public void SetSkills(System.Collections.Generic.List<int> skills)
	{
		for (int i = 0; i < 4; ++i) {
			// With two skills in the list, slots 0 and 1 show and slots 2 and 3 are hidden.
			labNames[i].gameObject.SetActive(skills.Count > i);
			if (i < skills.Count) {
				DaldeDor.SkillInfo skInfo = DaldeDor.SkillInfo.GetInfo(skills[i]);
				labNames[i].text = skInfo.GetName();
				sprBg[i].spriteName = "attr"+skInfo.attr_i.ToString("D2");
			}
		}
	}
}
