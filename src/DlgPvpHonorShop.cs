/*
 * Runs the honor shop dialog. InitDlg stores the shop JSON, and Refresh turns its "items" array
 * into a 3-column grid of item cells in a display order that is shuffled and kept for a while.
 * Tapping a cell opens a confirmation, and accepting it sends a buy request to the server.
 * OnEnable asks the server to load the shop. OnShowPvpShop rebuilds the grid, and Ontoday tells
 * each cell to re-check its sold-out state.
 */
using System.Collections.Generic;

using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpHonorShop : MonitorBase
{
    public UILabel labRefreshTime;
    public UIButton btnInfo;
    public UIButton btnRefresh;
    public UISprite sprBg;
    public UIWidget tParent;
    public UIButton btnBack;
    LitJson.JsonData myJson;
    /// <summary>
    /// Display order holds indices into myJson["items"]. It is static, so it survives closing and
    /// reopening the dialog and keeps the same order until Refresh reshuffles it.
    /// </summary>
    static List<int> rndIdxList = new List<int>();
    /// <summary>
    /// Timestamp of the last shuffle, shared by all instances like rndIdxList.
    /// </summary>
    static int tsLastRnd = 0;
    // Use this for initialization
    void Start()
    {
        labRefreshTime.text = string.Empty;
        // Sets the refresh-time label once per second, starting one second after Start. Until then
        // it stays blank.
        InvokeRepeating("RefreshTime", 1, 1);
        btnInfo.onClick.Add(new EventDelegate(this, "OnBtnInfo"));
        btnRefresh.onClick.Add(new EventDelegate(this, "OnBtnRefresh"));
        btnBack.onClick.Add(new EventDelegate(delegate() { Destroy(gameObject); }));
        MonitorEvent("today");
        Refresh();
    }
    void OnEnable()
    {
        WorldProxy.instance.LoadPvpShop();
    }
    /// <summary>
    /// Sends Refresh to every cell under tParent. Children without a Refresh method are skipped
    /// quietly because of DontRequireReceiver.
    /// </summary>
    void Ontoday(WorldEvent oneEvent)
    {
        for (int i = 0; i < tParent.transform.childCount; i++)
        {
            tParent.transform.GetChild(i).SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }
    void OnBtnRefresh()
    {
        WorldProxy.instance.SendDataToServer("PvpHonorShopRefresh", "t", Timer.TimestampNow());
    }
    void OnShowPvpShop(WorldEvent oneEvent)
    {
        Refresh();
    }
    void OnBtnInfo()
    {
        DlgTips.Show(StrInfo.GetFormatVal("PvpHonorShopDesc"));
    }
    // Update is called once per frame
    void Update()
    {

    }
    void RefreshTime()
    {
        labRefreshTime.text = StrInfo.GetVal("每天中午12:00刷新");
    }
    public void Refresh()
    {
        // The refresh button shows only when the constant is above 0. Its default is 1 in the
        // editor and 0 elsewhere.
        btnRefresh.gameObject.SetActive(ConstVal.GetVal("PvpHonorShopRefresh_Enable", Application.isEditor ? 1 : 0) > 0);
        NGUITools.DestroyChildren(tParent.transform);
        //随机ing
        if (rndIdxList.Count != myJson["items"].Count || Timer.TimestampNow() - tsLastRnd > 3600)
        {
            tsLastRnd = Timer.TimestampNow();
            rndIdxList.Clear();
            for (int i = 0; i < myJson["items"].Count; i++)
            {
                // Each new index goes in at a random position among those already placed, which
                // gives a permutation of 0..n-1. With RndHonorShopItem at 0 the JSON order is
                // kept.
                if (ConstVal.GetVal("RndHonorShopItem", 1) > 0)
                    rndIdxList.Insert(MyRandom.Rand(rndIdxList.Count), i);
                else
                    rndIdxList.Add(i);
            }
        }
        GameObject prefab = Resources.Load("Dlg/dlgpvphonorshop_item") as GameObject;
        for (int i = 0; i < rndIdxList.Count; i++)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            DlgPvpHonorShop_Item cs = go.GetComponent<DlgPvpHonorShop_Item>();
            go.transform.parent = tParent.transform;
            go.transform.localScale = Vector3.one;
            // Uses 3 columns 200 apart and rows 320 apart. For example, i = 4 lands at (0, -60).
            go.transform.localPosition = new Vector3(-200 + i % 3 * 200, 260 - i / 3 * 320);
            // The slot passed is the original JSON index, not the display position. OnTapItem can
            // therefore index myJson["items"] directly.
            cs.SetShopItem(rndIdxList[i], myJson["items"][rndIdxList[i]], OnTapItem, 990019);
        }
        // Rounds the row count up. For example, 7 children give (7+2)/3 = 3 rows, so the height is
        // 148 + 960 = 1108.
        sprBg.height = 148 + (tParent.transform.childCount + 2) / 3 * 320;
    }
    void OnTapItem(int nIdx)
    {
        JsonData jItem = myJson["items"][nIdx];
        StaticInfo info = null;
        info = ItemInfo.GetInfo((int)jItem["item"]);
        // Price currency falls back to item id 990019 unless the item carries its own priceType.
        // SetShopItem uses the same fallback.
        int priceType = 990019;
        if (jItem.Keys.Contains("priceType"))
            priceType = (int)jItem["priceType"];
        DlgConfirm.Show(StrInfo.Format("确定要花费{0}{1}购买{2}份{3}吗？\n{3}:{4}", (int)jItem["price"],
            ItemInfo.GetInfo(priceType).GetName(), 1,
            info.GetName(), info.GetDesc()), OnConfirmBuy, nIdx);
    }
    void OnConfirmBuy(object param, int resp)
    {
        // Only a response of 0 sends the purchase. The boxed index from OnTapItem comes back as
        // param.
        if (resp == 0)
        {
            int nIdx = System.Convert.ToInt32(param);
            JsonData jItem = myJson["items"][nIdx];
            JsonData jBuy = new JsonData();
            jBuy["slot"] = (int)jItem["slot"];
            jBuy["item"] = (int)jItem["item"];
            jBuy["price"] = (int)jItem["price"];
            jBuy["cnt"] = 1;
            WorldProxy.instance.SendDataToServer("PvpHonorShopBuy", jBuy);
        }
    }
    void InitDlg(LitJson.JsonData json)
    {
        myJson = json;
    }
}
