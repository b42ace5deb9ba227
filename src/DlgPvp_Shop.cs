/*
 * Shows three stacked PVP shop panels: the daily shop from WorldProxy.instance.pvpShop under
 * sprBg, and two honor shops built from the JSON in myJson, its "items" array under sprBgSeason
 * and "itemsAg" under sprBgAg. Each panel is rebuilt by destroying its item children and creating
 * one prefab per entry in a three-column grid. Each panel's height decides where the next one
 * sits, so Refresh, RefreshSeason and RefreshAg have to run in that order after a size change. A
 * tap opens a confirm dialog, and a confirmed buy sends a request to the server.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
using System.Collections.Generic;

public class DlgPvp_Shop : MonitorBase
{
    public UILabel labRefreshTime;
    public UIButton btnInfo;
    public UIButton btnRefresh;
    public UISprite sprBg;

    public UIWidget tParent;

    public GameObject goSeason;
    public UILabel labRefreshTimeSeason;
    public UIButton btnInfoSeason;
    public UIButton btnRefreshSeason;
    public UISprite sprBgSeason;
    public UIWidget tParentSeason;

    public GameObject goAg;
    public UILabel labRefreshAg;
    public UIButton btnInfoAg;
    public UIButton btnRefreshAg;
    public UISprite sprBgAg;
    public UIWidget tParentAg;

    /// <summary>
    /// Last honor-shop payload; while it is null, both honor panels stay empty.
    /// </summary>
    private JsonData myJson;

    void Start()
    {
        labRefreshTime.text = string.Empty;

        btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
        btnRefresh.onClick.Add(new EventDelegate(OnBtnRefresh));

        btnInfoSeason.onClick.Add(new EventDelegate(OnBtnInfoSeason));
        btnRefreshSeason.onClick.Add(new EventDelegate(OnBtnRefreshSeason));

        btnInfoAg.onClick.Add(new EventDelegate(OnBtnInfoAg));

        // Only the daily panel can show a refresh button. The honor refresh buttons start hidden,
        // and btnRefreshAg gets no click handler.
        btnRefreshSeason.gameObject.active = false;
        btnRefreshAg.gameObject.active = false;

        MonitorEvent("ShowPvpShop");
        MonitorEvent("today");

        MonitorEvent("PvpHonorShop");

        Refresh();
        RefreshSeason();
    }

    void OnPvpHonorShop(WorldEvent oneEvent)
    {
        myJson = oneEvent.json;
        RefreshSeason();
    }

    void OnEnable()
    {
        // Asks for fresh daily shop data every time the dialog is enabled, not just on the first
        // open.
        WorldProxy.instance.LoadPvpShop();
    }

    void Ontoday(WorldEvent oneEvent)
    {
        // Tells each daily item to update itself. DontRequireReceiver keeps children without a
        // Refresh method from raising errors.
        for (int i = 0; i < sprBg.transform.childCount; i++)
            sprBg.transform.GetChild(i).SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
    }

    void OnBtnRefresh()
    {
        WorldProxy.instance.SendDataToServer("PvpShopRefresh", "t", Timer.TimestampNow());
    }
    void OnBtnRefreshSeason()
    {
        WorldProxy.instance.SendDataToServer("PvpHonorShopRefresh", "t", Timer.TimestampNow());
    }
	void OnShowPvpShop(WorldEvent oneEvent) {
		Refresh();
	}

	void OnBtnInfo() {
		DlgTips.Show(StrInfo.GetFormatVal("PvpShopDesc"));
	}

    void OnBtnInfoSeason()
    {
        DlgTips.Show(StrInfo.GetFormatVal("PvpHonorShopDesc"));
    }

    void OnBtnInfoAg()
    {
        DlgTips.Show(StrInfo.GetFormatVal("PvpOuAgHonorShopDesc"));
    }

	void Update () {
		
	}
	
    void RefreshTime()
    {
        labRefreshTimeSeason.text = StrInfo.GetVal("每天中午12:00刷新");
        labRefreshAg.text = StrInfo.GetVal("每天中午12:00刷新");

        labRefreshTime.text = StrInfo.GetVal("每天凌晨00:00刷新");
    }

    public void Refresh()
    {
        // The daily refresh button shows only when the "PvpShopRefresh_Enable" constant is
        // positive. Its default is 1 in the editor and 0 elsewhere.
        btnRefresh.gameObject.SetActive(ConstVal.GetVal("PvpShopRefresh_Enable", Application.isEditor?1:0) > 0);

        NGUITools.DestroyChildren(sprBg.transform);

        // Children are destroyed before this check, so missing shop data leaves an empty panel.
        if (WorldProxy.instance.pvpShop == null) return;

        GameObject goPrefab = Resources.Load("Dlg/" + "dlgpvpshop_item") as GameObject;
        // Height is 148 plus 320 per row of three, rounded up. For example, 7 items give (7+2)/3 =
        // 3 rows, so 148 + 960 = 1108.
        sprBg.height = 148 + (WorldProxy.instance.pvpShop.items.Count + 2) / 3 * 320;

        for (int i = 0; i < WorldProxy.instance.pvpShop.items.Count; i++)
        {
            GameObject go = GameObject.Instantiate(goPrefab) as GameObject;
            DlgPvpShop_Item shopItem = go.GetComponent<DlgPvpShop_Item>();
            go.transform.parent = sprBg.transform;
            go.transform.localScale = Vector3.one;
            // The column is i % 3 at x -200, 0 or 200, and each row sits 320 lower. With height
            // 1108, item 4 lands at x 0, y -554 + 100 - 320 = -774.
            go.transform.localPosition = new Vector3(-200 + i % 3 * 200, -sprBg.height / 2 + 100 - i / 3 * 320);

            shopItem.SetShopItem(i, OnTapItem);
        }

        RefreshTime();

        goSeason.transform.localPosition = new Vector3(0f, -sprBg.height / 2);
        // The honor panels are stacked under this one, and goAg also subtracts the season panel's
        // height plus a gap of 100.
        goAg.transform.localPosition = new Vector3(0f, -sprBg.height / 2 - sprBgSeason.height - 100);
    }

	void OnTapItem(int idx) {
        // A positive "PvpShopBuy" + idx counter in today's data marks that slot as bought out for
        // the day.
        if (WorldProxy.instance.mainRole.today.GetVal("PvpShopBuy" + idx.ToString()) > 0)
        {
            DlgMsg.Show("售罄", 3f);
            return;
        }

		PvpShopItem item = WorldProxy.instance.pvpShop.items[idx];

		StaticInfo itemInfo = null;
        // Type 0 entries name a cookie looked up by key, and every other type is a regular item.
        if (item.t == 0)
        {
            itemInfo = CookieInfo.GetInfoByKey(item.item_id);
        }
        else
        {
            itemInfo = ItemInfo.GetInfo(item.item_id);
        }

		DlgConfirm.Show(StrInfo.Format("确定要花费{0}对战点数购买{1}份{2}吗？\n{2}:{3}"
			, item.price, item.item_cnt, itemInfo.GetName(), itemInfo.GetDesc())
			, OnConfirmBuy, idx);
	}

	void OnConfirmBuy(object param, int resp) {
		// A response of 0 counts as confirm, and the index passed through the dialog picks the
		// item again.
		if (0 == resp) {
			int idx = System.Convert.ToInt32(param);
			PvpShopItem item = WorldProxy.instance.pvpShop.items[idx];
			JsonData jd = new JsonData();
			jd["idx"] = idx;
			jd["item"] = item.item_id;

			WorldProxy.instance.SendDataToServer("PvpShopBuy", jd);
		}
	}

    /// <summary>
    /// Display order for the "items" array. Because it is static, it survives closing and reopening
    /// the dialog.
    /// </summary>
    static List<int> rndIdxList = new List<int>();
    static int tsLastRnd = 0;
    public void RefreshSeason()
    {
        NGUITools.DestroyChildren(sprBgSeason.transform);

        if (myJson == null) return;

        // The order is rebuilt when the item count changes or when more than 3600 timer units have
        // passed since the last shuffle.
        if (rndIdxList.Count != myJson["items"].Count
            || Timer.TimestampNow() - tsLastRnd > 3600)
        {
            tsLastRnd = Timer.TimestampNow();
            rndIdxList.Clear();
            for (int i = 0; i < myJson["items"].Count; i++)
            {
                if (ConstVal.GetVal("RndHonorShopItem", 1) > 0)
                {
                    // Each index is inserted at a position from MyRandom.Rand on the current list
                    // size, which shuffles the order. A non-positive "RndHonorShopItem" keeps the
                    // array order.
                    rndIdxList.Insert(MyRandom.Rand(rndIdxList.Count), i);
                }
                else
                {
                    rndIdxList.Add(i);
                }
            }
        }

        GameObject goPrefab = Resources.Load("Dlg/" + "dlgpvphonorshop_item") as GameObject;
        goSeason.transform.localPosition = new Vector3(0f, -sprBg.height / 2);
        sprBgSeason.height = 148 + (rndIdxList.Count + 2) / 3 * 320;

        for (int i = 0; i < rndIdxList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(goPrefab) as GameObject;
            DlgPvpHonorShop_Item shopItem = go.GetComponent<DlgPvpHonorShop_Item>();
            go.transform.parent = sprBgSeason.transform;
            go.transform.localScale = Vector3.one;
            // Placed using this panel's own height.
            go.transform.localPosition = new Vector3(-200 + i % 3 * 200, -sprBgSeason.height / 2 + 100 - i / 3 * 320);

            // The item gets its index in the JSON array, not its display position, so a tap looks
            // up the right entry. 990019 is passed as this panel's price type.
            shopItem.SetShopItem(rndIdxList[i], myJson["items"][rndIdxList[i]], OnTapItemSeason,990019);
        }

        // Called after this panel's height is set, because RefreshAg places goAg using it.
        RefreshAg();
    }

    public void RefreshAg()
    {
        NGUITools.DestroyChildren(sprBgAg.transform);

        if (myJson == null) return;

        // Same reshuffle rule as the season panel, with its own list and timestamp.
        if (rndIdxListAg.Count != myJson["itemsAg"].Count
            || Timer.TimestampNow() - tsLastRndAg > 3600)
        {
            tsLastRndAg = Timer.TimestampNow();
            rndIdxListAg.Clear();
            for (int i = 0; i < myJson["itemsAg"].Count; i++)
            {
                if (ConstVal.GetVal("RndHonorShopItem", 1) > 0)
                {
                    rndIdxListAg.Insert(MyRandom.Rand(rndIdxListAg.Count), i);
                }
                else
                {
                    rndIdxListAg.Add(i);
                }
            }
        }

        GameObject goPrefab = Resources.Load("Dlg/" + "dlgpvphonorshop_item") as GameObject;
        goAg.transform.localPosition = new Vector3(0f, -sprBg.height / 2 - sprBgSeason.height - 100);
        sprBgAg.height = 148 + (rndIdxListAg.Count + 2) / 3 * 320;

        for (int i = 0; i < rndIdxListAg.Count; i++)
        {
            GameObject go = GameObject.Instantiate(goPrefab) as GameObject;
            DlgPvpHonorShop_Item shopItem = go.GetComponent<DlgPvpHonorShop_Item>();
            go.transform.parent = sprBgAg.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(-200 + i % 3 * 200, -sprBgAg.height / 2 + 100 - i / 3 * 320);

            shopItem.SetShopItem(rndIdxListAg[i], myJson["itemsAg"][rndIdxListAg[i]], OnTapItemAg, 990023);
        }
    }

    void OnTapItemSeason(int nIdx)
    {
        JsonData nItem = myJson["items"][nIdx];

        StaticInfo itemInfo = null;
        itemInfo = ItemInfo.GetInfo((int)nItem["item"]);

        int nPriceType = 990019;
        // A "priceType" key on the entry overrides the default and decides which currency name the
        // prompt shows.
        if (nItem.Keys.Contains("priceType"))
        {
            nPriceType = (int)nItem["priceType"];
        }

        DlgConfirm.Show(StrInfo.Format("确定要花费{0}{1}购买{2}份{3}吗？\n{3}:{4}"
            , (int)nItem["price"], ItemInfo.GetInfo(nPriceType).GetName(), 1, itemInfo.GetName(), itemInfo.GetDesc())
            , OnConfirmBuySeason, nIdx);
    }

    void OnConfirmBuySeason(object param, int resp)
    {
        if (0 == resp)
        {
            int idx = System.Convert.ToInt32(param);
            JsonData item = myJson["items"][idx];
            JsonData jd = new JsonData();
            // Buys exactly one unit, with slot, item and price copied from the JSON entry.
            jd["slot"] = (int)item["slot"];
            jd["item"] = (int)item["item"];
            jd["price"] = (int)item["price"];
            jd["cnt"] = 1;

            WorldProxy.instance.SendDataToServer("PvpHonorShopBuy", jd);
        }
    }

    /// <summary>
    /// Shuffle state for the "itemsAg" panel, kept apart from the season panel's.
    /// </summary>
    static List<int> rndIdxListAg = new List<int>();
    static int tsLastRndAg = 0;


    void OnTapItemAg(int nIdx)
    {
        JsonData nItem = myJson["itemsAg"][nIdx];

        StaticInfo itemInfo = null;
        itemInfo = ItemInfo.GetInfo((int)nItem["item"]);

        // Default price type for this panel, overridden by the entry's "priceType" key when
        // present.
        int nPriceType = 990023;
        if (nItem.Keys.Contains("priceType"))
        {
            nPriceType = (int)nItem["priceType"];
        }

        DlgConfirm.Show(StrInfo.Format("确定要花费{0}{1}购买{2}份{3}吗？\n{3}:{4}"
            , (int)nItem["price"], ItemInfo.GetInfo(nPriceType).GetName(), 1, itemInfo.GetName(), itemInfo.GetDesc())
            , OnConfirmBuyAg, nIdx);
    }

    void OnConfirmBuyAg(object param, int resp)
    {
        if (0 == resp)
        {
            int idx = System.Convert.ToInt32(param);
            JsonData item = myJson["itemsAg"][idx];
            JsonData jd = new JsonData();
            jd["slot"] = (int)item["slot"];
            jd["item"] = (int)item["item"];
            jd["price"] = (int)item["price"];
            jd["cnt"] = 1;

            // Same request shape as the season buy, sent under its own message name.
            WorldProxy.instance.SendDataToServer("PvpHonorShopBuyAg", jd);
        }
    }
}
