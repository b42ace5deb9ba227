/*
 * Fills a skill detail panel from SkillInfo. Show creates the dialog and stores the skill id.
 * Start, which Unity runs later, reads that id and fills every label and sprite, so the id must be
 * set before the first frame.
 */
using UnityEngine;
using DaldeDor;

public class DlgSkillDetail : MonoBehaviour {

    public UILabel labSkillType;
    public UISprite sprSkillType;
    public UILabel labSkillPower;
    public UILabel labSkillHitRate;
    public UILabel labSkillDesc;
    public UISprite sprBg;
    public UISprite sprAttr;
    public UILabel labPP;
    public UILabel labAttr;
    public UILabel labSkName;
    public UIButton btnClose;

    int mySkillId;
	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(()=> {
            Destroy(gameObject);
        }));

        SkillInfo skill = SkillInfo.GetInfo(mySkillId);
        labSkillType.text = StrInfo.GetVal(skill.tp);
        sprSkillType.spriteName = "sk_type_" + skill.type_i.ToString();
        // Zero or negative power or hit rate is shown as a dash placeholder instead of a number.
        labSkillPower.text = skill.power > 0 ? skill.power.ToString() : "--";
        labSkillHitRate.text = skill.hitrate > 0 ? skill.hitrate.ToString() : "--";
        labSkillDesc.text = StrInfo.GetFormatVal(skill.GetDesc());
        // The attribute index is zero-padded to two digits, so attribute 5 gives sprite names
        // attr05-3 for the background and attr05-1 for the icon.
        sprBg.spriteName = "attr" + skill.attr_i.ToString("D2") + "-3";
        sprAttr.spriteName = "attr" + skill.attr_i.ToString("D2") + "-1";
        labAttr.text = AttrInfo.GetInfo(skill.attr_i).GetName();
        labPP.text = "PP " + skill.pp.ToString();
        labSkName.text = skill.GetName();
    }

    public static void Show(int skId)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgSkillDetail");
        go.GetComponent<DlgSkillDetail>().mySkillId = skId;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
