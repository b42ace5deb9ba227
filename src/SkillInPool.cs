/*
 * Shows one skill in a skill pool list, looked up by id, and opens its detail dialog on tap.
 */
using UnityEngine;

public class SkillInPool : MonoBehaviour {
	public UILabel labName;
	public UILabel labAttr;
	public UISprite sprAttr;
	public UILabel labPP;
	public UILabel labLearn;
	public UIButton btn;
	int mySkillId;
	// Use this for initialization
	void Start () {
		this.btn.onClick.Add( new EventDelegate(this.OnBtnTap));
	}
	void OnBtnTap(){
		DlgSkillDetail.Show(this.mySkillId);
	}

	// Update is called once per frame
	void Update () {
	}
	// learnType只有查看且是宠物的技能池才有区分宠物现在能不能学，
	// 否则传入的应该是空串
	public void SetSkill( int skId, string learnType){
		// The id is kept for the tap handler.
		this.mySkillId = skId;
		DaldeDor.SkillInfo skInfo = DaldeDor.SkillInfo.GetInfo(skId);
		labName.text = skInfo.GetName();
		labPP.text = "PP " + skInfo.pp.ToString();
		// The sprite name is attr plus the two-digit attribute plus -1, so attribute 5 gives
		// attr05-1.
		this.sprAttr.spriteName = "attr" + skInfo.attr_i.ToString("D2") + "-1";
		this.labAttr.text = DaldeDor.AttrInfo.GetInfo( skInfo.attr_i).GetName();
		this.labLearn.text = learnType;
	}
}
