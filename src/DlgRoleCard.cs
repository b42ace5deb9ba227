/*
 * Shows another role's card: name, title, three cup counts with arena images, crowns, portrait,
 * guild and outfit, plus a pet-show tab and server-defined action buttons. The role id is set
 * through Show or InitDlg, and Refresh reads the cached RoleCard for it from WorldProxy.
 * OnRoleCard and OnRolePetShow redraw only when the event names this role. Start renames buttons
 * and tabs after their index so the shared handlers can tell which one fired. A button tap sends
 * the InitDlg JSON back with the tapped index.
 */
using LitJson;
using DaldeDor;
using System;
using UnityEngine;

public class DlgRoleCard : MonitorBase
{
    public UIButton btnClose;
    public GameObject goIconParent;
    public UILabel labName;
    public UILabel labLv;
    public UITexture[] texArena;
    public UILabel labTitle;
    public UILabel[] labCup;

    public UISprite sprGuild;
    public UILabel labGuild;
    public GuildIcon guildIcon;
    public UIButton[] btns;
    public UILabel[] btnLabels;
    public UISprite[] sprCrown;

    public DlgClothPreview clothPreview;

    public UIToggle[] tabs;
    public GameObject[] goTabs;

    public UIScrollView listPetShow;

    /// <summary>
    /// Set by SetRoleCard; Refresh and both event filters compare against it.
    /// </summary>
    int myRoleId;

    /// <summary>
    /// Index of the visible tab; pet-show events redraw only while it is 1.
    /// </summary>
    int curTab = 0;

    RoleLihuiInDlg lihui;
    JsonData myJson;

    // Use this for initialization
    void Start ()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));

        MonitorEvent("RoleCard");
        MonitorEvent("RolePetShow");

        for (int i = 0; i < btns.Length; ++i)
        {
            // The name starts with the index so OnTapBtn can read it back, e.g. button 2 becomes
            // "2_btn".
            btns[i].gameObject.name = i.ToString() + "_btn";
            btns[i].onClick.Add(new EventDelegate(OnTapBtn));
        }

        for (int i = 0; i < tabs.Length; ++i)
        {
            tabs[i].gameObject.name = i.ToString();
            tabs[i].onChange.Add(new EventDelegate(OnTapTab));
        }
    }

    void OnRolePetShow(WorldEvent oneEvent)
    {
        if(oneEvent.GetJsonInt("role") == myRoleId && curTab == 1)
        {
            //刷新宠物展示
            RefreshPetShow();
        }
    }

    void OnTapTab()
    {
        // The index comes from the name set in Start and picks the matching panel, so tabs and
        // goTabs must line up by index.
        int id = Convert.ToInt32(UIToggle.current.name);
        goTabs[id].SetActive(UIToggle.current.value);

        if (UIToggle.current.value)
        {
            curTab = id;
            // Tab 1 is the pet show, rebuilt each time it becomes selected.
            if (id == 1)
            {
                //请求宠物展示
                RefreshPetShow();
            }
        }

        
    }

    void RefreshPetShow()
    {
        RoleObjDataMgr<PetShowData> ro = WorldProxy.instance.GetRolePetShow(myRoleId);
        // Without cached pet-show data the list is left as it was.
        if (ro != null)
        {
            GameObject slotIconPrefab = Resources.Load("Dlg/prefab/PetIconInPetShow") as GameObject ;
            NGUITools.DestroyChildren(listPetShow.transform);

            foreach (var petShowData in ro.table.Values)
            {
                var os = Instantiate(slotIconPrefab, listPetShow.transform);
                // Slots are laid out six per row, 112 units apart, from (-280, 280); e.g. id 7 is
                // column 1, row 1, at (-168, 168).
                os.transform.localPosition = new Vector3(-280 + petShowData.id % 6 * 112, 280 - petShowData.id / 6 * 112);
                os.GetComponent<PetIconInPetShow>().SetSlot(petShowData.id, ro);
            }
            listPetShow.ResetPosition();
        }
    }

    void OnTapBtn()
    {
        // Only the first character of the name is parsed, e.g. "2_btn" gives 2.
        int id = Convert.ToInt32(UIButton.current.name.Substring(0, 1));
        // The tapped index is added to the JSON stored by InitDlg, and the whole object is sent
        // back.
        myJson["tap"] = id;
        WorldProxy.instance.SendDataToServer("TapBtnOnRoleCard", myJson);
    }

    void OnRoleCard(WorldEvent oneEvent)
    {
        if(oneEvent.GetJsonInt("roleid") == myRoleId)
        {
            Refresh();
        }
    }

    void OnBtnClose()
    {
        Destroy(gameObject);
    }

    void SetRoleCard(int RoleId)
    {
        myRoleId = RoleId;
        Refresh();
    }

    void Refresh()
    {
        RoleCard rc = WorldProxy.instance.GetRoleCard(myRoleId);
        if (rc == null)
        {
            // Without card data only the guild icon is hidden; the other widgets keep their
            // contents until a RoleCard event triggers another Refresh.
            guildIcon.gameObject.SetActive(false);
            return;
        }

        labName.text = rc.id.name;

        labTitle.text = StrInfo.GetVal("称号") + ":";
        if(rc.title >0)
        {
            labTitle.text += TitleInfo.GetInfo(rc.title).GetName();
        }

        

        labCup[0].text = StrInfo.GetNumberString( rc.pvp.cup);
        labCup[1].text = StrInfo.GetNumberString( rc.pvp.cup1);
        labCup[2].text = StrInfo.GetNumberString( rc.pvp.cup2);

        ArenaInfo line = rc.pvp.arenaInfo;
        int col = 1 + (line.id - 1) % 3;
        int row = 1 + (line.id - 1) / 3;

        texArena[0].mainTexture = Resources.Load<Texture2D>("pvp/battle_sports" + rc.pvp.arenaInfo.arena.ToString());

        texArena[1].mainTexture = Resources.Load<Texture2D>("pvp/battle_sports" + rc.pvp.arenaInfo1.arena.ToString());

        texArena[2].mainTexture = Resources.Load<Texture2D>("pvp/battle_sports" + rc.pvp.arenaInfo2.arena.ToString());

        // Each crown sprite is chosen from the role's serial and one of the two other cup counts.
        sprCrown[0].spriteName = DlgToplist.GetCrownOU(rc.id.serial, rc.pvp.cup1);
        sprCrown[1].spriteName = DlgToplist.GetCrownAG(rc.id.serial, rc.pvp.cup2);

        // The portrait object is created on the first successful Refresh and reused afterwards.
        if (lihui == null)
        {
            
            
            lihui = RoleLihuiInDlg.Create(goIconParent.transform,
                new Vector3(-0.6f, 0.6f, 0.6f), new Vector3(100f, 0, 0));
        }
        lihui.SetLihuiData(rc.lihui, false);

        guildIcon.gameObject.SetActive(true);
        guildIcon.SetData(rc.gframe, rc.gicon);
        labGuild.text = rc.gname;

        clothPreview.SetVisual(rc.visual, rc.id.name);
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    void InitDlg(JsonData json)
    {
        myJson = json;
        // SetRoleCard refreshes right away, before the buttons below are set up.
        SetRoleCard((int)json["uid"]);

        for (int i = 0; i < btns.Length; ++i )
        {
            // Only buttons whose "btnN" key is present are shown and labelled; btns and btnLabels
            // are indexed together, and the others keep their prefab state.
            if (json.Keys.Contains("btn" + i.ToString()))
            {
                btns[i].gameObject.SetActive(true);
                btnLabels[i].text = (string)json["btn"+i.ToString()];
            }
        }
    }

    public static GameObject Show(int roleId)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgRoleCard");
        go.GetComponent<DlgRoleCard>().SetRoleCard(roleId);
        return go;
    }
}
