/*
 * A pet card in the items dialog's pet picker. SetPet links the card to the picker
 * (DlgItems_SelPet), which receives taps, and to DlgItems. RefreshState reads DlgItems' curItem
 * and curPet to decide the selected look and skill-book mode. Drawing follows PetAsItemTarget,
 * except that the sex icon is hidden and the state sprite shows only a near-death tag when HP is
 * zero or less.
 */
using UnityEngine;
using DaldeDor;

public class PetBtnInDlgItems : MonoBehaviour {

	public UIButton	btnPet;
	public UISprite	petIcon;
	public UISprite petSex;
	public GameObject petEquipment;
	public UILabel labLevel;
	public UILabel labLevel1;
	public UILabel	labName;
	public UIProgressBar hpBar;
	public UISprite	sprPetState;
	public UILabel labPetState;
	public UILabel labLearnSkill;
	public GameObject containerLeftLv;
	public GameObject containerRightLv;
	public GameObject[]	bg;
	public UILabel	labHpCur;
	public UILabel	labHpMax;
	public UISprite	sprSexSel;

	PetData myPet;
	DlgItems_SelPet dlg = null;
	DlgItems	dlgItems = null;

	// Use this for initialization
	void Start () {
		btnPet.onClick.Add(new EventDelegate(OnBtnPet));
	}

	void OnBtnPet()
	{
		dlg.OnTapPet(myPet);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void SetPet( DlgItems_SelPet dlgParent, DlgItems dlgItem, PetData pet)
	{
		myPet = pet;
		dlg = dlgParent;
		dlgItems = dlgItem;
		
	}

	public void RefreshState()
	{
		bool bIsSkillBook = ( dlgItems.curItem != null && dlgItems.curItem.info.IsSkillBook() );
		// The card counts as selected when its pet is the same object as the dialog's current pet.
		bool bSel = (dlgItems.curPet == myPet );
		bg[0].SetActive( !bSel );
		bg[1].SetActive( bSel );
		labLearnSkill.gameObject.SetActive( bIsSkillBook );
		labName.gameObject.SetActive(bSel && !bIsSkillBook);
		containerLeftLv.SetActive(bSel);
		containerRightLv.SetActive(!bSel && !bIsSkillBook);
		hpBar.gameObject.SetActive(!bIsSkillBook);
		if (bIsSkillBook)
		{
			int nSkID = dlgItems.curItem.info.sk;
			// A non-negative skill index means the skill is already learned; otherwise
			// SkillBookRule decides between "can learn" and "cannot learn".
			int nIdx = myPet.GetSkillIdx(nSkID);
			if (nIdx >= 0)
			{
				labLearnSkill.text = StrInfo.GetVal("已学会");
			}
			else
			{
				if (SkillBookRule.BeValid(myPet.id,myPet.idex,nSkID) )
				{
					labLearnSkill.text = StrInfo.GetVal("能学习");
				}
				else
					labLearnSkill.text = StrInfo.GetVal("不能学");
			}
		}
		labName.text = myPet.GetName();
		labLevel.text = myPet.lv.ToString();
		labLevel1.text = myPet.lv.ToString();
		hpBar.value = myPet.hp * 1.0f / myPet.GetHpMax();
		labHpCur.text = myPet.hp.ToString();
		labHpMax.text = "/"+myPet.GetHpMax().ToString();
		PetDetail.SetPetIcon( myPet, petIcon, 80 );
		petSex.gameObject.SetActive(false);
		petSex.spriteName = PetDetail.petSexSprite[myPet.sex];
		sprSexSel.spriteName = PetDetail.petSexSprite[myPet.sex];
		petEquipment.SetActive(myPet.item>0);
		// 濒死跟原地满血不能同时存在
		sprPetState.gameObject.SetActive(false);
		if (myPet.hp <= 0)
		{
			sprPetState.gameObject.SetActive( true );
			sprPetState.spriteName = "tag_01_01";
			labPetState.text = StrInfo.GetVal("濒死");
		}

	}
}
