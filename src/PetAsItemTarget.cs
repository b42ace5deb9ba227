/*
 * A pet card shown as the target of an item. SetPet stores the pet, the item and an optional
 * callback, and RefreshState redraws the card in its selected or unselected layout. For a skill
 * book, a label says whether the pet already knows the skill, can learn it or cannot. CreateOne
 * loads the prefab, parents and places it, then binds and draws it. Without a callback, the card's
 * button is disabled and it reports no picks.
 */
using UnityEngine;
using DaldeDor;

public class PetAsItemTarget : MonoBehaviour {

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

	public	PetData myPet = null;
	ItemData	myItem = null;
	DelegateOnSetUseItemParam	myCallback;

	// Use this for initialization
	void Start () {
		btnPet.onClick.Add(new EventDelegate(OnBtnPet));
	}

	void OnBtnPet()
	{
		// A tap reports the pet and item; the third argument is always null here.
		if (myCallback != null)
			myCallback(myPet, myItem, null);
	}

	void OnPress( bool bPress )
	{
		// Only cards without a callback react to presses, showing the selected layout while held
		// and reverting on release.
		if (myCallback == null)
			RefreshState( bPress );
	}

	// Update is called once per frame
	void Update () {
	
	}
	public void SetPet( PetData pet,ItemData item, DelegateOnSetUseItemParam callback)
	{
		myPet = pet;
		myItem= item;
		myCallback = callback;
	}

	public void RefreshState( bool bSel )
	{
		// bg[0] is the unselected background and bg[1] the selected one. The name and left level
		// appear only when selected, and the right level only when unselected. Skill-book mode
		// hides the name, the right level and the HP bar.
		bool bIsSkillBook = ( myItem != null && myItem.info.IsSkillBook() );
		bg[0].SetActive( !bSel );
		bg[1].SetActive( bSel );
		labLearnSkill.gameObject.SetActive( bIsSkillBook );
		labName.gameObject.SetActive(bSel && !bIsSkillBook);
		containerLeftLv.SetActive(bSel);
		containerRightLv.SetActive(!bSel && !bIsSkillBook);
		hpBar.gameObject.SetActive(!bIsSkillBook);
		if (bIsSkillBook)
		{
			int nSkID = myItem.info.sk;
			// A non-negative index means the pet already has the skill; otherwise SkillBookRule
			// decides whether it can be learned.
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
		petSex.spriteName = PetDetail.petSexSprite[myPet.sex];
		sprSexSel.spriteName = PetDetail.petSexSprite[myPet.sex];
		petEquipment.SetActive(myPet.item>0);
		// 2014/11/28 只在状态不为0时显示状态
		PetDetail.SetPetState( myPet, sprPetState, labPetState,true );
	}

	public static PetAsItemTarget CreateOne( GameObject goParent, PetData pet, Vector3 pos, ItemData item,DelegateOnSetUseItemParam callback = null, bool sel = false)
	{
		GameObject	goPrefab = ( Resources.Load("Dlg/Prefab/PetAsItemTarget") as GameObject);
		GameObject	go = Object.Instantiate(goPrefab) as GameObject;
		go.transform.parent = goParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = pos;
            	
		PetAsItemTarget	cs = go.GetComponent<PetAsItemTarget>();
		cs.SetPet( pet,item,callback);
		cs.RefreshState(sel);

		// A card created selected without a callback also loses its collider, so presses no longer
		// toggle its look.
		if (callback == null)
		{
			go.GetComponent<UIButton>().enabled = false;
			if (sel)
			go.GetComponent<Collider2D>().enabled = false;
		}
		return cs;
	}

}
