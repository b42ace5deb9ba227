/*
 * Shows a detailed pet card in the hatch dialog: name, level, sex sprite, animated portrait, shiny
 * and bind marks, six pv values, special attribute and nature names, carried item and a four-skill
 * mini list. SetPet stores the pet so the tap handlers can open tips for its item, nature (xg) and
 * special attribute (tx). btnItem and labItem are optional and null-checked, while the other
 * fields must be assigned.
 */
using UnityEngine;

public class PetInDlgHatch : MonoBehaviour {

	public UILabel labName;
	public UILabel labLv;
	public UISprite sprPet;
	public UISprite sprShiny;
	public UISprite sprBind;
	public UISprite sprSex;
	public UILabel[] labPv;
	public UILabel labTx;
	public UILabel labGx;
	public UILabel labItem;
	public UIButton btnItem;
	public UIButton btnTx;
	public UIButton btnGx;
	public PetSkillsMini skills;

	private DaldeDor.PetData myPet;

	// Use this for initialization
	void Start () {
		if (btnItem != null) {
			btnItem.onClick.Add (new EventDelegate (OnTapItem));
		}
		btnGx.onClick.Add (new EventDelegate (OnTapXg));
		btnTx.onClick.Add (new EventDelegate (OnTapTx));
	}

	private void OnTapItem() {
		// An item id above zero means the pet carries something; otherwise a fixed message shows
		// for 3 seconds.
		if (myPet.item > 0) {
			DlgTips.Show(myPet.itemName, myPet.itemInfo.GetDesc());
		}
		else {
			DlgMsg.Show("这只精灵没有携带物品", 3.0f, null);
		}
	}

	void OnTapXg() {
		DaldeDor.NatureInfo natInfo = DaldeDor.NatureInfo.GetInfo(myPet.xg);
		DlgTips.Show(natInfo.GetName(), natInfo.GetDesc());
	}

	void OnTapTx() {
		DlgTips.Show (myPet.SpecAttrName, DaldeDor.SpecAttrInfo.GetInfo (myPet.tx).GetDesc());
	}
	
	public void SetPet(DaldeDor.PetData pet) {
		myPet = pet;
		labName.text = pet.GetName();
		labLv.text = pet.lv.ToString();
		// The sex enum's integer value is used as the index into PetDetail.petSexSprite.
		sprSex.spriteName = PetDetail.petSexSprite[(int)pet.sex];
		sprSex.MakePixelPerfect();

		// sprPet must carry a PetAniOnUI component, which draws the portrait at size 200.
		sprPet.GetComponent<PetAniOnUI> ().SetPet (pet, 200);
		sprShiny.gameObject.SetActive (pet.sg > 0);
		sprBind.gameObject.SetActive (pet.bind > 0);
		// Both pet.pv and labPv need at least six entries.
		for (int i = 0; i < 6; ++i) {
			labPv[i].text = pet.pv[i].ToString();
		}
		// For txIdx 2, the NGUI color tag [ffff00] turns the name yellow.
		labTx.text = (pet.txIdx==2?"[ffff00]":string.Empty) + DaldeDor.SpecAttrInfo.GetInfo(pet.tx).GetName();
		labGx.text = DaldeDor.NatureInfo.GetInfo(pet.xg).GetName();
		if (labItem != null) {
			labItem.text = pet.itemName;
		}

		skills.SetPet (myPet);
	}

	// Update is called once per frame
	void Update () {
	}
}
