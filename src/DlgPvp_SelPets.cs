/*
 * Runs the pre-battle pet pick. Start moves the monitored side's selectable pets into ftPool, and
 * RefreshSelPart shows them two at a time. Each tap runs PlaySel, which adds the chosen pet to the
 * player's teamList[0] and the other pet of the pair to the enemy's teamList[1], then redraws both
 * rows. When the pool runs out, the chosen button indexes go to the server as "PvpSelPets", and a
 * 0.2-second repeat keeps the countdown label current. Show must set the fight field before Start
 * runs, because every step reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;
using LitJson;

public class DlgPvp_SelPets : MonoBehaviour
{
    public UISprite sprBg;
    public GameObject[] container;
    public UILabel[] labName;
    public UILabel labTime;
    public GameObject goSel;
    public PetIconInPvpTeam[] myPets;
    public PetIconInPvpTeam[] enemyPets;

    public PetIconInPvpTeam[] petOnSel;
    public UIButton[] btnSel;
    public UILabel[] labTx;
    public UILabel[] labXg;
    public PetSkillInDlgPetDetail[] skills;

    public UILabel labTitle;
    public UILabel[] labPetName;
    FightProxy fight;
    
    /// <summary>
    /// Pets still waiting to be picked. RefreshSelPart reads pets 0 and 1 as the current pair, and
    /// PlaySel removes both after each tap.
    /// </summary>
    FightTeam ftPool;
    int selMax = 6;
    int totalMax = 6;
    /// <summary>
    /// Button index (0 or 1) of each pick, in order, sent to the server once the pool is empty.
    /// </summary>
    List<int> mySelList = new List<int>();
    /// <summary>
    /// Set while PlaySel's animation runs, so a second tap before the 0.5-second wait ends is
    /// ignored.
    /// </summary>
    bool selBusy = false;

    void Start()
    {
        sprBg.spriteName = DlgPvp_PageFight.modeBg[fight.propMgr.GetPropInt("mode")];

        if (fight.propMgr.GetPropInt("activity") >= 100) sprBg.spriteName = "battle_base_bg4";

        labName[0].text = fight.personList[fight.monitorFightSide].id.name;
        labName[1].text = fight.personList[1-fight.monitorFightSide].id.name;

        selMax = fight.propMgr.GetPropInt("selMax");
        totalMax = fight.propMgr.GetPropInt("totalMax");
        // A totalMax of 0 falls back to the current team size, so notSelCount becomes team size
        // minus selMax.
        if (totalMax == 0) totalMax = fight.fighters[fight.monitorFightSide].team.PetCount();

        // RefreshEnemyPets and PlaySel both use teamList[1] as the enemy's picks, so it has to
        // exist before either runs.
        if (fight.fighters[fight.enemyFightSide].teamList.Count < 2)
        {
            fight.fighters[fight.enemyFightSide].teamList.Add(new FightTeam());
        }

        ftPool = new FightTeam();


        // Example: totalMax 6 and selMax 4 give notSelCount 2, so pets 2 to 5 go into the pool and
        // the team is cut back to pets 0 and 1.
        if (fight.fighters[fight.monitorFightSide].myState < 2)
        {
            int notSelCount = totalMax - selMax;
            for (int i = notSelCount; i < fight.fighters[fight.monitorFightSide].team.PetCount(); i++ )
            {
                ftPool.pets.Add(fight.fighters[fight.monitorFightSide].team.pets[i]);                
            }

            // Removing at notSelCount again and again drops the tail that was just copied into the
            // pool.
            while (fight.fighters[fight.monitorFightSide].team.PetCount() > notSelCount)
            {
                fight.fighters[fight.monitorFightSide].team.pets.RemoveAt(notSelCount);     // 这些上场的不能下场
            }
        }

        for (int i = 0; i < 2; i++)
        {
            // The button's name carries its index, which OnBtnSel reads back through
            // UIButton.current.
            btnSel[i].gameObject.name = i.ToString();
            btnSel[i].onClick.Add(new EventDelegate(OnBtnSel));
        }

        labTitle.text = StrInfo.GetVal("选择你的精灵");
        RefreshMyPets();
        RefreshEnemyPets();
        RefreshSelPart();

        InvokeRepeating("RefreshRemainSeconds", 0.2f, 0.2f);
    }

    void RefreshMyPets()
    {
        int notSelCount = totalMax - selMax;

        FightTeam ft = fight.fighters[fight.monitorFightSide].teamList[0];

        // With notSelCount 2 and selMax 4, slots 0-1 hold the fixed pets, 2-3 stay blank until
        // picks fill them, 4-5 show SetPet0, and any slot from totalMax on stays blank.
        for (int i = 0; i < 6; i++)
        {
            if (i < ft.pets.Count)
            {
                myPets[i].SetPet(ft.pets[i]);
            }
            else if (i < notSelCount + selMax/2)
            {
                myPets[i].SetBlank();   // 还没有选择上去
            }
            else if (i < totalMax)
            {
                myPets[i].SetPet0(); // 已淘汰
            }
            else
            {
                myPets[i].SetBlank();
            }
        }
    }
    void RefreshEnemyPets()
    {
        int notSelCount = totalMax - selMax;


        FightTeam ft = fight.fighters[fight.enemyFightSide].teamList[0];

        for (int i = 0; i < 6; i++)
        {
            if (i < notSelCount && i < ft.pets.Count)   // 固定的上场精灵
            {
                enemyPets[i].SetPet(ft.pets[i]);
            }
            else if (i < notSelCount + selMax/2)        // 选上场的精灵
            {
                // Enemy pick slot i maps to teamList[1] entry i - notSelCount, and shows the pet
                // only once that many picks exist.
                if (fight.fighters[fight.enemyFightSide].teamList[1].PetCount() > i - notSelCount)  // 对方已经选了
                {
                    enemyPets[i].SetPet(fight.fighters[fight.enemyFightSide].teamList[1].pets[i-notSelCount]);
                }
                else
                {
                    enemyPets[i].SetPet0();
                }
                
            }
            else if (i < totalMax)
            {
                enemyPets[i].SetPet0(); // 已淘汰
            }
            else
            {
                enemyPets[i].SetBlank();
            }
        }
    }

    void RefreshSelPart()
    {
        // Both slots are filled here, so the pool must hold at least two pets, each with four
        // skills.
        if (ftPool.PetCount() > 0)
        {
            // The panels start 1800 units off each side and slide in to ±180 over 0.3 seconds.
            container[0].transform.localPosition = new Vector3(-1800, -80);
            container[1].transform.localPosition = new Vector3(1800, -80);

            for (int i = 0; i < 2; i++)
            {
                petOnSel[i].SetPet(ftPool.pets[i]);
                labTx[i].text = StrInfo.Format("特性:{0}", SpecAttrInfo.GetInfo(ftPool.pets[i].tx).GetName());
                labXg[i].text = StrInfo.Format("性格:{0}", NatureInfo.GetInfo(ftPool.pets[i].xg).GetName());
                labPetName[i].text = ftPool.pets[i].GetName();

                for (int k = 0; k < 4; k++)
                {
                    // Skill widgets are laid out four per pet, so pet 1's skills use entries 4 to
                    // 7.
                    skills[i*4+k].SetSkill(ftPool.pets[i].skills[k]);
                }
            }

            TweenPosition.Begin(container[0], 0.3f, new Vector3(-180, -80));
            TweenPosition.Begin(container[1], 0.3f, new Vector3(180, -80));
        }
        else
        {
            // An empty pool means all picks are done, so the picker is hidden and the title
            // changes.
            labTitle.text = StrInfo.GetVal("等待对方选择");
            goSel.SetActive(false);
        }

        
    }

    void OnBtnSel()
    {
        if (selBusy) return;
        int btnIdx = System.Convert.ToInt32(UIButton.current.name);
        selBusy = true;
        StartCoroutine(PlaySel(btnIdx));
    }

    IEnumerator PlaySel(int btnIdx)
    {
        // The chosen panel drops to y -1280 and the other rises to 1280. The 0.5-second wait lets
        // these 0.3-second tweens finish before the pool changes.
        TweenPosition.Begin(container[btnIdx], 0.3f, new Vector3(container[btnIdx].transform.localPosition.x, -1280));
        TweenPosition.Begin(container[1 - btnIdx], 0.3f, new Vector3(container[1 - btnIdx].transform.localPosition.x, 1280));
        mySelList.Add(btnIdx);
        yield return new WaitForSeconds(0.5f);
        selBusy = false;

        fight.fighters[fight.monitorFightSide].teamList[0].AddPet(ftPool.pets[btnIdx]);
        ftPool.pets.RemoveAt(btnIdx);

        // After removing btnIdx, the remaining pet of the pair is always at index 0. Removing 0
        // shifts the old 1 down, and removing 1 leaves 0 in place.
        fight.fighters[fight.enemyFightSide].teamList[1].AddPet(ftPool.pets[0]);
        ftPool.pets.RemoveAt(0);

        if (ftPool.PetCount() == 0)
        {
            JsonData jd = new JsonData();
            jd["fight"] = fight.fightId;
            jd["pos"] = fight.GetDownFighter(0).myPos;

            jd["sel"] = Generic2Json.ListInt2Json(mySelList);

            // The extra "pvp" flag is sent only for fightType 2 when the "Dual" property is 0.
            if (fight.fightType == 2 && fight.propMgr.GetPropInt("Dual") == 0)
            {
                jd["pvp"] = 1;
            }
            WorldProxy.instance.SendDataToServer("PvpSelPets", jd);
        }

        RefreshMyPets();
        RefreshEnemyPets();
        RefreshSelPart();
    }

    void RefreshRemainSeconds()
    {
        // Seconds left until the "tsOrderPets" server timestamp, clamped at zero once it has
        // passed.
        int remain_seconds = fight.propMgr.GetPropInt("tsOrderPets") - Timer.SvrTimestampNow();
        if (remain_seconds < 0) remain_seconds = 0;
        labTime.text = StrInfo.Format("离战斗开始还有：{0}秒", remain_seconds);
    }

    void Update()
    {

    }

    public static void Show(FightProxy fight)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/" + "DlgPvp_SelPets", true);
        // Start runs after this assignment, and it needs it because it reads fight straight away.
        go.GetComponent<DlgPvp_SelPets>().fight = fight;        
    }

}
