/*
 * Drives one fighter's battle status panel: name, level, sex icon, HP bar with numbers, experience
 * bar, team balls, timer and a popup for a special attribute. SetFighter binds a FighterProxy,
 * resets the panel and slides it in. Update then moves the shown HP toward the pet's HP at the
 * speed DeltaHp sets, and the experience bar toward the target DeltaExp sets, with a forced resync
 * every half second. Callers should bind a fighter with a current pet before calling RefreshAll,
 * which uses fighter.curPet without a null check.
 */
using System;
using UnityEngine;
using DaldeDor;

public class FighterStateInfo : MonoBehaviour
{
    public UILabel labName;
    public UILabel labLevel;
    public UILabel labHp;
    public UILabel labHpMax;
    public UISprite sprSex;
    public UIProgressBar barHp;
    public UIProgressBar barExp = null; /*我方栏有，敌方栏没有*/
    public GameObject[] balls;   /*精灵球*/

    public UILabel labSpecAttrEffect; /*特性发动效果*/
    public GameObject goSA;

    public GameObject goTimer;
    public UILabel labTime;
    public UILabel labTimeRound;

    public AudioSource expAudio;

    public GameObject goShine;  /*我方栏有，敌方栏没有*/
    public GameObject whiteBall;   /*我方栏有，敌方栏没有*/
    public GameObject goYc;
    public UILabel labYc;
    public UISprite sprMega;
    //=============================
    private float curHp = 0f; /*显示用*/
    /// <summary>
    /// HP per second. DeltaHp sets it to the whole gap divided by 1, so the bar closes any gap in
    /// about one second; zero means no HP animation is running.
    /// </summary>
    private float deltaHpSpeed = 0f;
    /// <summary>
    /// Seconds since the last forced resync; Update resets it once it passes 0.5.
    /// </summary>
    private float timeDelay = 0f;
    /// <summary>
    /// Experience bar value to animate toward; 0 means no animation, so RefreshExp just resyncs.
    /// </summary>
    private float expTarget = 0f;
    DaldeDor.FighterProxy fighter = null;
    /// <summary>
    /// Two rest positions; SetFighter picks the first if the panel's local y is below zero,
    /// otherwise the second.
    /// </summary>
    static readonly Vector3[] arrPos = {
        new Vector3( -310f,  -188f, 0f),
        new Vector3( 156f,  196f, 0f),
    };

    void Start()
    {
        goTimer.SetActive(false);
        GetComponent<UIWidget>().alpha = 0f;
    }
    void Update()
    {
        timeDelay += Time.deltaTime;
        // Refreshes every frame while HP animates, and every half second otherwise, so outside
        // changes still reach the bar.
        if (deltaHpSpeed != 0 || timeDelay > 0.5f)
            RefreshHp();
        if (expTarget > 0f || timeDelay > 0.5f)
            RefreshExp();
        if (timeDelay > 0.5f)
            timeDelay = 0f;
    }

    //==================
    public void DeltaHp()
    {
        if (fighter == null || fighter.curPet == null)
            return;
        // Example: shown 120, pet hp 60 gives delta -60 and a speed of -60 HP per second.
        float delta = fighter.curPet.hp - curHp;
        if (Mathf.Abs(delta) > 0f)
        {
            deltaHpSpeed = delta / 1f;
            if (fighter.curPet.hp > curHp)
                ResMgr.PlaySndForCond("战斗回复");
        }
    }
    private void RefreshHp()
    {
        if (fighter == null || fighter.curPet == null)
            return;
        // Rising: stop and clamp as soon as the shown value passes the real one, so it never
        // overshoots.
        if (deltaHpSpeed > 0f)
        {
            curHp += deltaHpSpeed * Time.deltaTime;
            if (curHp > fighter.curPet.hp)
            {
                curHp = fighter.curPet.hp;
                deltaHpSpeed = 0f;
            }
        }
        else if (deltaHpSpeed < 0f)
        {
            // Falling: the end-of-drop checks below run once, on the frame the shown value reaches
            // the real HP.
            curHp += deltaHpSpeed * Time.deltaTime;
            if (curHp < fighter.curPet.hp)
            {
                curHp = fighter.curPet.hp;
                deltaHpSpeed = 0f;

                bool live = fighter.curPet.Alive();
                if (!live)
                    PetDetail.PetCry(fighter.curPet);
                else if (fighter.mySide == fighter.myFight.monitorFightSide)
                {
                    // GetHpMax() / 4 is integer division when GetHpMax returns an int; with max
                    // 200, hp 49 plays the sound and hp 50 does not.
                    if (fighter.curPet.hp < fighter.GetHpMax() / 4)
                        ResMgr.PlaySnd("se124");
                }
            }
        }
        else
            curHp = fighter.curPet.hp;
        // Fill ratio; under 0.25 is red, 0.25 to 0.5 yellow, above 0.5 green.
        barHp.value = curHp * 1f / fighter.GetHpMax();
        if (barHp.value < 0.25f)
            barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_red";
        else if (barHp.value <= 0.5f)
            barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_yellow";
        else
            barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_green";

        // The enemy side shows only the bar, never the numbers.
        if (fighter.mySide == fighter.myFight.enemyFightSide)
        {
            labHp.text = string.Empty;
            labHpMax.text = string.Empty;
        }
        else
        {
            // Convert.ToInt32 on a float rounds to nearest (halves to even) instead of truncating.
            labHp.text = (Convert.ToInt32(curHp)).ToString();
            labHpMax.text = "/" + fighter.GetHpMax().ToString();
        }
    }
    public void RefreshTime()
    {
        if (fighter == null)
            return;
        // The timer is shown only when fightType is 2; otherwise it stays as Start left it,
        // hidden.
        if (fighter.myFight.fightType == 2)
        {
            goTimer.SetActive(true);
            labTime.text = fighter.myFight.GetSideTimeStr(fighter.mySide);
            if (labTimeRound != null)
            {
                labTimeRound.text = fighter.myFight.GetSideRoundTimeStr(fighter.mySide);
                // The per-round timer is visible only while the fighter is waiting or changing.
                labTimeRound.transform.parent.gameObject.SetActive(fighter.myState == FightAction.Wait || fighter.myState == FightAction.Change);
            }
            else
                labTime.transform.parent.gameObject.SetActive(fighter.myFight.myFighterState != FighterState.fight_close_all);
        }
    }
    //==================
    public void DeltaExp(float delta)
    {
        if (barExp != null)
        {
            // Target is relative to the bar's current value, so a delta of 0.3 from 0.5 aims at
            // 0.8.
            expTarget = delta + barExp.value; ;
            if (GameSetting.snd)
                expAudio.Play();
        }
    }
    public void SetExp(float val)
    {
        if (barExp != null)
            barExp.value = val;
    }
    private void RefreshExp()
    {
        if (fighter == null || fighter.curPet == null)
            return;
        if (barExp == null)
            return;

        if (expTarget > barExp.value)
        {
            // Fills half a unit per second, so an empty-to-full run takes two seconds.
            barExp.value += Time.deltaTime / 2f;
            // Ends at the target or at a full bar; reaching full also plays a separate sound.
            if (barExp.value >= expTarget || barExp.value >= 1f)
            {
                expAudio.Stop();
                expTarget = 0f;
                if (barExp.value >= 1f)
                    ResMgr.PlaySnd("se130");
            }
        }
        else
            barExp.value = fighter.curPet.exp * 1f / fighter.curPet.GetExpLevelUp();
    }
    //===================
    public void RefreshBalls()
    {
        if (fighter == null)
            return;
        // With both settings on, balls show pet icons and state is shown by tint; otherwise by
        // swapping the ball sprite.
        bool viewIcon = ConstVal.GetVal("ShowPetIconInFight", 1) > 0 &&
            fighter.myFight.propMgr.GetPropInt("ShowPetInBall") > 0;
        for (int i = 0; i < balls.Length; ++i)
        {
            PetData pet = fighter.team.GetByIdx(i);
            // Slots with no pet are left as they are; SetFighter hides balls past the team size.
            if (pet != null)
            {
                if (pet.Alive())
                {
                    // Reads fighter.curPet.guid, so a current pet must be set when any team pet is
                    // alive.
                    if (pet.yc > 0 || (pet.guid == fighter.curPet.guid && fighter.HasBuff1_6()))
                    {
                        if (!viewIcon)
                            balls[i].GetComponent<UISprite>().spriteName = "fight_ball_yellow";
                        else
                            balls[i].GetComponent<UISprite>().color = new Color(1f, 1f, 0.5f);
                    }
                    else
                    {
                        if (!viewIcon)
                            balls[i].GetComponent<UISprite>().spriteName = "fight_ball_common";
                        else
                            balls[i].GetComponent<UISprite>().color = Color.white;
                    }
                }
                else
                {
                    if (!viewIcon)
                        balls[i].GetComponent<UISprite>().spriteName = "fight_ball_red";
                    else
                        balls[i].GetComponent<UISprite>().color = new Color(0.5f, 0f, 0f);
                }
            }
        }
    }
    //==========================   
    public void SetFighterNoPet()
    {
        // Fades the panel out over 0.2 seconds; the fields keep their last values.
        TweenAlpha.Begin(gameObject, 0.2f, 0);
    }
    public void SetFighter(DaldeDor.FighterProxy fighterIn)
    {
        fighter = fighterIn;

        if (fighter == null || fighter.curPet == null)
            SetFighterNoPet();
        else
        {
            // Starts at half alpha and fades to full over 0.5 seconds.
            this.GetComponent<UIWidget>().alpha = 0.5f;
            TweenAlpha.Begin(gameObject, 0.5f, 1f);

            Vector3 rootPos = arrPos[transform.localPosition.y < 0f ? 0 : 1];
            // Places the panel 300 units further out on the side it rests on, then slides it back
            // over 1.5 seconds.
            transform.localPosition = new Vector3(rootPos.x, rootPos.y + (rootPos.y > 0 ? 300 : -300), 0f);
            TweenPosition.Begin(gameObject, 1.5f, rootPos);

            // The whole ball row is hidden for side 1 in a fightType 0 fight.
            balls[0].transform.parent.gameObject.SetActive(
                    !(fighter.myFight.fightType == 0 /*野战*/ && fighter.mySide == 1)
                );

            for (int i = 0; i < balls.Length; ++i)
            {
                if (fighter.team.pets.Count > i)
                {
                    balls[i].SetActive(true);
                    if (ConstVal.GetVal("ShowPetIconInFight", 1) > 0 &&
                        fighter.myFight.propMgr.GetPropInt("ShowPetInBall") > 0)
                        PetDetail.SetPetIcon(fighter.team.pets[i], balls[i].GetComponent<UISprite>(), 50f);
                }
                else
                    balls[i].SetActive(false);
            }
            goShine.SetActive(fighter.curPet.sg > 0);

            labName.text = fighter.GetName();
            // Levels above 200 are shown as "???".
            labLevel.text = fighter.curPet.lv > 200 ? "???" : fighter.curPet.lv.ToString();
            sprMega.gameObject.SetActive(fighter.curPet.BeMega());

            sprSex.spriteName = string.Empty;
            // The sex icon is cleared first and stays blank when non_sex is not 0; sex 0 is
            // female, any other value male.
            if (fighter.curPet.info.non_sex == 0)
                sprSex.spriteName = fighter.curPet.sex == 0 ? "sex_female" : "sex_male";

            // Snaps the shown HP with no animation, since a new pet is being shown.
            curHp = fighter.curPet.hp;
            deltaHpSpeed = 0;
            RefreshHp();
            if (barExp != null)
                barExp.value = fighter.curPet.exp * 1f / fighter.curPet.GetExpLevelUp();

            if (whiteBall != null)
            {
                // Only in that case is the result of the history lookup shown on the white ball.
                if (fighter.mySide == 1 && fighter.myFight.fightType == 0 /*野战*/ )
                    whiteBall.SetActive(WorldProxy.instance.mainRole.petHistoryMgr.AlreadyGet(fighter.curPet.id, fighter.curPet.idex, fighter.curPet.sg, fighter.curPet.sex));
                else
                    whiteBall.SetActive(false);
            }

            RefreshYc();
            RefreshBalls();           
        }
    }
    public void RefreshYc()
    {
        if (fighter == null || fighter.curPet == null)
            return;
        PetDetail.SetPetState(fighter.curPet, goYc.GetComponent<UISprite>(), labYc, false);
        // The panel flashes while yc is above 0.
        GetComponent<FlashContainer>().Flash(fighter.curPet.yc > 0);
    }

    public void ShowSpecAttrEffect(int specAttr)
    {
        if (fighter == null || fighter.curPet == null)
            return;
        labSpecAttrEffect.text = string.Format(StrInfo.GetFormatVal("{0}的\n{1}"), 
            fighter.GetName(), SpecAttrInfo.GetInfo(specAttr).GetName());
        goSA.GetComponent<TweenPosition>().PlayForward();
        labSpecAttrEffect.GetComponent<TweenPosition>().PlayForward();
        ResMgr.PlaySndForCond("战斗 特性发动");
        // The popup slides back out two seconds later.
        Invoke("DisableSpecAttrEffect", 2f);
    }
    void DisableSpecAttrEffect()
    {
        goSA.GetComponent<TweenPosition>().PlayReverse();
        labSpecAttrEffect.GetComponent<TweenPosition>().PlayReverse();
    }

    public void RefreshAll()
    {
        // DeltaHp only starts the HP animation; Update carries it out over the next second.
        RefreshYc();
        RefreshBalls();
        DeltaHp();
        RefreshExp();
        labLevel.text = fighter.curPet.lv > 200 ? "???" : fighter.curPet.lv.ToString();
        labName.text = fighter.GetName();
        sprMega.gameObject.SetActive(fighter.curPet.BeMega());
    }
}
