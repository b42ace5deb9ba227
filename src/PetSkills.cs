/*
 * Shows a pet's skills as a column of slot widgets beside a detail panel, and lets the player
 * forget or cast the selected skill. SetPet copies the pet's skill ids into arrSkId, builds the
 * slot objects on its first call, and tells each slot to refresh with this component as owner.
 * Slots report taps through OnSelSkill, which either fills the detail panel or fires the caller's
 * selection callback. The shared curIdx picks the skill used by the detail panel, the cast button
 * and the forget flow, so SetPet must run before any tap.
 */
using UnityEngine;

using DaldeDor;
public class PetSkills : MonoBehaviour
{

    /// <summary>
    /// Five entries: the first ones hold the pet's current skills, and index 4 holds a skill being
    /// learned.
    /// </summary>
    public int[] arrSkId = new int[5];

    /// <summary>
    /// Created on the first SetPet call only, with 4 or 5 entries depending on that call's
    /// skToLearn.
    /// </summary>
    PetSkillInDlgPetDetail[] skills;
    public UIButton btnForget;
    public UILabel labSkillType;
    public UISprite sprSkillType;
    public UILabel labSkillPower;
    public UILabel labSkillHitRate;
    public UILabel labSkillDesc;
    public GameObject skillContainer;
    public UISprite sprBg;

    public UIButton btnCast;
    // Start is called before the first frame update
    void Start()
    {
        btnForget.onClick.Add(new EventDelegate(OnForgetSkill));
        // Moves the type icon into place and hides the text label, so the skill type is shown only
        // as an icon.
        sprSkillType.transform.localPosition = new Vector3(221, 0, 0);
        labSkillType.enabled = false;

        btnCast.onClick.Add(new EventDelegate(OnBtnCast));
    }


    private void OnBtnCast()
    {
        MainRoleCtrl.cs.WantCastSkill(arrSkId[curIdx]);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public PetData curPet;

    bool bTweenDetailPanel = true;

    public int curIdx = 0;
    DelegateIntParam selCallback;
    bool bForFight = false;

    bool enableCastBtn = false;
    public void SetPet(PetData pet, DelegateIntParam onSel, int skToLearn = 0, bool bForFightAction = false, bool tweenDetailPanel = true, bool enableBtnCast = false)
    {
        selCallback = onSel;
        bForFight = bForFightAction; bTweenDetailPanel = tweenDetailPanel; this.enableCastBtn = enableBtnCast;


        if (bForFight)
        {
            transform.localPosition = new Vector3(0, 40, 0);
        }
        // Forgetting is offered only outside fights, when no skill is being learned, and when the
        // pet's uid equals the main role serial.
        btnForget.gameObject.SetActive((!bForFight)
        && (skToLearn == 0) && (pet.uid == WorldProxy.instance.mainRoleSerial)
        );
        for (int i = 0; i < pet.skills.Length; i++)
        {
            arrSkId[i] = pet.skills[i];
        }

        if (skToLearn > 0)// if learn a skill, need show 5th skill slot
        {
            arrSkId[4] = skToLearn;
        }



        curPet = pet;
        if (null == skills)
        {
            // Later calls reuse these slots even if their skToLearn differs from the first call's.
            skills = new PetSkillInDlgPetDetail[skToLearn > 0 ? 5 : 4];
            if (!bForFight)
            {
                // Runs only while the slots are being created, so the 100-unit drop does not build
                // up over repeated SetPet calls.
                skillContainer.transform.localPosition
                += new Vector3(0, -100, 0);
            }


            GameObject prefSkill = Resources.Load("Dlg/Prefab/SkillInPetDetail") as GameObject;
            for (int i = 0; i < skills.Length; i++)
            {
                GameObject goSkill = GameObject.Instantiate(prefSkill);
                goSkill.transform.parent = skillContainer.transform;
                goSkill.transform.localScale = Vector3.one;
                // Slots are stacked 134 units apart; the fifth (i = 4) sits at y = -536 and is
                // indented 40 units to the left.
                goSkill.transform.localPosition = new Vector3(
                i >= 4 ? -40 : 0, -i * 134, 0);

                skills[i] = goSkill.GetComponent<PetSkillInDlgPetDetail>();
            }

        }

        for (int i = 0; i < skills.Length; i++)
        {
            skills[i].SetPetSkill(this, i, bForFight, false);
        }

        if (!bForFight)
        {
            // Outside fights, the first skill's details appear as soon as the pet is set.
            ShowSkillInfo(0);
        }
    }

    /// <summary>
    /// In fight mode curIdx is updated first, so every tap reaches the callback. Otherwise, if
    /// curIdx is 0, tapping slot 2 shows its info, and tapping slot 2 again calls selCallback(2),
    /// or toggles the panel when there is no callback.
    /// </summary>
    public void OnSelSkill(int skillIdx)
    {
        if (bForFight)
        {
            curIdx = skillIdx;
        }

        if (curIdx != skillIdx)
        {


            ShowSkillInfo(skillIdx);


        }
        else
        {
            if (selCallback != null)
            {
                selCallback(skillIdx);
            }
            else// just show skill info;tap directly on skill buttons
            {
                ShowSkillInfo(skillIdx);
            }
        }


    }

    public void ShowSkillInfo(int skillIdx)
    {
        if (bTweenDetailPanel)
        {
            // A negative x means the panel is hidden, so it slides in. Re-showing the skill that
            // is already open slides the panel out to -400 and skips the refresh.
            if (sprBg.transform.localPosition.x < 0)
            {
                TweenPosition.Begin(sprBg.gameObject, 0.3f, Vector3.zero);
            }
            else
            {
                if (curIdx == skillIdx)
                {
                    TweenPosition.Begin(sprBg.gameObject, 0.3f, new Vector3(-400, 0, 0));
                    return;
                }
            }
        }
        else
        {
            sprBg.transform.localPosition = Vector3.zero;
        }


        curIdx = skillIdx;
        SkillInfo info = SkillInfo.GetInfo(arrSkId[curIdx]);

        labSkillType.text = StrInfo.GetVal(info.tp);
        sprSkillType.spriteName = "sk_type_" + info.type_i;
        // A power or hit rate of zero or less is shown as "--".
        labSkillPower.text = (info.power > 0) ? info.power.ToString() : "--";
        labSkillHitRate.text = (info.hitrate > 0) ? info.hitrate.ToString() : "--";

        labSkillDesc.text = StrInfo.GetFormatVal(info.GetDesc());

        // The background follows the skill's attribute; for example, attr_i 5 gives "attr05-3".
        sprBg.spriteName = "attr" + info.attr_i.ToString("D2") + "-3";

        // The cast button needs both the SetPet flag and a positive "EnCast" plus id constant,
        // which defaults to 0.
        btnCast.gameObject.SetActive(this.enableCastBtn && (ConstVal.GetVal("EnCast" + info.id, 0) > 0));
    }

    void OnForgetSkill()
    {
        // A pet with only one skill cannot forget it; a two-second message and a sound are shown
        // instead.
        if (curPet.SkillCount <= 1)
        {
            DlgMsg.Show(StrInfo.GetVal("keep_last_one"), 2f, null);
            ResMgr.PlaySndForCond("界面点击错误");
            return;
        }
        DlgConfirm.Show(string.Format(StrInfo.GetVal("sure_forget_skill"), SkillInfo.GetInfo(arrSkId[curIdx]).GetName()), OnConfirmForgetSkill, null);
    }

    void OnConfirmForgetSkill(object paramObj)
    {
        RemovePetSkill(curPet, arrSkId[curIdx]);

        // After forgetting, the panel goes back to slot 0.
        ShowSkillInfo(0);

    }

    /// <summary>
    /// Removes the skill from the local pet data first, then sends the pet guid and skill id to the
    /// server.
    /// </summary>
    public static void RemovePetSkill(PetData curPet, int skillId)
    {
        curPet.RemoveSkill(skillId);

        LitJson.JsonData js = new LitJson.JsonData();
        js["pet"] = curPet.guid;
        js["skill"] = skillId;

        WorldProxy.instance.SendDataToServer("RemovePetSkill", js);

        ResMgr.PlaySndForCond("界面遗忘招式");
    }



}
/// <summary>
/// Inherits all of PetSkills unchanged.
/// </summary>
public class PetSkillsZ : PetSkills
{
}
