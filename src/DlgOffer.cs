/*
 * Lists market offers page by page, with the player's two currency counts and a search view.
 * InitDlg loads the offers and the optional per-guid res records. SortList reorders them by a
 * chain of comparers chosen through DlgMarketSort, and RefreshList rebuilds the item objects for
 * curPage. RefreshOffer events update or remove a matching item object directly.
 */
using UnityEngine;

using System.Collections.Generic;

public class DlgOffer : MonitorBase {
    public UILabel labCurrency0;
    public UILabel labCurrency1;
    public UIScrollView list;
    public UIButton btnBack;
    public UIButton btnSort;

    public UILabel labTotal;
    public UILabel labCurPage;
    public UIButton btnLeft;
    public UIButton btnRight;
    public UIButton btnSearch;

    public GameObject goSearch;
    public GameObject goBuy;


    int curPage = 0;
    /// <summary>
    /// Start replaces this with the MarketItemsPerPage constant, falling back to 20.
    /// </summary>
    int cntPerPage = 20;

    public List<LitJson.JsonData> listItems = new List<LitJson.JsonData>();
    /// <summary>
    /// Extra data per offer guid, handed to an item's SetResData when its guid is found here.
    /// </summary>
    public Dictionary<string, LitJson.JsonData> tabRes = new Dictionary<string, LitJson.JsonData>();

    // Use this for initialization
    void Start() {

        btnBack.onClick.Add(new EventDelegate(delegate() {
            Destroy(gameObject);
        }));

        btnSort.onClick.Add(new EventDelegate(OnBtnSort));

        btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(OnBtnRight));

        // Refreshes the currency labels 0.1 s after Start and then every second.
        InvokeRepeating("RefreshCurrency", 0.1f, 1);

        MonitorEvent("RefreshOffer");

        cntPerPage = DaldeDor.ConstVal.GetVal("MarketItemsPerPage", 20);

        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));

        ShowBuy();
    }

    //搜索按钮的响应
    void OnBtnSearch() {
        goSearch.active = true;
        goBuy.active = false;

        //打开一个弹窗
        DlgMarketSearchItem.Show(OnSearchItemReturn);
    }

    /// <summary>
    /// Passes the search result straight to the static DlgOfferSearch instance.
    /// </summary>
    void OnSearchItemReturn(string nameKey, int priceFrom, int priceTo, bool priceType1, bool priceType2) {
        DlgOfferSearch.cs.OnSearchItemReturn(nameKey, priceFrom, priceTo, priceType1, priceType2);
    }

    /// <summary>
    /// Switches from the search view back to the list. Start calls it so the dialog opens on the
    /// list.
    /// </summary>
    public void ShowBuy() {
        goSearch.active = false;
        goBuy.active = true;
    }

    void OnBtnLeft() {
        if (curPage > 0) {
            --curPage;
            RefreshList();
        }
    }

    void OnBtnRight() {
        // The page count is the ceiling of Count / cntPerPage. With 45 offers at 20 per page there
        // are 3 pages, so Right moves only while curPage is below 2. With no offers the bound is
        // -1.
        if (curPage < (listItems.Count + cntPerPage - 1) / cntPerPage - 1) {
            ++curPage;
            RefreshList();
        }
    }

    /// <summary>
    /// Looks up an active object whose name equals the event's guid. If none is found, the event is
    /// ignored.
    /// </summary>
    void OnRefreshOffer(DaldeDor.WorldEvent oneEvent) {
        string sty = oneEvent.GetJsonStr("guid");

        GameObject oneGO = GameObject.Find(sty);//查询悬赏背景界面

        if (oneGO != null) {
            int target = oneEvent.GetJsonInt("target");
            int price = oneEvent.GetJsonInt("price");
            int expire = oneEvent.GetJsonInt("expire");
            int uid = oneEvent.GetJsonInt("uid");

            int provider = oneEvent.GetJsonInt("provider");
            int ts2 = oneEvent.GetJsonInt("ts2");
            int ts3 = oneEvent.GetJsonInt("ts3");

            // The object is removed when expire is 0, when the main role is the provider and ts3
            // is positive, or when the main role is uid and ts2 is positive. Otherwise its SetData
            // receives the event JSON.
            if (expire == 0
              || (provider == DaldeDor.WorldProxy.instance.mainRoleSerial && ts3 > 0)
              || (uid == DaldeDor.WorldProxy.instance.mainRoleSerial && ts2 > 0)) {
                Destroy(oneGO);
            } else {
                oneGO.SendMessage("SetData", oneEvent.json);
            }
        }
    }

    void RefreshCurrency() {
        labCurrency0.text = DaldeDor.StrInfo.GetNumberString(DaldeDor.WorldProxy.instance.mainRole.itemMgr.GetItemCount(990001));
        labCurrency1.text = DaldeDor.StrInfo.GetNumberString(DaldeDor.WorldProxy.instance.mainRole.itemMgr.GetItemCount(990002));
    }

    static public string[] sortItemArr = { "名称", "名称反序", "点券价格升序", "零花钱价格升序", "点券价格降序", "零花钱价格降序", "剩余时间" };
    /// <summary>
    /// This is static, so the chosen criterion order survives reopening the dialog. InitDlg fills
    /// it with 0..6 only while it is empty.
    /// </summary>
    static public List<int> itemSort = new List<int>();

    void OnBtnSort() {
        // DlgMarketSort receives the current criterion order, the labels, and SortList to call
        // back.
        DlgMarketSort.Show(itemSort, sortItemArr, SortList);
    }

    //排序函数
    void SortList(List<int> listInt) {


        // listInt holds criterion indices in priority order, and the first non-zero comparison
        // decides. With {2, 6}, two 990002 offers priced 50 and 80 give -(50-80) = 30, so the 80
        // offer comes first. Equal prices fall through to expire.
        listItems.Sort(delegate (LitJson.JsonData left, LitJson.JsonData right) {
            for (int q = 0; q < listInt.Count; q++) {
                int cr = 0;
                int tp = listInt[q];
                if (tp == 0) cr = Compare0(left, right);
                if (tp == 1) cr = Compare1(left, right);
                if (tp == 2) cr = Compare2(left, right);
                if (tp == 3) cr = Compare3(left, right);
                if (tp == 4) cr = Compare4(left, right);
                if (tp == 5) cr = Compare5(left, right);
                if (tp == 6) cr = Compare6(left, right);

                if (cr != 0)
                    return cr;
            }
            return 0;
        });

        RefreshList();
    }

    int Compare0(LitJson.JsonData left, LitJson.JsonData right) {
        // Negating string.Compare puts names in descending order. Compare1 does the same.
        return -string.Compare(DaldeDor.ItemInfo.GetItemName((int)left["target"]), DaldeDor.ItemInfo.GetItemName((int)right["target"]));
    }
    int Compare1(LitJson.JsonData left, LitJson.JsonData right) {
        return -string.Compare(DaldeDor.ItemInfo.GetItemName((int)left["target"]), DaldeDor.ItemInfo.GetItemName((int)right["target"]));
    }

    int Compare4(LitJson.JsonData left, LitJson.JsonData right) {
        // Two 990002 offers sort by ascending price. A 990002 offer goes after any other offer,
        // and two other offers tie, leaving the decision to the next criterion.
        if ((int)left["pt"] == 990002 && (int)right["pt"] == 990002) {
            return (int)left["price"] - (int)right["price"];
        } else
            if ((int)left["pt"] == 990002)
                return 1;
            else
                if ((int)right["pt"] == 990002)
                    return -1;
                else
                    return 0;

    }

    int Compare5(LitJson.JsonData left, LitJson.JsonData right) {
        // Same pattern as Compare4 for 990001: ascending price among them, placed after all other
        // offers.
        if ((int)left["pt"] == 990001 && (int)right["pt"] == 990001) {
            return (int)left["price"] - (int)right["price"];
        } else
            if ((int)left["pt"] == 990001)
                return 1;
            else
                if ((int)right["pt"] == 990001)
                    return -1;
                else
                    return 0;
    }

    int Compare2(LitJson.JsonData left, LitJson.JsonData right) {
        // Descending price among 990002 offers, which still go after all others.
        if ((int)left["pt"] == 990002 && (int)right["pt"] == 990002) {
            return -((int)left["price"] - (int)right["price"]);
        } else
            if ((int)left["pt"] == 990002)
                return 1;
            else
                if ((int)right["pt"] == 990002)
                    return -1;
                else
                    return 0;

    }

    int Compare3(LitJson.JsonData left, LitJson.JsonData right) {
        // Descending price among 990001 offers, placed after all others.
        if ((int)left["pt"] == 990001 && (int)right["pt"] == 990001) {
            return -((int)left["price"] - (int)right["price"]);
        } else
            if ((int)left["pt"] == 990001)
                return 1;
            else
                if ((int)right["pt"] == 990001)
                    return -1;
                else
                    return 0;
    }

    //排序剩余时间
    int Compare6(LitJson.JsonData left, LitJson.JsonData right) {
        return (int)left["expire"] - (int)right["expire"];
    }



    // Update is called once per frame
    void Update() {

    }

    void InitDlg(LitJson.JsonData json) {
        // Only the offer list is reset here; curPage and tabRes keep their values.
        listItems.Clear();
        if (itemSort.Count == 0) {
            for (int q = 0; q < sortItemArr.Length; q++)
                itemSort.Add(q);
        }

        if (json.Keys.Contains("res")) {
            for (int p = 0; p < json["res"].Count; p++) {
                // A guid that is already there gets the new record; tabRes is never cleared
                // between calls.
                tabRes[(string)json["res"][p]["guid"]] = json["res"][p];
            }
        }
        // The offers key must be present, because it is read without a check.
        for (int q = 0; q < json["offers"].Count; q++) {
            listItems.Add(json["offers"][q]);
        }
        RefreshList();
    }

    //刷新列表
    void RefreshList() {
        // For example, page index 1 of 45 offers at 20 per page shows 2/3, and an empty list shows
        // 1/0.
        labCurPage.text = (curPage + 1).ToString() + "/" + ((listItems.Count + cntPerPage - 1) / cntPerPage).ToString();
        labTotal.text = "共 " + listItems.Count.ToString() + " 个悬赏";

        NGUITools.DestroyChildren(list.transform);
        GameObject itemPrefab = Resources.Load("Dlg/offeritem") as GameObject;
        // Covers indices from curPage*cntPerPage up to the smaller of the next page's start and
        // Count. Page index 2 of 45 offers gives indices 40 to 44.
        for (int j = curPage * cntPerPage; j < listItems.Count && j < curPage * cntPerPage + cntPerPage; j++) {
            GameObject go = Instantiate(itemPrefab, list.transform) as GameObject; 
            // The y position uses the index within the page, as in DlgOfferSearch.
            go.transform.localPosition = new Vector3(0, (j - curPage * cntPerPage) * 120);
            go.GetComponent<OfferItem>().SetData(listItems[j]);
            if (tabRes.ContainsKey((string)listItems[j]["guid"])) {
                go.GetComponent<OfferItem>().SetResData(tabRes[(string)listItems[j]["guid"]]);
            }

        }
        // Moves the scroll view back to its start after the rebuild.
        list.ResetPosition();
    }
}
