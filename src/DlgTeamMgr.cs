/*
 * Runs a team-editing dialog: a 3×7 grid of box icons, a row of six team icons, a PetDetail panel
 * for the selected pet (curPet), and buttons to add or remove that pet, shift it within the team,
 * and page through teams and boxes. Team contents live in the main role's TeamMgr. Each edit
 * changes the Team's pets list in place, redraws the affected widgets, and then sends the whole
 * team to the server as "SetTeam". Show passes the team id to InitDlg. Start wires the buttons,
 * fills boxPool if it is still empty, and builds the icon grids.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using DaldeDor;

public class DlgTeamMgr : MonoBehaviour {
    public PetData curPet;

    /// <summary>
    /// Start sets this to the current dialog instance so other code can reach it.
    /// </summary>
    public static DlgTeamMgr cs;

    public GameObject petsInTeam;
    public GameObject petsPool;
    public UIButton btnBack;

    PetDetail petDetail;

    public UIButton btnTeamPrev;
    public UIButton btnTeamNext;
    public UILabel labTeamId;
    public UIButton btnAdd;
    public UILabel labBtnAdd;
    public UILabel labBoxId;
    public UIButton btnBoxLeft;
    public UIButton btnBoxRight;
    public UIWidget box;
    public UIWidget goSwap;
    public UIButton btnSwapLeft;
    public UIButton btnSwapRight;
    /// <summary>
    /// Filled by InitBox in row-major order, so slot i*7+j sits at index i*7+j; iconsInTeam holds
    /// team slots 0..5.
    /// </summary>
    List<PetIconInTeamMgr> iconsInBox = new List<PetIconInTeamMgr>();
    List<PetIconInTeamMgr> iconsInTeam = new List<PetIconInTeamMgr>();
    Dictionary<string,GameObject> goList = new Dictionary<string,GameObject>();

    /// <summary>
    /// boxIdx is the position in boxPool; curBox is the box number stored at that position.
    /// </summary>
    int boxIdx;
    /// <summary>
    /// One-based team id. The team paging buttons cycle it through 1..5.
    /// </summary>
    public int curTeam = 1;

    public int curBox;
    /// <summary>
    /// Ordered list of box numbers the left and right buttons step through. InitBoxPool builds it,
    /// unless InitDlg replaces it with a "boxs" array.
    /// </summary>
    List<int> boxPool = new List<int>();

    void Awake() {
    }

    void Start() {
        cs = this;

        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnAdd.onClick.Add(new EventDelegate(OnBtnAdd));
        btnTeamPrev.onClick.Add(new EventDelegate(OnTeamPrev));
        btnTeamNext.onClick.Add(new EventDelegate(OnTeamNext));
        btnBoxLeft.onClick.Add(new EventDelegate(OnBtnBoxLeft));
        btnBoxRight.onClick.Add(new EventDelegate(OnBtnBoxRight));
        btnSwapLeft.onClick.Add(new EventDelegate(OnBtnSwapLeft));
        btnSwapRight.onClick.Add(new EventDelegate(OnBtnSwapRight));

        petDetail = PetDetail.Create(transform);
        // The skill-pool button of the detail panel is not offered in this dialog.
        petDetail.btnSkillPool.gameObject.SetActive(false);

        InitBoxPool();
        InitBox(0);

        // Visibility of the team paging buttons is decided once, using the team id set before
        // Start runs.
        btnTeamPrev.gameObject.SetActive(curTeam < 10);
        btnTeamNext.gameObject.SetActive(curTeam < 10);
    }

    /// <summary>
    /// Moves curPet one slot toward the front. Only the first six entries are searched. For
    /// example, [a,b,c] with c at index 2 becomes [a,c,b]. A pet at index 0 or not found leaves the
    /// list unchanged.
    /// </summary>
    void OnBtnSwapLeft() {
        TeamMgr tMgr = WorldProxy.instance.mainRole.teamMgr;
        Team team = tMgr.FindById(curTeam);

        // Stays -1 when curPet is not among the first six entries.
        int server_pos = -1;
        for(int i = 0;i < 6 && i < team.pets.Count;i++) {
            if(team.pets[i] == curPet.guid) {
                server_pos = i;
                break;
            }
        }

        if(server_pos > 0 ) {
            team.pets.RemoveAt(server_pos);
            team.pets.Insert(server_pos - 1,curPet.guid);

            RefreshTeam();
            RefreshGoSwap();
            SaveTeamToServer();
        }
    }

    /// <summary>
    /// Mirror of OnBtnSwapLeft that moves curPet one slot toward the back. For example, [a,b,c]
    /// with a at index 0 becomes [b,a,c]. The last entry stays where it is.
    /// </summary>
    void OnBtnSwapRight() {
        TeamMgr tMgr = WorldProxy.instance.mainRole.teamMgr;
        Team team = tMgr.FindById(curTeam);

        int server_pos = -1;
        for (int i = 0; i < 6 && i < team.pets.Count; i++) {
            if (team.pets[i] == curPet.guid) {
                server_pos = i;
                break;
            }
        }

        if (server_pos < team.pets.Count - 1) {
            team.pets.RemoveAt(server_pos);
            team.pets.Insert(server_pos + 1, curPet.guid);

            RefreshTeam();
            RefreshGoSwap();
            SaveTeamToServer();
        }
    }

    /// <summary>
    /// Loads the icon prefab and builds both grids under their parents. Box icons are spaced 100
    /// apart, with x from -300 to 300 and y of 100, 0 and -100. Row 1, column 2 becomes slot 9 at
    /// (-100,0). Team icons run from x -250 to 250.
    /// </summary>
    void InitBox(int idx) {
        // RefreshBox later overwrites curBox with boxPool[boxIdx].
        curBox = idx;

        GameObject prefab = Resources.Load("Dlg/prefab/peticoninteammgr") as GameObject;

        // init in box

        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 7; j++) {
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                go.transform.parent = box.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(-300 + j * 100, 100 - i * 100, 0);
                PetIconInTeamMgr script = go.GetComponent<PetIconInTeamMgr>();
                script.SetPetInBox(i * 7 + j, this);
                iconsInBox.Add(script);
            }
        }

        // init in team

        for (int i = 0; i < 6; i++) {
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.transform.parent = petsInTeam.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(-250 + 100 * i, 0, 0);
            PetIconInTeamMgr script = go.GetComponent<PetIconInTeamMgr>();
            script.SetPetInTeam(i, this);
            iconsInTeam.Add(script);
        }
    }

    /// <summary>
    /// Wraps from team 1 back to team 5. OnTeamNext wraps from 5 to 1.
    /// </summary>
    void OnTeamPrev() {
        curTeam--;
        if(curTeam <= 0)
            curTeam = 5;
        SetTeam(curTeam);
    }

    void OnTeamNext() {
        curTeam++;
        if (curTeam > 5)
            curTeam = 1;
        SetTeam(curTeam);
    }

    /// <summary>
    /// Sends the entire current team as JSON rather than the single change.
    /// </summary>
    void SaveTeamToServer() {
        WorldProxy.instance.SendDataToServer("SetTeam", WorldProxy.instance.mainRole.teamMgr.FindById(curTeam).ToJsonData());
    }

    /// <summary>
    /// After the TeamMgr call, curPet is kept only if the pet is now in the team. Otherwise it is
    /// cleared, and RefreshTeam then sets every team icon's tog to true.
    /// </summary>
    void OnBtnAdd() {
        WorldProxy.instance.mainRole.teamMgr.TogglePetInTeam(curPet.guid, curTeam);

        if (!WorldProxy.instance.mainRole.teamMgr.FindById(curTeam).pets.Contains(curPet.guid)) {
            curPet = null;
        }

        SaveTeamToServer();

        RefreshTeam();
        RefreshBox();
        RefreshBtnAdd();
    }

    /// <summary>
    /// Resolves curBox from boxPool[boxIdx] and labels it. A stored "BoxName"+curBox property wins.
    /// Otherwise the format takes the box number for boxes up to 90, or curBox-90 plus a prefix
    /// above 90, so box 93 shows 3 with the prefix.
    /// </summary>
    void RefreshBox() {
        curBox = boxPool[boxIdx];
        string boxName = WorldProxy.instance.mainRole.propMgr.GetProp("BoxName" + curBox);
        if (string.IsNullOrEmpty(boxName)) {
                boxName = string.Format(StrInfo.GetVal("{1}盒子{0}"), curBox <= 90 ? curBox : curBox - 90,curBox <= 90  ? string.Empty : "高级");
        }
        labBoxId.text = (boxName);

        // Boxes 91..99 get the tag_01_03 background; every other box gets ty_03.
        if (curBox > 90 && curBox <= 99) {
            labBoxId.transform.parent.GetComponent<UISprite>().spriteName = "tag_01_03";
        }
        else {
            labBoxId.transform.parent.GetComponent<UISprite>().spriteName = "ty_03";
        }

        // Boxes 0, 100, 101, 102 and 110 get fixed captions that override any custom or formatted
        // name.
        if (curBox == 0)
            labBoxId.text = StrInfo.GetVal("随行");
        if (curBox == 100)
            labBoxId.text = StrInfo.GetVal("秘密基地守卫队长");
        if (curBox == 101)
            labBoxId.text = StrInfo.GetVal("秘密基地守卫副官");
        if (curBox == 102)
            labBoxId.text = StrInfo.GetVal("秘密基地守卫");
        if (curBox == 110)
            labBoxId.text = StrInfo.GetVal("精灵团守卫");
        foreach (PetIconInTeamMgr script in iconsInBox) {
            script.Refresh();
        }
    }

    public void RefreshTeam() {
        foreach (PetIconInTeamMgr script in iconsInTeam) {
            script.Refresh();
            if (curPet == null)
                script.tog.value = true;
        }
    }

    /// <summary>
    /// Handler for a UIToggle change. It acts only when the toggle turns on and treats the toggle's
    /// GameObject name as the pet guid. An unknown guid is ignored.
    /// </summary>
    public void OnPetChanged() {
        if (UIToggle.current.value) {
            string guid = UIToggle.current.name;
            PetData pd = WorldProxy.instance.mainRole.petMgr.Find(guid);
            if (pd != null) {
                SetPet(pd);
            }
        }
    }

    /// <summary>
    /// Places the swap controls under curPet's team slot, using the same x as the team icons
    /// (-250+i*100) at y -80 and scale 0.8. They are hidden when the pet is not among the first
    /// six. Requires curPet to be set.
    /// </summary>
    void RefreshGoSwap() {
        TeamMgr tMgr = WorldProxy.instance.mainRole.teamMgr;
        Team team = tMgr.FindById(curTeam);
        for (int i = 0; i < 6 && i < team.pets.Count; i++) {
            if (team.pets[i] == curPet.guid) {
                goSwap.gameObject.SetActive(true);
                goSwap.transform.localPosition = new Vector3(-250 + i * 100, -80);
                goSwap.transform.localScale = 0.8f * Vector3.one;
                return;
            }
        }
        goSwap.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates the team through InitTeam if it does not exist yet. A team of id 10 or more whose
    /// pet is not in it keeps the previous label.
    /// </summary>
    void RefreshBtnAdd() {
        TeamMgr tMgr = WorldProxy.instance.mainRole.teamMgr;
        Team team = tMgr.FindById(curTeam);
        if (team == null) {
            team = tMgr.InitTeam(curTeam);
        }
        if (curPet != null && team.pets.Contains(curPet.guid)) {
            labBtnAdd.text = StrInfo.GetVal("移出队伍");
        }
        else if (curTeam < 10) {
            labBtnAdd.text = StrInfo.GetVal("加入队伍");
            goSwap.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes the detail panel, then the add button, then the swap marker, so the marker ends up
    /// matching the new pet's team membership.
    /// </summary>
    public void SetPet(PetData pet) {
        curPet = pet;
        petDetail.SetPet(curPet, true);
        RefreshBtnAdd();
        RefreshGoSwap();
    }

    void OnBtnBack() {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("地图关闭电脑");
    }


    /// <summary>
    /// Runs only when the pool is empty, so a pool supplied through InitDlg's "boxs" is kept.
    /// Regular boxes run from 0 to min(box_count, 10+exBox) inclusive; with exBox 5 that is 0..15.
    /// Extra boxes run from 91 to min(99, 90+pc2), so pc2 3 adds 91..93. Then 100, 101, 102 and 110
    /// are always appended.
    /// </summary>
    void InitBoxPool() {
        if(boxPool.Count == 0) {
            for(int i = 0;i <= Mathf.Min(ConstVal.GetVal("box_count",40),10 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox"));i++) {
                boxPool.Add(i);
            }
            for(int i = 91;i <= Mathf.Min(99,90 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2"));i++) {
                boxPool.Add(i);
            }
            boxPool.Add(100);
            boxPool.Add(101);
            boxPool.Add(102);
            boxPool.Add(110);
        }
    }

    /// <summary>
    /// Steps boxIdx with wrap-around in both directions before relabeling.
    /// </summary>
    void OnBtnBoxLeft() {
        boxIdx--;
        if (boxIdx < 0) {
            boxIdx = boxPool.Count - 1;
        }
        RefreshBox();
    }

    void OnBtnBoxRight() {
        boxIdx++;
        if (boxIdx >= boxPool.Count) {
            boxIdx = 0;
        }
        RefreshBox();
    }

    /// <summary>
    /// "tid" sets the team first. A non-empty "param" string is then parsed as an int and takes
    /// precedence. A "boxs" array replaces boxPool entirely.
    /// </summary>
    void InitDlg(JsonData json) {
        if (json != null) {
            if (json.Keys.Contains("tid")) {
                curTeam = (int)json["tid"];
            }
            if (json.Keys.Contains("param")) {
                string param = (string)json["param"];
                if(!string.IsNullOrEmpty(param)) {
                    curTeam = System.Convert.ToInt32(param);
                }
            }
            if (json.Keys.Contains("boxs")) {
                boxPool = new List<int>();
                for (int i = 0; i < json["boxs"].Count; i++) {
                    boxPool.Add((int)json["boxs"][i]);
                }
            }
        }
        InitBoxPool();
        SetTeam(curTeam);
    }

    /// <summary>
    /// Clears the selection on every team switch. boxIdx is left as it is, so the shown box stays
    /// the same.
    /// </summary>
    private void SetTeam(int t) {
        curTeam = t;
        labTeamId.text = string.Format(StrInfo.GetVal("队伍{0}"), t.ToString());

        curPet = null;

        RefreshTeam();
        RefreshBox();
    }

    void Update() {
    }

    /// <summary>
    /// Passes the team id to InitDlg under the "tid" key.
    /// </summary>
    public static void Show(int teamId) {
        GameObject go = null;
        go = DlgUtil.ShowDlg("Dlg/DlgTeamMgr",false);
        JsonData json = new JsonData();
        json["tid"] = teamId;

        go.GetComponent<DlgTeamMgr>().InitDlg(json);
    }

}
