/*
 * Runs a tabbed dialog for browsing role-photo parts and previewing them on layered textures. In
 * mode 0 parts can be bought; any other mode applies a chosen set of owned parts. Each tab change
 * restarts a coroutine that rebuilds the rows. Tapping a row writes its id into the preview set
 * and reloads that layer. Purchases are sent as BuyLihui and answered through the BuyLihuiRes
 * event, and applying a set sends SetLihui.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgLihuiShop : MonitorBase
{
    public UIButton btnBack;
    public UIButton btnTakeOff;
    public UIButton btnChange;

    public UILabel labEmpty;
    public UILabel labLeft;
    public UILabel labRight;
    public UIWidget goCurItemTips;
    
    public UIScrollView listView;

    public UIToggle[] tabs;

    public UILabel labCoinName;
    public UILabel labCoin;

    public UITexture[] texPreview;
    public UITexture texPreview6_2;

    /// <summary>
    /// 0 lists every open part for sale; other values list only owned parts and offer the change
    /// button. Start reads this value, so it must be set before Start runs.
    /// </summary>
    int mode = 0;
    int curTab = 0;
    int curItemPrice = 0;
    DlgLihuiShopItem curItem;
    float curItemTipsLife = 0;
    Coroutine rebuildCoroutine;

    /// <summary>
    /// Part ids shown in the preview, indexed by part number minus one; the role's own set is
    /// overwritten only in OnBtnChange.
    /// </summary>
    RoleLihuiData lihuiPreview = new RoleLihuiData();

    //First time run OnTabChange()
    bool bFirst = true;
    void OnFightStart()
    {
        Destroy(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Filled from the role's set through its JSON form, so taps and take-offs edit the preview
        // rather than the role.
        lihuiPreview.FromJsonData(WorldProxy.instance.mainRole.lihui.ToJsonData());

        MonitorEvent("FightStart");

        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnTakeOff.onClick.Add(new EventDelegate(OnBtnTakeOff));

        if (this.mode == 0)
        {
            btnChange.gameObject.SetActive(false);
        }
        else
        {
            //货币
            labCoin.transform.parent.gameObject.SetActive(false);

            btnChange.onClick.Add(new EventDelegate(OnBtnChange));
        }

        for (int i = 0; i < tabs.Length; ++i)
        {
            UIToggle tab = tabs[i];
            // The names 1..n match LihuiInfo.part, so OnTabChange can parse the part number from
            // the toggle's name.
            tab.name = (i + 1).ToString();
            tab.onChange.Add(new EventDelegate(OnTabChange));
        }
        // Selecting the first tab is what starts the first list build through OnTabChange.
        tabs[0].value = true;

        StartCoroutine(RefreshPreview());

        goCurItemTips.alpha = 0;

        labCoinName.text = ItemInfo.GetInfo(990002).GetName();
        labCoin.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
        MonitorEvent("BuyLihuiRes");
        MonitorEvent("ItemData");
    }

    void OnItemData(WorldEvent oneEvent)
    {
        labCoin.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
    }

    void OnTabChange()
    {
        int tab = System.Convert.ToInt32(UIToggle.current.name);
        if (UIToggle.current.value)
        {
            curTab = tab;

            // The take-off button is hidden for parts 1, 2, 3 and 6 and shown for the others.
            btnTakeOff.gameObject.SetActive(!(curTab == 1 || curTab == 2 || curTab == 3 || curTab == 6));

            // The first call has no list build to stop. Later tab changes stop any list still
            // being built, leaving preview loads running.
            if (bFirst)
                bFirst = !bFirst;
            else if (rebuildCoroutine != null)
                StopCoroutine(rebuildCoroutine);

            rebuildCoroutine = StartCoroutine(RebuildShopItems(tab));
        }
    }

    /// <summary>
    /// Loads one preview layer. Slot i holds a part id, or 0 for none, which clears the texture.
    /// The bundle is prepared first when ResMgr reports that it needs it; the texture is then set,
    /// sized to its pixels and placed at the part's x, y.
    /// </summary>
    IEnumerator RefreshPart(int i)
    {
        if (lihuiPreview.lihui[i] > 0)
        {
            LihuiInfo info = LihuiInfo.GetInfo(lihuiPreview.lihui[i]);

            string abName = "role_photo/" + info.res[0];
            if (ResMgr.cs.AssetBundleNeedPrepare(abName))
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));

            AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
            if (ab != null)
            {
                texPreview[i].mainTexture = ab.LoadAsset<Texture2D>(info.res[0]);
                texPreview[i].MakePixelPerfect();
                texPreview[i].transform.localPosition = new Vector3(info.x, info.y);
            }
            else
                Debug.LogError("Load AB fail. role_photo/" + info.res[0]);

            // Part 6 has a second image, drawn on texPreview6_2 at x2, y2.
            if (info.part == 6)
            {
                abName = "role_photo/" + info.res[1];
                if (ResMgr.cs.AssetBundleNeedPrepare(abName))
                    yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));

                AssetBundle ab1 = ResMgr.cs.LoadAssetBundle(abName, true);
                if (ab1 != null)
                {
                    texPreview6_2.mainTexture = ab1.LoadAsset<Texture2D>(info.res[1]);
                    texPreview6_2.MakePixelPerfect();
                    texPreview6_2.transform.localPosition = new Vector3(info.x2, info.y2);
                }
                else
                    Debug.LogError("Load AB fail. role_photo/" + info.res[1]);
            }
        }
        else
        {
            texPreview[i].mainTexture = null;
        }
    }

    IEnumerator RefreshPreview()
    {
        // Waits a frame, clears all layers, then loads them one after another, so each bundle
        // finishes before the next one starts.
        yield return null;

        texPreview6_2.mainTexture = null;
        for (int i = 0; i < lihuiPreview.lihui.Length; ++i)
            texPreview[i].mainTexture = null;

        for (int i = 0; i < lihuiPreview.lihui.Length; ++i)
        {
            yield return StartCoroutine(RefreshPart(i));
        }
    }

    IEnumerator RebuildShopItems(int tabId)
    {
        NGUITools.DestroyChildren(listView.transform);
        labEmpty.gameObject.SetActive(false);
        curItem = null;

        // The wait lets the destroyed rows leave the hierarchy, so childCount below counts only
        // the new rows.
        yield return null;
        
        GameObject prefab = Resources.Load("Dlg/Prefab/DlgLihuiShop_Item") as GameObject;

        if (mode == 0)
        {
            List<LihuiInfo> listToShow = new List<LihuiInfo>();

            // Shop mode keeps the parts of this tab whose open is 0 and whose sex is empty or
            // matches the role's; visual.sex 0 picks 女, otherwise 男.
            foreach (LihuiInfo info in InfoMgr<LihuiInfo>.table.Values)
            {
                if (info.part != tabId)
                    continue;
                if (info.open != 0)
                    continue;
                if (info.sex != "")
                {
                    if (info.sex != (WorldProxy.instance.mainRole.visual.sex == 0 ? "女" : "男"))
                        continue;
                }

                listToShow.Add(info);
            }

            yield return null;

            RoleObjDataMgr<RoleLihui> lihuiMgr = WorldProxy.instance.mainRole.lihuiMgr;

            // Unowned parts sort before owned ones, each group by ascending id. For example,
            // unowned 9 and 5 with owned 3 gives 5, 9, 3.
            listToShow.Sort(delegate(LihuiInfo left, LihuiInfo right)
            {
                RoleLihui mine1 = lihuiMgr.FindById(left.id);
                RoleLihui mine2 = lihuiMgr.FindById(right.id);

                if (mine1 != null && mine2 == null)
                    return 1;

                if (mine1 == null && mine2 != null)
                    return -1;

                return left.id - right.id;
            });

            foreach (LihuiInfo info in listToShow)
            {
                GameObject item = Instantiate(prefab) as GameObject;
                item.transform.parent = listView.transform;
                item.transform.localScale = Vector3.one;
                // childCount already includes this row, so rows step down 108 from y 270: the
                // first is at 270, the second at 162 and the third at 54.
                item.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount - 1) * 108);

                item.GetComponent<DlgLihuiShopItem>().SetItem(info, new DlgLihuiShopItem.OnTapItem(OnTapItem), mode);
                // Yielding after each row spreads the build over frames, and a tab change can stop
                // it partway.
                yield return null;
            }

            listView.ResetPosition();
            labEmpty.gameObject.SetActive(listView.transform.childCount == 0);
            labEmpty.text = string.Format(StrInfo.GetFormatVal("当前没有{0}"), LihuiInfo.PartNames[tabId]);
        }
        else
        {
            // Other modes list only the parts the role owns, with the same tab and sex filters but
            // no open check and no sorting.
            foreach (RoleLihui roleLh in WorldProxy.instance.mainRole.lihuiMgr.table.Values)
            {
                LihuiInfo info = LihuiInfo.GetInfo(roleLh.id);
                if (info.part != tabId)
                    continue;
                if (info.sex != "")
                {
                    if (info.sex != (WorldProxy.instance.mainRole.visual.sex == 0 ? "女" : "男"))
                        continue;
                }

                GameObject item = Instantiate(prefab) as GameObject;
                item.transform.parent = listView.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount - 1) * 108);

                item.GetComponent<DlgLihuiShopItem>().SetItem(info, new DlgLihuiShopItem.OnTapItem(OnTapItem), mode);
                yield return null;
            }

            listView.ResetPosition();
            labEmpty.gameObject.SetActive(listView.transform.childCount == 0);
            labEmpty.text = string.Format(StrInfo.GetFormatVal("当前没有{0}"), LihuiInfo.PartNames[tabId]);
        }
    }

    /// <summary>
    /// Every tap previews the part. The first tap on a row selects it and shows its name and colour
    /// for 2 seconds. A second tap on the same row asks to buy the part if the role lacks it, and
    /// does nothing if the role owns it.
    /// </summary>
    void OnTapItem(LihuiInfo info, DlgLihuiShopItem item)
    {
        lihuiPreview.lihui[info.part - 1] = info.id;
        StartCoroutine(RefreshPart(info.part - 1));

        if (item != curItem)
        {
            if (curItem != null)
                curItem.SetSelState(false);

            item.SetSelState(true);
            curItem = item;

            labLeft.text = info.GetName();
            labRight.text = info.color;

            goCurItemTips.alpha = 1;
            curItemTipsLife = 2;
        }
        else
        {
            if (WorldProxy.instance.mainRole.lihuiMgr.FindById(info.id) == null)
            {
                string str = string.Format(StrInfo.GetFormatVal("{0},确定购买吗？"), info.price);
                DlgClothShop_Confirm.Show(str, OnConfirmBuy);
            }
            else
            {
                // already have it
            }
        }
    }

    void OnConfirmBuy()
    {
        JsonData jd = new JsonData();
        jd["buy"] = curItem.myInfo.id;
        WorldProxy.instance.SendDataToServer("BuyLihui", jd);
    }

    void OnBuyLihuiRes(WorldEvent oneEvent)
    {
        // A nonzero res shows the server's error for 5 seconds. On success the selected row
        // refreshes to its bought state and a two-line talk dialog opens.
        if (oneEvent.GetJsonInt("res") != 0)
        {
            DlgMsg.Show(oneEvent.GetJsonStr("error"), 5f);
        }
        else
        {
            if (curItem != null)
            {
                curItem.Refresh();
            }

            List<string> listTalk = new List<string>();
            listTalk.Add(StrInfo.GetFormatVal("非常感谢！"));
            listTalk.Add(StrInfo.GetFormatVal("要换装的话，\n请到附近的试衣间！"));
            DlgClothShop_Talk.Show(listTalk);
        }
    }

    void OnBtnBack()
    {
        Destroy(this.gameObject);
    }

    void OnBtnTakeOff()
    {
        // Clears the preview slot of the current tab's part; curTab is 1-based, so tab 4 clears
        // slot 3.
        lihuiPreview.lihui[curTab-1] = 0;
        StartCoroutine(RefreshPart(curTab - 1));
    }

    void OnBtnChange()
    {
        // The role's set is updated locally before SetLihui is sent.
        WorldProxy.instance.mainRole.lihui.FromJsonData(lihuiPreview.ToJsonData());

        JsonData jd = new JsonData();
        jd["lihui"] = lihuiPreview.ToJsonData();
        WorldProxy.instance.SendDataToServer("SetLihui", jd);
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown runs while life is at least 0. The frame it drops to 0 or below starts a
        // 0.2-second fade to zero alpha. Life is then negative, so the countdown stops until a new
        // selection sets it to 2.
        if (curItemTipsLife >= 0)
        {
            curItemTipsLife -= Time.deltaTime;

            if (curItemTipsLife <= 0)
            {
                TweenAlpha.Begin(goCurItemTips.gameObject, 0.2f, 0);
            }
        }
    }

    void InitDlg(JsonData jsonParam)
    {
        // Reads the mode from the string under param, parsed as an integer.
        mode = System.Convert.ToInt32((string)jsonParam["param"]);
    }

    public static void Show(int mode = 0)
    {
        GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgLihuiShop", true);
        DlgLihuiShop cs = goDlg.GetComponent<DlgLihuiShop>();
        cs.mode = mode;
    }
}
