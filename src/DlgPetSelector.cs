/*
 * Runs a pet-picking dialog that pages through a list of storage box numbers and shows each box's
 * pets as a 3-by-7 grid of toggle icons, with the toggled pet shown in a PetDetail panel. Show
 * calls InitDlg, which can replace the box list from JSON, and Start then calls InitBoxPool, which
 * only fills the list when it is still empty. RefreshBox turns boxIdx into a box number, and
 * SetBox rebuilds the grid for that number. Search options gray out icons that don't match but
 * never hide them. Pick hands curPet to the callback, and Back hands it null.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using DaldeDor;

public class DlgPetSelector : MonoBehaviour {
    public PetData curPet;
    public UIButton btnBack;
    PetDetail petDetail;

    /// <summary>
    /// Start sets this to the instance that started most recently.
    /// </summary>
    public static DlgPetSelector cs = null;

    public UILabel labTeamId;
    public UIButton btnPick;
    public UILabel labBoxId;

    public UIButton btnBoxLeft;
    public UIButton btnBoxRight;
    public UIWidget box;

    public UIButton btnFilter;
    public UIButton btnSeek;

    PetSearchOpt opts = new PetSearchOpt();

    /// <summary>
    /// Position in boxPool, not a box number. For example, with boxes 0..10 followed by 91, index
    /// 11 holds box 91, and RefreshBox copies that number into curBox.
    /// </summary>
    private int boxIdx = 0;
    public int curBox;

    private Dictionary<string, GameObject> goList = new Dictionary<string, GameObject>();

    /// <summary>
    /// Holds the JSON given to InitDlg, or a new empty object. It is both the callback parameter
    /// that InitDlg installs and the payload that DefSelPetCallback sends.
    /// </summary>
    JsonData myJson = null;
    DelegateOnChoosePet callback = null;
    object callbackParam = null;

    void Awake()
    {
    }

	// Use this for initialization
	void Start () {
        cs = this;
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnPick.onClick.Add(new EventDelegate(OnBtnPick));

        btnBoxLeft.onClick.Add(new EventDelegate(OnBtnBoxLeft));
        btnBoxRight.onClick.Add(new EventDelegate(OnBtnBoxRight));

        petDetail = PetDetail.Create(transform);
        petDetail.btnSkillPool.gameObject.SetActive(false);

        InitBoxPool();
        RefreshBox();

        btnFilter.onClick.Add(new EventDelegate(this.OnBtnFilter));
        btnSeek.onClick.Add(new EventDelegate(this.OnBtnSeek));
    }

    void OnBtnSeek()
    {
        DlgInput.Show(StrInfo.GetVal("请指定要跳转的盒子名"), OnSeekBoxInput);
    }

    void OnSeekBoxInput(System.Object param, string inputVal)
    {
        if (string.IsNullOrEmpty(inputVal))
            return;
        // Matches the typed text exactly against each box's display name, so either a custom
        // BoxName prop or the generated default name will work. The first match wins.
        for (int i = 0; i < boxPool.Count; i++)
        {
            string boxName = GetBoxName(boxPool[i]);
            if (boxName == inputVal)
            {
                boxIdx = i;
                RefreshBox();
                return;
            }
        }
        DlgMsg.Show(StrInfo.Format("没找到{0}", inputVal), 3);
    }

    void OnBtnFilter()
    {
        DlgMarketSearchOpt.Show(opts, this.OnSearchOptionChanged, this.OnSearchOptionReset);
    }

    /// <summary>
    /// Replaces opts with a default object and returns it so the options dialog can show it. The
    /// grid is not redrawn here.
    /// </summary>
    PetSearchOpt OnSearchOptionReset()
    {
        opts = new PetSearchOpt();
        return opts;
    }

    void OnSearchOptionChanged()
    {
        // Redraws the current box so that the gray marking follows the new options.
        SetBox(curBox);
    }

    /// <summary>
    /// Clears the box widget and creates one icon for each occupied slot. The slot number is
    /// row*7+col across 21 slots. For example, slot 9 is row 1, column 2, which is placed at
    /// (-300+200, 100-100) = (-100, 0).
    /// </summary>
    void SetBox(int idx)
    {
        curBox = idx;
        NGUITools.DestroyChildren(box.transform);
        var goPrefab = Resources.Load("Dlg/prefab/PetIconInComputer") as GameObject;
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                PetData pet = WorldProxy.instance.mainRole.petMgr.GetPetAtBox(curBox, i * 7 + j);
                if (pet != null)
                {
                    GameObject go = Object.Instantiate(goPrefab);
                    go.transform.parent = box.transform;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = new Vector3(-300 + j * 100, 100 - i * 100, 0);

                    // OnPetChanged reads UIToggle.current.name back as the guid, so it can look up
                    // the pet.
                    go.name = pet.guid;

                    PetIconInComputer script = go.GetComponent<PetIconInComputer>();
                    script.SetPet(pet);

                    if (!opts.Match(pet))
                    {
                        //只有不匹配才灰掉，匹配不做标记
                        script.GetComponent<UISprite>().color = Color.gray;
                    }

                    UIToggle tog = go.GetComponent<UIToggle>();
                    tog.onChange.Add(new EventDelegate(OnPetChanged));
                    // An icon is only switched on when no pet has been chosen yet.
                    if (curPet == null)
                    {
                        //如果没有任何选中的，选上第1个
                        tog.value = true;
                    }
                }
            }
        }
    }

    void OnBtnPick()
    {
        if (callback != null)
        {
            callback(curPet, callbackParam);
        }
        // curPet can still be null here, for example when the box shown is empty.
        GameObject.Destroy(gameObject);
    }

    void RefreshBox()
    {
        // boxIdx must already be within boxPool. The seek, arrow and start paths all keep it in
        // range.
        curBox = boxPool[boxIdx];

        string boxName = WorldProxy.instance.mainRole.propMgr.GetProp("BoxName" + curBox.ToString());
        if (string.IsNullOrEmpty(boxName))
        {
            boxName = string.Format(StrInfo.GetVal("{1}盒子{0}"), curBox <= 90 ? curBox : curBox - 90,
                curBox <= 90 ? string.Empty : "高级");
        }


        // Boxes 91 to 99 get their own tag sprite. Every other number, including 0 and 100 and up,
        // uses the default sprite.
        if (curBox > 90 && curBox <= 99)
        {
            labBoxId.transform.parent.GetComponent<UISprite>().spriteName = "tag_01_03";
        }
        else
        {
            labBoxId.transform.parent.GetComponent<UISprite>().spriteName = "ty_03";
        }
        labBoxId.text = GetBoxName(curBox);

        SetBox(curBox);
    }

    /// <summary>
    /// A stored BoxName&lt;n&gt; prop wins over the generated name. Boxes up to 90 show their own
    /// number. Above 90, the number minus 90 is shown with a prefix, so 93 shows as 3. Boxes 0,
    /// 100, 101, 102 and 110 always take fixed names, even if a prop exists.
    /// </summary>
    public static string GetBoxName(int curBox)
    {
        string boxName = WorldProxy.instance.mainRole.propMgr.GetProp("BoxName" + curBox.ToString());
        if (string.IsNullOrEmpty(boxName))
        {
            boxName = string.Format(StrInfo.GetVal("{1}盒子{0}"), curBox <= 90 ? curBox : curBox - 90,
                curBox <= 90 ? string.Empty : "高级");
        }

        if (curBox == 0)
        {
            boxName = StrInfo.GetVal("随行");
        }

        if (curBox == 100)
        { 
            boxName = StrInfo.GetVal("秘密基地守卫队长");
        }

        if (curBox == 101)
        {
            boxName = StrInfo.GetVal("秘密基地守卫副官");
        }

        if (curBox == 102)
        {
            boxName = StrInfo.GetVal("秘密基地守卫");
        }

        if (curBox == 110)
        {
            boxName = StrInfo.GetVal("精灵团守卫");
        }

        return boxName;
    }

    public void OnPetChanged()
    {
        // onChange fires for toggles turning off as well as on. Only the one turning on is acted
        // on, and an unknown guid is ignored.
        if (UIToggle.current.value)
        {
            string guid = UIToggle.current.name;
            PetData pet = WorldProxy.instance.mainRole.petMgr.Find(guid);
            if (pet != null)
            {
                SetPet(pet);
            }
        }
    }

    public void SetPet(PetData pet)
    {
        curPet = pet;
        petDetail.SetPet(curPet, true);
    }

    void OnBtnBack()
    {
        // Unity's Destroy takes effect at the end of the frame, so the sound and the callback
        // below still run. A null pet tells the caller nothing was picked.
        GameObject.Destroy(this.gameObject);
        ResMgr.PlaySndForCond("地图关闭电脑");

        if (callback != null)
            callback.Invoke(null, callbackParam);
    }

    List<int> boxPool = new List<int>();
    /// <summary>
    /// Runs only when boxPool is empty, so a list supplied through InitDlg's "boxs" is kept.
    /// Regular boxes run from 0 up to min(box_count, 10+exBox) inclusive: with box_count 40 and
    /// exBox 2, that is 0..12, or 13 boxes. Next come 91..min(99, 90+pc2), so pc2 3 adds 91 to 93
    /// and pc2 0 adds none. The four fixed boxes come last.
    /// </summary>
    void InitBoxPool()
    {
        if (boxPool.Count == 0)
        {
            for (int i = 0; i <= Mathf.Min(ConstVal.GetVal("box_count", 40), 10 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox")); i++)
            {
                boxPool.Add(i);
            }
            for (int i = 91; i <= Mathf.Min(99, 90 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2")); i++)
            {
                boxPool.Add(i);
            }
            boxPool.Add(100);
            boxPool.Add(101);
            boxPool.Add(102);
            boxPool.Add(110);
        }
    }

    void OnBtnBoxLeft()
    {
        // Moving left from the first entry wraps to the last entry. OnBtnBoxRight wraps the other
        // way.
        --boxIdx;
        if (boxIdx < 0)
        {
            boxIdx = boxPool.Count - 1;
        }

        RefreshBox();
    }

    void OnBtnBoxRight()
    {
        ++boxIdx;
        if (boxIdx >= boxPool.Count)
        {
            boxIdx = 0;
        }

        RefreshBox();
    }

    /// <summary>
    /// "title" sets the label, "boxs" replaces the pool in the given order, and "NeedResp" installs
    /// DefSelPetCallback with myJson as its parameter. InitBoxPool then fills the pool only if no
    /// "boxs" were given.
    /// </summary>
    void InitDlg(JsonData json)
    {
        if (json == null)
            myJson = new JsonData();
        else
            myJson = json;

        if (json != null)
        {
            if (json.Keys.Contains("title"))
            {
                labTeamId.text = (string)json["title"];
            }

            if (json.Keys.Contains("boxs"))
            {
                boxPool = new List<int>();
                for (int i = 0; i < json["boxs"].Count; i++)
                {
                    boxPool.Add((int)json["boxs"][i]);
                }

            }

            if (json.Keys.Contains("NeedResp"))
            {
                callback = this.DefSelPetCallback;
                callbackParam = myJson;
            }
        }
        InitBoxPool();
    }

    /// <summary>
    /// Writes the chosen guid, or an empty string on cancel, into myJson and sends the whole
    /// object. Any keys it arrived with go back to the server as well.
    /// </summary>
    void DefSelPetCallback(PetData pet, System.Object obj)
    {
        if (pet == null)
        {
            myJson["selPetGuid"] = string.Empty;
        }
        else
        {
            myJson["selPetGuid"] = pet.guid;
        }
        WorldProxy.instance.SendDataToServer("OnRoleSelPet", myJson);
    }

    // Update is called once per frame
    void Update () {
	
	}

    /// <summary>
    /// Passes an empty JsonData, so InitDlg finds no keys and only fills the default pool. The
    /// callback is assigned afterwards, so it is the one used by Pick and Back.
    /// </summary>
    public static void Show(DelegateOnChoosePet callback, System.Object callbackParam = null)
    {
        GameObject obj = DlgUtil.ShowDlg("Dlg/DlgPetSelector", false);
        JsonData json = new JsonData();
        DlgPetSelector script = obj.GetComponent<DlgPetSelector>();
        script.InitDlg(json);
        script.callback = callback;
        script.callbackParam = callbackParam;
    }
}
