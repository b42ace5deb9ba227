using UnityEngine;
using DaldeDor;

// 出现在野外的遇到可以攻击的宠物
public class WildPetInMap : MonoBehaviour {
	// 完整的出现宠物，头像上有背景图，不放心右下角有小背景，不放头像，不放右下角小图画
	public UISprite spBg;
	public UISprite spPet;	// 宠物，外来的包括包里的，左下角有个小小小图
	public PetAniOnUI petAni;
	// Use this for initialization
	void Start () {
	}

	//地板： 0：unknow 山、1：草地、2：水、3：洞穴、4：神圣地、5：战斗地、6：洞、7：关、8：用户自创1
	//降落伞： dikuai_yeqiu2，野球，cave洞穴，yeguaishui野外
	//ui_grassground/tex/ui_roomground
	static string [] bgType = new string[]{"ui_unknow", "ui_grassground", "ui_waterground", "ui_caveground", "ui_roomground", "ui_grassground", "ui_caveground", "ui_waterground", "ui_grassground"};	// 9 个地板
	/// <summary>
	/// area_type_i indexes bgType, so it must be 0 to 8 or this throws.
	/// </summary>
	public void SetWildPet(DaldeDor.WildPetInfo petInfo) {
		if (Application.isEditor) {
			UnityEngine.Debug.Log("wildPetInfo=" + petInfo.area_type_i + "," + petInfo.pet_id + "-" + petInfo.pet_idex);
		}
		spBg.spriteName = bgType[petInfo.area_type_i];
		PetInfo pi = PetInfo.GetInfo(petInfo.pet_id, petInfo.pet_idex);
		// An unknown creature leaves the animation unchanged while the background still updates.
		if (pi != null) {
			petAni.SetPet(pi, 0, 1, 60f);
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
