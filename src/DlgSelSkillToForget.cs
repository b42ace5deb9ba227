/*
 * Runs the dialog in which a pet with no free skill slot either gives up a new skill or drops an
 * existing one to learn it. Show opens the dialog prefab and calls SetData at once, and Unity runs
 * Start later, so the pet, the new skill id and the callback are already stored when Start builds
 * the panels. Whatever the player chooses reaches the caller through one DelegateReplaceSkill
 * call, with the same pet, new skill id and caller's param.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

/// <summary>
/// skToForget is 0 when the player gives up the new skill, and a positive skill id when that skill
/// is to be replaced.
/// </summary>
public delegate void DelegateReplaceSkill(PetData pet, int skToForget, int skToLearn, object param);

public class DlgSelSkillToForget : MonoBehaviour {
	public UIButton btnBack;
	public UILabel labComment;
	public GameObject bgNormal;
	public GameObject bgFight;
	public UIButton btnNewSkill;
	public PetSkillDetail skDetail;

	private PetData myPet;
	private DelegateReplaceSkill func;
	private object callbackParam;
	private int skillIdToLearn;

	void Start() {
		btnNewSkill.onClick.Add (new EventDelegate (OnTapNewSkill));

		// An active fight changes the layout: the fight background is dimmed to 0.2 alpha and the
		// pet detail panel is left out.
		bool inFight = WorldProxy.instance.curFight != null;

		bgNormal.SetActive (!inFight);
		bgFight.SetActive (inFight);

		btnBack.onClick.Add (new EventDelegate (OnBtnBack));

		if (inFight) {
			bgFight.GetComponent<UIWidget> ().alpha = 0.2f;
		} else {
			// The panel is parented to the dialog and its scale and position are reset, so it sits
			// at the dialog's origin at native size.
			GameObject kk = Instantiate(Resources.Load("Dlg/prefab/PetDetailInfo")) as GameObject;
			kk.transform.parent = transform;
			kk.transform.localScale = Vector3.one;
			kk.transform.localPosition = Vector3.zero;

			kk.GetComponent<PetDetail>().SetPet(myPet, false);
		}

		GameObject go = Instantiate(Resources.Load("Dlg/prefab/PetSkills")) as GameObject;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		// The skill list reports the tapped slot index back through OnSelSkill.
		go.GetComponent<PetSkills>().SetPet(myPet, OnSelSkill, skillIdToLearn, false,true,false);
	}

	void OnTapNewSkill() {
		DlgSkillDetail.Show (skillIdToLearn);
	}

	void OnBtnBack() {
		DlgConfirm.Show(StrInfo.Format("确定要放弃学习技能{0}？", SkillInfo.GetInfo(skillIdToLearn).GetName()), OnConfirmCancel);
	}

	void OnConfirmCancel(object param, int resp) {
		if (resp == 0) {
			// Only response 0 counts as giving up; the 0 passed as skToForget tells the callback
			// that no skill was replaced.
			func (myPet,0, skillIdToLearn, callbackParam);
			Destroy(gameObject);
            ResMgr.PlaySndForCond("关闭界面");
        }
	}

	void OnSelSkill(int skillIdx) {
		// The confirmation dialog turns the slot index into a skill id and hands it to
		// OnConfirmForgetSkillReturn.
		DlgConfirmForgetSkill.Show (myPet, skillIdToLearn, skillIdx, OnConfirmForgetSkillReturn);
	}

	public void OnConfirmForgetSkillReturn(int skIdToForget) {
		// A non-positive id leaves this dialog open so another skill can be picked. Unity's
		// Destroy takes effect at the end of the frame, so the callback below still runs with
		// these fields set.
		if (skIdToForget > 0) {
			Destroy (gameObject);
			func (myPet, skIdToForget, skillIdToLearn, callbackParam);
		}
	}

	void SetData(PetData pet, int newSkillId, DelegateReplaceSkill callback, object param) {
		callbackParam = param;
		myPet = pet;
		skillIdToLearn = newSkillId;
		func = callback;
		// The comment label is filled from a format string: {0} is the pet's name and {1} is the
		// new skill's name.
		labComment.text = string.Format (StrInfo.GetFormatVal("dlgitems_seltoforget"), myPet.GetName(), SkillInfo.GetInfo(newSkillId).GetName());
		skDetail.SetSkill (skillIdToLearn);
	}

	void Update(){
	}

	public static void Show(PetData pet, int newSkillId, DelegateReplaceSkill callback, object callbackParam) {
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgSelSkillToForget");

		go.GetComponent<DlgSelSkillToForget> ().SetData (pet, newSkillId, callback, callbackParam);
	}
}
