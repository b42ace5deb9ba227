/*
 * The handbook detail page, driven by the DlgHandbookDetail passed to Refresh. Its buttons forward
 * to that dialog: up and down step the pet, Look opens the view page, and Back destroys the whole
 * dialog. Refresh shows the pet in full only when the player's history for it has entries.
 * Otherwise it masks the name, description and size, greys the icon and disables Look. The
 * handlers use dlg, so Refresh must run first.
 */
using UnityEngine;

public class HandbookDetail : MonoBehaviour
{
	public UILabel labIdName;
	public UILabel labName;
	public UIButton btnUp;
	public UIButton btnDown;
	public UISprite sprIcon;
	public UISprite sprMale;
	public UISprite sprFemale;
	public UISprite sprAttr0;
	public UILabel labAttr0;
	public UISprite sprAttr1;
	public UILabel labAttr1;
	public UILabel labHeight;
	public UILabel labWeight;
	public UILabel labDesc;
	public UIButton btnBack;
	public UIButton btnLook;
	public UISprite sprBall;
	public UILabel labEggGroup;
	
	DlgHandbookDetail dlg;

	// Use this for initialization
	void Start ()
	{
		btnLook.onClick.Add(new EventDelegate(OnBtnLook));
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnUp.onClick.Add(new EventDelegate(OnBtnUp));
		btnDown.onClick.Add(new EventDelegate(OnBtnDown));
	}

	void OnBtnUp()
	{
		// Passes false here, whereas HandbookLook's arrows pass true.
		dlg.SetPrev(false);
	}

	void OnBtnDown()
	{
		dlg.SetNext(false);
	}

	void OnBtnLook()
	{
		dlg.ShowView(true);
	}

	void OnBtnBack()
	{
		Destroy(dlg.gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void Refresh(DlgHandbookDetail dlgParent)
	{
		dlg = dlgParent;

		DaldeDor.PetInfo pet = dlgParent.curPet;
		DaldeDor.Pet_History ph = dlgParent.petHis;
		// A null history and an empty listData are treated the same way.
		if (ph == null || ph.listData.Count == 0)
		{
			// The component, the collider and the visual state are all switched together, so the
			// button neither reacts nor looks active.
			btnLook.enabled = false;
			btnLook.GetComponent<BoxCollider2D>().enabled = false;
			btnLook.SetState(UIButtonColor.State.Disabled, true);
			
			labName.text = DaldeDor.StrInfo.GetVal("pet_class_?");
			labDesc.text = string.Empty;

			labHeight.text = "???.?m";
			labWeight.text = "???.?kg";
			
			sprBall.spriteName = "handbook_ball_gray";
			sprIcon.color = Color.grey;
		}
		else
		{
			btnLook.enabled = true;
			btnLook.GetComponent<BoxCollider2D>().enabled = true;
			btnLook.SetState(UIButtonColor.State.Normal, true);

			labName.text = DaldeDor.StrInfo.GetVal(pet.class_type);
			labDesc.text = pet.GetDesc();

			labHeight.text = pet.height.ToString() + "m";
			labWeight.text = pet.weight.ToString() + "kg";

			sprBall.spriteName = "handbook_ball";
			sprIcon.color = Color.white;
		}
		
		// The id is padded to three digits, so id 7 shows "007".
		labIdName.text = pet.id.ToString("D3") + "  " + pet.GetName();
		labAttr0.text = pet.Attr1;
		labAttr1.text = pet.Attr2;

		// The sprite name comes from the two-digit attribute index, so attr_i[0] = 3 gives
		// "attr03-1".
		sprAttr0.spriteName = "attr" + pet.attr_i[0].ToString("D2") + "-1";
		sprAttr1.spriteName = "attr" + pet.attr_i[1].ToString("D2") + "-1";
		
		// Both gender sprites follow the same non_sex test.
		sprMale.enabled = pet.non_sex == 0;
		sprFemale.enabled = pet.non_sex == 0;

		labEggGroup.text = pet.egg_class;

		PetDetail.SetPetIcon(pet, sprIcon, 80);
	}
}
