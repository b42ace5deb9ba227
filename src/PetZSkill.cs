/*
 * Drives one skill button in the fight skill list. SetPetSkill stores the selection callback and
 * slot index, hides the button for an empty id, and otherwise fills in the name, attribute icon
 * and an effectiveness label. Effectiveness multiplies the skill attribute's rates against both
 * attributes of fighter 0's current pet, then maps the product to one of four styled texts.
 * Tapping the button returns the slot index to the callback, and the info button shows the skill's
 * name and description.
 */
using UnityEngine;
using DaldeDor;
public class PetZSkill : MonoBehaviour
{
    public UILabel labSkillName;
    public UILabel labSkillType;
    public UILabel labPP;
    public UISprite sprType;
    public GameObject sprSel;
    public UIButton btnInfo;
    public UILabel labEffect;


    public GameObject goForFight;
    public GameObject goContainer;

    DelegateIntParam callback;
    int callbackParam;
    int myId;
    SkillInfo myInfo;

    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnSel));

        btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
        sprSel.SetActive(false);
    }

    void OnSel()
    {
        // Passes back the slot index given to SetPetSkill, not the skill id.
        callback(callbackParam);
    }

    void OnBtnInfo()
    {
        DlgTips.Show(myInfo.GetName(), myInfo.GetDesc());
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetPetSkill(int skId, DelegateIntParam callbackOnSel, int idx)
    {
        callback = callbackOnSel;
        callbackParam = idx;

        myId = skId;
        myInfo = SkillInfo.GetInfo(myId);

        goForFight.SetActive(true);
        // An id of zero or less hides the whole button and stops here, so empty slots show
        // nothing.
        goContainer.SetActive(myId > 0);

        gameObject.SetActive(myId > 0);
        if (myId <= 0)
        {
            return;
        }
        GetComponent<BoxCollider2D>().enabled = (myId > 0);
        SkillInfo info = myInfo;



        labSkillName.text = info.GetName();
        // Skills whose pp is not 1 get a "Z" before their name.
        if (info.pp != 1)
        {
            labSkillName.text = "Z" + info.GetName();
        }
        labSkillType.text = AttrInfo.GetInfo(info.attr_i).GetName();
        labPP.gameObject.SetActive(false);
        sprType.spriteName = "attr" + info.attr_i.ToString("D2") + "-1";

        // The effect line is hidden for skills with type_i 2, and also when the fight's
        // NoPreShowSkEff property is positive.
        labEffect.transform.parent.gameObject.SetActive(info.type_i != 2);

        if (WorldProxy.instance.curFight != null &&
      WorldProxy.instance.curFight.propMgr.GetPropInt("NoPreShowSkEff") > 0
          )
        {
            labEffect.transform.parent.gameObject.SetActive(false);
        }


        PetData curPet
        = WorldProxy.instance.curFight.GetUpFighter(0).curPet;

        double rate = AttrInfo.GetRate(info.attr,
                curPet.info.attr[0]);
        double rate_2 = AttrInfo.GetRate(info.attr,
             curPet.info.attr[1]);

        Debug.Log("xiangke=" + rate + "," + rate_2);

        // The two rates combine by multiplying; for example, 2 and 0.5 give 1.0, which counts as
        // normal.
        rate = rate * rate_2;


        if (WorldProxy.instance.curFight != null &&
        WorldProxy.instance.curFight.propMgr.GetPropInt("AttrShift") > 0
            )
        {
            // AttrShift inverts the result: immune or weak matchups become 2, strong ones become
            // 0.5, and ones between 0.9 and 1.1 stay as they are.
            if (rate < 0.1)
                rate = 2;
            else
                if (rate < 0.9)
                rate = 2;
            else
                    if (rate > 1.1)
                rate = 0.5;
        }

        // The thresholds are: below 0.1 no effect in red, below 0.9 low effect in lavender, above
        // 1.1 high effect in gold, and otherwise normal in grey.
        if (rate < 0.1)
        {//  null

            labEffect.gradientTop = new Color(218 / 255f, 52 / 255f, 52 / 255f);
            labEffect.gradientBottom = new Color(152 / 255f, 30 / 255f, 30 / 255f);
            labEffect.applyGradient = true;
            labEffect.text = StrInfo.GetVal("no_effect");
        }
        else
        {
            if (rate < 0.9)
            {// not very effect
                labEffect.gradientTop = new Color(192 / 255f, 216 / 255f, 254 / 255f);
                labEffect.gradientBottom = new Color(157 / 255f, 131 / 255f, 204 / 255f);
                labEffect.applyGradient = true;
                labEffect.text = StrInfo.GetVal("low_effect");
            }
            else
            {
                if (rate > 1.1)
                {//very effect
                    labEffect.gradientTop = new Color(0xdd / 255f, 0xcf / 255f, 0x83 / 255f);
                    labEffect.gradientBottom = new Color(193 / 255f, 144 / 255f, 42 / 255f);
                    labEffect.applyGradient = true;
                    labEffect.text = StrInfo.GetVal("high_effect");
                }
                else
                {// normal efft
                    labEffect.gradientTop = new Color(0xDA / 255f, 0xDA / 255f, 0xDA / 255f);
                    labEffect.gradientBottom = new Color(152 / 255f, 152 / 255f, 152 / 255f);
                    labEffect.applyGradient = true;
                    labEffect.text = StrInfo.GetVal("normal_effect");
                }
            }

        }
    }
}
