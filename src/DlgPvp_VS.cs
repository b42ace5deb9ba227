/*
 * Plays the four-second versus intro before a fight. It shows the mode background, portraits and
 * names of both sides, and up to six pet icons per side, with the watched side first. Show must
 * set the fight before Start reads it. When the dialog is destroyed, after 4 seconds or otherwise,
 * it opens the fight panel.
 */
using System.IO;

using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvp_VS : MonoBehaviour
{
    public UISprite sprBg;
    public GameObject[] container;
    public GameObject[] balls0;
    public GameObject[] balls1;
    public UILabel[] labName;
    FightProxy fight;
    // Use this for initialization
    void Start()
    {
        // The mode property indexes the fight page's background list. Activity 100 and above uses
        // "battle_base_bg3" instead.
        sprBg.spriteName = DlgPvp_PageFight.modeBg[fight.propMgr.GetPropInt("mode")];
        if (fight.propMgr.GetPropInt("activity") >= 100)
            sprBg.spriteName = "battle_base_bg3";
        RoleLihuiInDlg lihui = RoleLihuiInDlg.Create(container[0].transform, Vector3.one * 0.64f, Vector3.zero);
        // monitorFightSide is the side shown on the left. 1 - monitorFightSide gives the other
        // side, which assumes exactly two sides.
        lihui.SetLihuiData(fight.personList[fight.monitorFightSide].lihui, false);
        // A negative x scale mirrors the opponent's portrait so it faces the left one.
        RoleLihuiInDlg plihui = RoleLihuiInDlg.Create(container[1].transform, new Vector3(-0.64f, 0.64f), Vector3.zero);
        plihui.SetLihuiData(fight.personList[1 - fight.monitorFightSide].lihui, false);
        labName[0].text = fight.personList[fight.monitorFightSide].id.name;
        labName[1].text = fight.personList[1 - fight.monitorFightSide].id.name;
        // With fewer than 6 pets, the first unused slot is hidden here. The loops below also hide
        // every slot at or past the pet count.
        if (fight.fighters[fight.monitorFightSide].team.pets.Count < 6)
        {
            balls0[fight.fighters[fight.monitorFightSide].team.pets.Count].SetActive(false);
        }
        if (fight.fighters[1 - fight.monitorFightSide].team.pets.Count < 6)
        {
            balls1[fight.fighters[1 - fight.monitorFightSide].team.pets.Count].SetActive(false);
        }

        // Fills at most 6 icons per side, so balls0 and balls1 each need at least 6 entries.
        for (int i = 0; i < 6; i++)
        {
            if (i < fight.fighters[fight.monitorFightSide].team.pets.Count)
            {
                PetDetail.SetPetIcon(
                    fight.fighters[fight.monitorFightSide].team.pets[i],
                    balls0[i].GetComponent<UISprite>(),
                    80);
            }
            else
                balls0[i].SetActive(false);
        }
        for (int i = 0; i < 6; i++)
        {
            if (i < fight.fighters[1 - fight.monitorFightSide].team.pets.Count)
            {
                PetDetail.SetPetIcon(
                    fight.fighters[1 - fight.monitorFightSide].team.pets[i],
                    balls1[i].GetComponent<UISprite>(),
                    80);
            }
            else
                balls1[i].SetActive(false);
        }
        // The dialog removes itself after 4 seconds, which triggers OnDestroy.
        Destroy(gameObject, 4);
    }
    void OnDestroy()
    {
        // Runs on any destroy, so the fight panel opens even if the dialog is closed early.
        DlgUtil.ShowDlg("Dlg/PanelFight", true);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Show(FightProxy fight)
    {
        GameObject o = DlgUtil.ShowDlg("Dlg/DlgPvp_VS", true);
        o.GetComponent<DlgPvp_VS>().fight = fight;
    }
}
