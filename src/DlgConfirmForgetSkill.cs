/*
 * Lets the player browse the pet's four current skills plus a new one and pick one to drop. The
 * five ids sit in skills, slots 0–3 for the current skills and slot 4 for the new one, and the
 * arrows cycle curIdx through them. The confirm button returns the shown skill's id; cancel
 * returns 0.
 */
using UnityEngine;
using DaldeDor;

public class DlgConfirmForgetSkill : MonoBehaviour
{
	public UISprite sprBg;
	public UISprite sprAttr;
	public UISprite sprClass;

	public UILabel labName;
	public UILabel labPP;
	public UILabel labAttr;
	public UILabel labPower;
	public UILabel labHitrate;
	public UILabel labDesc;
	public UILabel labBtn0;
	public UILabel labBtn1;
	
	public UIButton btnLeft;
	public UIButton btnRight;
	public UIButton btn0;
	public UIButton btnCancel;

	PetData myPet;
	int[] skills = new int[5];
	int curIdx;
	DelegateIntParam funcBack;

	void Start () {
		btn0.onClick.Add(new EventDelegate(OnBtn0Click));
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
		btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
		btnRight.onClick.Add(new EventDelegate(OnBtnRight));
	}

	void OnBtn0Click() {
		funcBack(skills[curIdx]);
		Destroy(gameObject);
	}

	void OnBtnCancel() {
		funcBack(0);
		Destroy(gameObject);
	}

	/// <summary>
	/// The arrows wrap around: left from 0 goes to 4, and right from 4 goes to 0.
	/// </summary>
	void OnBtnLeft() {
		curIdx--;
		if (curIdx < 0) {
			curIdx = 4;
		}
		Refresh();
	}

	void OnBtnRight() {
		curIdx++;
		if (curIdx > 4) {
			curIdx = 0;
		}
		Refresh();
	}

	void Update() {

	}

	/// <summary>
	/// Sprite names come from the attribute id padded to two digits, so attr_i 3 gives "attr03-4"
	/// for the background and "attr03-1" for the icon.
	/// </summary>
	void Refresh() {
		SkillInfo	info = SkillInfo.GetInfo(skills[curIdx]);
		sprBg.spriteName = "attr" + info.attr_i.ToString("D2") + "-4";
		sprAttr.spriteName = "attr" + info.attr_i.ToString("D2") + "-1";
		sprClass.spriteName = "sk_type_" + info.type_i.ToString();
		labName.text = info.GetName();
		
		// Slots 0–3 show the pet's remaining PP; slot 4 is the new skill, so it shows full PP.
		// Power and hit rate of 0 or less show "--".
		var n = curIdx < 4 ? myPet.ppRemain[curIdx] : info.pp;
		labPP.text = "PP  " + n.ToString() + "/" + info.pp.ToString();

		labAttr.text = AttrInfo.GetInfo(info.attr_i).GetName();
		labPower.text = info.power > 0 ? info.power.ToString() : "--";
		labHitrate.text = info.hitrate > 0 ? info.hitrate.ToString() : "--";
		labDesc.text = info.GetDesc();

		labBtn1.text = StrInfo.GetVal("返回招式选择");
		labBtn0.text = StrInfo.GetVal(curIdx < 4 ? "忘记此招式" : "放弃学习招式");
	}

	/// <summary>
	/// Needs at least four entries in pet.skills and, for later Refresh calls, in ppRemain. Slot 4
	/// always holds the new skill id.
	/// </summary>
	void SetData(PetData pet, int newSkId, int curSelSkIdx, DelegateIntParam callback) {
		for (int i = 0; i < 4; ++i) {
			skills[i] = pet.skills[i];
		}
		skills[4] = newSkId;
		curIdx = curSelSkIdx;
		funcBack = callback;
		myPet = pet;
		Refresh();
	}

	public static void Show(PetData pet, int newSkId, int idx, DelegateIntParam callback) {
		GameObject dlgObj = DlgUtil.ShowDlg("Dlg/DlgConfirmForgetSkill");
		var dlg = dlgObj.GetComponent<DlgConfirmForgetSkill>();
		dlg.SetData(pet, newSkId, idx, callback);
	}
}
