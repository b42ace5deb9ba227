/*
 * The close-up view page of a handbook pet, driven by the DlgHandbookDetail passed to Refresh.
 * Left and right step dlg.curSub through petHis.listData, up and down change the pet through
 * SetPrev/SetNext(true), and Back hides this view. Face and Play toggle the dialog's petAni and
 * relabel their buttons. Refresh draws the pet's data, the current entry's sex and shiny marks,
 * and a progress bar for the entry position.
 */
using UnityEngine;
using DaldeDor;

public class HandbookLook : MonoBehaviour
{
	public UIButton btnLeft;
	public UIButton btnRight;
	public UIButton btnUp;
	public UIButton btnDown;
	public UISprite sprPetIcon;
	public UILabel labIdName;
	public UILabel labName;
	public UILabel labHeight;
	public UILabel labWeight;
	public UIButton btnBack;
	public UIButton btnCry;
	public UIButton btnFace;
	public UILabel labFace;
	public UIButton btnPlay;
	public UISprite sprMale;
	public UISprite sprFemale;
	public UISprite sprAttr0;
	public UILabel labAttr0;
	public UISprite sprAttr1;
	public UILabel labAttr1;
	public UIProgressBar bar;
	public UISprite sprShiny;
	
	DlgHandbookDetail dlg;

	// Use this for initialization
	void Start ()
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnFace.onClick.Add(new EventDelegate(OnBtnFace));
		// The default click sound is off for this button; OnBtnCry plays the pet's cry instead.
		btnCry.playSndOnClick = false;
		btnCry.onClick.Add(new EventDelegate(OnBtnCry));
		btnPlay.onClick.Add(new EventDelegate(OnBtnPlay));
		btnUp.onClick.Add(new EventDelegate(OnBtnUp));
		btnDown.onClick.Add(new EventDelegate(OnBtnDown));
		btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
		btnRight.onClick.Add(new EventDelegate(OnBtnRight));
	}

	void OnBtnLeft()
	{
		dlg.SetLeft();
	}

	void OnBtnRight()
	{
		dlg.SetRight();
	}
	
	void OnBtnUp()
	{
		dlg.SetPrev(true);
	}
	
	void OnBtnDown()
	{
		dlg.SetNext(true);
	}
	
	void OnBtnBack()
	{
		dlg.ShowView(false);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	void OnBtnFace()
	{
		// The facing is toggled first, then bShowBack is read back to choose the label.
		dlg.petAni.ShowBack(!dlg.petAni.bShowBack);
		labFace.text = dlg.petAni.bShowBack ? StrInfo.GetVal("正面") : StrInfo.GetVal("反面");
	}
	
	void OnBtnCry()
	{
		PetDetail.PetCry(dlg.curPet);
	}

	void OnBtnPlay()
	{
		// The button shows the start sprite while paused and the stop sprite while playing.
		dlg.petAni.Pause(!dlg.petAni.bPaused);
		btnPlay.normalSprite = dlg.petAni.bPaused ? "handbook_btn_start" : "handbook_btn_stop";
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Refresh(DlgHandbookDetail dlgParent)
	{
		dlg = dlgParent;

		DaldeDor.PetInfo pit = dlg.curPet;
		// With no entries the page keeps its earlier values; this return also prevents indexing
		// listData[curSub] below.
		if (dlg.petHis.listData.Count == 0)
		{
			return;
		}
		
		// For example, curSub 1 with 4 entries gives (1+1)/4 = 0.5.
		bar.value = (dlg.curSub + 1) * 1.0f / dlg.petHis.listData.Count;
		
		labIdName.text = pit.id.ToString("D3") + "  " + pit.GetName();
		labName.text = StrInfo.GetVal(pit.class_type);
		labAttr0.text = DaldeDor.AttrInfo.GetInfo(pit.attr_i[0]).GetName();
		labAttr1.text = string.Empty;
		// The second attribute's name is shown only when attr_i[1] > 0, but its sprite is set
		// either way.
		if (pit.attr_i[1] > 0)
		{
			labAttr1.text = DaldeDor.AttrInfo.GetInfo(pit.attr_i[1]).GetName();
		}

		sprAttr0.spriteName = "attr" + pit.attr_i[0].ToString("D2") + "-1";
		sprAttr1.spriteName = "attr" + pit.attr_i[1].ToString("D2") + "-1";

		labFace.text = dlg.petAni.bShowBack ? StrInfo.GetVal("正面") : StrInfo.GetVal("反面");
		labHeight.text = pit.height.ToString() + "m";
		labWeight.text = pit.weight.ToString() + "kg";
		
		// non_sex > 0 hides both signs. sex_diff > 0 shows only the current entry's sex (1 for
		// male, 0 for female). Otherwise both signs show.
		if (pit.non_sex > 0)
		{
			sprMale.enabled = false;
			sprFemale.enabled = false;
		}
		else if (pit.sex_diff > 0)
		{
			sprMale.enabled = dlg.petHis.listData[dlg.curSub].sex == 1;
			sprFemale.enabled = dlg.petHis.listData[dlg.curSub].sex == 0;
		}
		else
		{
			sprMale.enabled = true;
			sprFemale.enabled = true;
		}
		
		sprShiny.enabled = dlg.petHis.listData[dlg.curSub].shiny > 0;

		PetDetail.SetPetIcon(pit, sprPetIcon, 80);
		
		// Left is disabled at the first entry and right at the last; the collider is switched too,
		// so a tap does nothing.
		btnLeft.SetState((dlg.curSub > 0) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		btnLeft.GetComponent<BoxCollider2D>().enabled = dlg.curSub > 0;

		btnRight.SetState((dlg.curSub < dlg.petHis.listData.Count - 1) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		btnRight.GetComponent<BoxCollider2D>().enabled = dlg.curSub < dlg.petHis.listData.Count - 1;
	}
}
