/*
 * Fills one fight skill button from a pet's skill. A skill id of 0 hides the button. Otherwise the
 * button shows the skill's name, its type text from StrInfo and its pp value.
 */
using UnityEngine;
using DaldeDor;

public class FightSkillBtn : MonoBehaviour
{
    public UISprite sprBg;
    public UILabel labSkillName;
    public UILabel labSkillType;

    public UILabel labPP;

    // Use this for initialization
    void Start()
    {
    }

    public void SetPetSkill(PetData pet, int skillId)
    {
        if (skillId == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        SkillInfo info = pet.GetSkill(skillId);
        labSkillName.text = info.GetName();
        labSkillType.text = StrInfo.GetVal(info.tp);
        labPP.text = info.pp.ToString();
    }

    void Update()
    {

    }
}
