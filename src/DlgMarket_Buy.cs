/*
 * Shows the live auction listings for the mode in DlgMarket.cs.t (1 for pets, 0 for items) as a
 * sorted, paged list. Start either asks the server for a fresh list or, when the data is under 30
 * seconds old, rebuilds from the cached WorldProxy manager. The manager events lead to
 * RefreshList, which filters open listings into aucList, counts pages and hands off to SortBy.
 * SortBy orders aucList by the keys kept in the static petSort or itemSort and redraws page 0
 * through SetPage. The static lastLoadTs is shared by every instance and limits server reloads to
 * one per 30 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgMarket_Buy : MonitorBase
{
    public UILabel labTotal;
    public UILabel labPage;
    public UIButton btnLeft;
    public UIButton btnRight;
    public UIButton btnSearch;
    public UIButton btnSort;
    public UIButton btnReloadList;
    public UIScrollView listItem;
    public UIButton btnMyBid;
    /// <summary>
    /// Set in Start; SortBy redraws through this static instance rather than through the instance
    /// it was called on.
    /// </summary>
    public static DlgMarket_Buy cs;
    int curPage;
    /// <summary>
    /// Open listings of the current mode after filtering, in sort order; each page is a slice of
    /// this list.
    /// </summary>
    public List<BidData> aucList = new List<BidData>();
    int itemsPerPage = 20;
    int totalPages = 1;
    /// <summary>
    /// Time of the last LoadAuction request. It is static, so a reopened panel still keeps the
    /// 30-second limit; 0 lets the next reload through.
    /// </summary>
    static int lastLoadTs = 0;
    //排序每个车北窗口都知道,所以用静态成员
    public static List<int> petSort = new List<int>();
    /// <summary>
    /// Sort keys in priority order, each an index into sortItemArr (sortPetArr for petSort) and
    /// into the Compare methods. RefreshList fills an empty list with 0, 1, 2 and so on, so the
    /// default priority follows array order.
    /// </summary>
    public static List<int> itemSort = new List<int>();
    /// <summary>
    /// A label's position is the key number that SortBy maps to a CompareN method, so reordering
    /// these arrays changes which comparer a label runs.
    /// </summary>
    public static string[] sortPetArr = { "个体值", "点券价格升序", "零花钱价格升序", "剩余时间", "点券价格降序", "零花钱价格降序", "等级", "努力值", "闪光","隐藏特性","V降序" };
    public static string[] sortItemArr = { "名称", "点券价格升序", "零花钱价格升序", "剩余时间", "点券价格降序", "零花钱价格降序" };
    void Start()
    {
        cs = this;
        MonitorEvent("AucItemMgr");
        MonitorEvent("AucPetMgr");
        MonitorEvent("RefreshBid");
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
        btnMyBid.onClick.Add(new EventDelegate(OnBtnMyBid));
        btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(OnBtnRight));
        btnSort.onClick.Add(new EventDelegate(OnBtnSort));
        btnReloadList.onClick.Add(new EventDelegate(OnBtnReload));
        labPage.text = "0";
        labTotal.text = string.Empty;
        // Page size comes from config, with 20 as the default. Start reads DlgMarket.cs, so that
        // panel's static instance must already be set.
        itemsPerPage = ConstVal.GetVal("MarketItemsPerPage", 20);
        AuctionMgr mgr = WorldProxy.instance.aucItemMgr;
        if (DlgMarket.cs.t == 1)//宠物拍卖
        {
            mgr = WorldProxy.instance.aucPetMgr;
        }
        if (mgr==null||Timer.TimestampNow()-lastLoadTs>=30)//如果时间比较久或者用到什么数据,就刷新
        {
            // With no manager yet, lastLoadTs is reset to 0 so that OnBtnReload's own 30-second
            // check cannot block this first load.
            if (mgr == null)
            {
                lastLoadTs = 0;
            }
            OnBtnReload();
        }
        else
        {
            // The cached data is fresh, and both handlers just call RefreshList, so this draws
            // from the manager without a server round trip.
            if (DlgMarket.cs.t == 0)
            {
                OnAucItemMgr(null);
            }
            else
            {//宠物
                OnAucPetMgr(null);
            }
        }
    }
    void OnBtnReload()
    {
        // lastLoadTs is set when the request is sent, not when the reply arrives, so a slow reply
        // still blocks retries for 30 seconds. The new list comes back later through the
        // AucItemMgr or AucPetMgr event.
        if (Timer.TimestampNow() - lastLoadTs >= 30)//限制为30秒一次刷新
        {
            lastLoadTs = Timer.TimestampNow();
            WorldProxy.instance.SendDataToServer("LoadAuction", "t", DlgMarket.cs.t);//1宠物,0物品
            labTotal.text = StrInfo.GetVal("加载中……");
        }
    }
    void OnRefreshBid(WorldEvent oneEvent)
    {
        // Redraws the current page from aucList as it stands, without filtering or sorting again,
        // so rows show updated bid data without moving.
        SetPage(curPage);
    }
    void OnBtnSort()
    {
        string[] arr = sortPetArr;
        if (DlgMarket.cs.t == 0)
        {
            arr = sortItemArr;
        }
        // The sort dialog gets the static key list and the label array for the current mode, with
        // SortBy as its callback.
        DlgMarketSort.Show(DlgMarket.cs.t == 0?itemSort:petSort, arr,SortBy);
    }
    void OnBtnSearch()
    {
        // Old search results are cleared before either search dialog opens.
        DlgMarket_Search.list.Clear();
        if (DlgMarket.cs.t == 0)
        {
            // The item callback belongs to the search panel's static instance, so
            // DlgMarket_Search.cs must be set before this runs; the callback refills
            // DlgMarket_Search.list.
            DlgMarketSearchItem.Show(DlgMarket_Search.cs.OnSearchItemReturn);
        }
        else
        {
            DlgMarketSearchOpt.Show(DlgMarket.opts, DlgMarket.cs.OnSearchOptChanged,DlgMarket.cs.OnSearchOptReset);
        }
        DlgMarket.cs.ShowSearch();//显示
    }
    void OnBtnMyBid()
    {
        DlgMarket.cs.ShowMyBid();//显示
    }
    void OnAucItemMgr(WorldEvent oneEvent)
    {
        RefreshList();
    }
    void OnAucPetMgr(WorldEvent oneEvent)
    {
        RefreshList();
    }
    void RefreshList()
    {
        // Default keys are created only once and outlive the panel because the lists are static.
        if (petSort.Count==0)
        {
            for (int i = 0; i < sortPetArr.Length; i++)
            {
                petSort.Add(i);
            }
        }
        if (itemSort.Count==0)
        {
            for (int i = 0; i < sortItemArr.Length; i++)
            {
                itemSort.Add(i);
            }
        }
        if (DlgMarket.cs.t == 1)//宠物
        {
            // If the manager is null, the list is emptied but neither sorted nor redrawn.
            aucList.Clear();
            if (WorldProxy.instance.aucPetMgr!=null)
            {
                if (Application.isEditor)
                {
                    Debug.Log("AucCount=" + WorldProxy.instance.aucPetMgr.table.Count);
                }
                foreach (BidData d in WorldProxy.instance.aucPetMgr.table.Values)
                {
                    if (d.dt > Timer.TimestampNow() && d.sts == BidState.bidding && d.IsPet())//没卖出去或没过期
                    {
                        aucList.Add(d);
                    }
                }
                // Ceiling division: 45 listings at 20 per page gives (45+19)/20 = 3 pages, and no
                // listings gives 0.
                totalPages = (aucList.Count + itemsPerPage - 1) / itemsPerPage;
                SortBy(petSort);
            }
        }
        else if(DlgMarket.cs.t==0)//道具
        {
            aucList.Clear();
            if (WorldProxy.instance.aucItemMgr!=null)
            {
                if (Application.isEditor)
                {
                    Debug.Log("AucCount=" + WorldProxy.instance.aucItemMgr.table.Count);
                }
                foreach (BidData d in WorldProxy.instance.aucItemMgr.table.Values)
                {
                    if (d.dt > Timer.TimestampNow() && d.sts == BidState.bidding && d.IsItem())//没卖出去或没过期
                    {
                        aucList.Add(d);
                    }
                }
                totalPages = (aucList.Count + itemsPerPage - 1) / itemsPerPage;//总页数
                SortBy(itemSort);
            }
        }    
    }
    /// <summary>
    /// Each comparer returns -1 when left should come first and 0 to defer to the next key in
    /// SortBy. Pets compare by TotalPv, higher first, and items by name through string.Compare; a
    /// pet against an item gives 0.
    /// </summary>
    int Compare0(BidData left, BidData right)
    {
        //default V value
        if (left.IsPet() && right.IsPet())
        {
            if (left.pet.TotalPv() > right.pet.TotalPv())
            {
                return -1;
            }
            else if (left.pet.TotalPv() < right.pet.TotalPv())
            {
                return 1;
            }
        }
        else if (left.IsItem() && right.IsItem())
        {
            return string.Compare(left.item.info.GetName(), right.GetName());
        }
        return 0;
    }
    /// <summary>
    /// Listings priced in currency 990002 come before all others, cheaper first among them, and two
    /// listings in other currencies tie. Example: left in 990002 at 50 and right in 990001 at 10
    /// returns -1.
    /// </summary>
    int Compare1(BidData left, BidData right)
    {
        //点券升序
        if (left.pt == 990002 && right.pt == 990002)
        {
            if (left.price < right.price)
            {
                return -1;
            }
            else if (left.price > right.price)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (left.pt == 990002)
        {
            return -1;
        }
        else if (right.pt == 990002)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Same rule as Compare1, applied to currency 990001.
    /// </summary>
    int Compare2(BidData left, BidData right)
    {
        //零花钱升序
        if (left.pt == 990001 && right.pt == 990001)
        {
            if (left.price < right.price)
            {
                return -1;
            }
            else if (left.price > right.price)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (left.pt == 990001)
        {
            return -1;
        }
        else if (right.pt == 990001)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Earlier dt comes first. Because RefreshList keeps only listings whose dt is later than now,
    /// the listing closest to its end goes to the top.
    /// </summary>
    int Compare3(BidData left, BidData right)
    {
        //剩余时间
        if (left.dt < right.dt)
        {
            return -1;
        }
        if (left.dt > right.dt)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Like Compare1, but higher prices come first among 990002 listings; 990002 still comes before
    /// other currencies.
    /// </summary>
    int Compare4(BidData left, BidData right)
    {
        //点券降序
        if (left.pt == 990002&& right.pt == 990002)
        {
            if (left.price > right.price)
            {
                return -1;
            }
            else if (left.price < right.price)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (left.pt == 990002)
        {
            return -1;
        }
        else if (right.pt == 990002)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Descending counterpart of Compare2 for currency 990001.
    /// </summary>
    int Compare5(BidData left, BidData right)
    {
        //零花钱降序
        if (left.pt == 990001 && right.pt == 990001)
        {
            if (left.price > right.price)
            {
                return -1;
            }
            else if (left.price < right.price)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (left.pt == 990001)
        {
            return -1;
        }
        else if (right.pt == 990001)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Compare6 through Compare10 rank only pet pairs, higher value first, and return 0 for
    /// anything else.
    /// </summary>
    int Compare6(BidData left, BidData right)
    {
        //等级
        if (left.IsPet() && right.IsPet())
        {
            if (left.pet.lv > right.pet.lv)
            {
                return -1;
            }
            else if (left.pet.lv < right.pet.lv)
            {
                return 1;
            }
        }
        return 0;
    }
    int Compare7(BidData left, BidData right)
    {
        //TotalUp
        if (left.IsPet() && right.IsPet())
        {
            if (left.pet.TotalUp() > right.pet.TotalUp())
            {
                return -1;
            }
            else if (left.pet.TotalUp() < right.pet.TotalUp())
            {
                return 1;
            }
        }
        return 0;
    }
    int Compare8(BidData left, BidData right)
    {
        //闪光
        if (left.IsPet() && right.IsPet())
        {
            if (left.pet.sg > right.pet.sg)
            {
                return -1;
            }
            else if (left.pet.sg < right.pet.sg)
            {
                return 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// A pet with txIdx 2 goes before one without it; two with it, or two without it, tie.
    /// </summary>
    int Compare9(BidData left, BidData right)
    {
        //Tx
        if (left.IsPet() && right.IsPet())
        {
            if (left.pet.txIdx == 2 && right.pet.txIdx != 2)
            {
                return -1;
            }
            else if (left.pet.txIdx != 2 && right.pet.txIdx == 2)
            {
                return 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// More full values from GetFullPvCount rank first.
    /// </summary>
    int Compare10(BidData left, BidData right)
    {
        //满v
        if (left.IsPet() && right.IsPet())
        {
            if (left.pet.GetFullPvCount() > right.pet.GetFullPvCount())
            {
                return -1;
            }
            else if (left.pet.GetFullPvCount() < right.pet.GetFullPvCount())
            {
                return 1;
            }
        }
        return 0;
    }
    int Compare11(BidData left, BidData right)
    {
        //v降
        if (left.IsPet() && right.IsPet())
        {
        }
        return 0;
    }
    public void SortBy(List<int> listInt)
    {
        // Lexicographic comparison: keys are tried in listInt order and the first nonzero result
        // decides. Example with keys [3, 1]: two listings with equal dt fall through to Compare1.
        // A key with no comparer leaves retVal at 0 and moves on.
        aucList.Sort((left, right) =>
        {
            int retVal=0;
            for (int i = 0; i < listInt.Count; i++)
            {
                retVal = 0;
                int o = listInt[i];
                if (o == 0)
                {
                    retVal = Compare0(left, right);
                }
                else if (o == 1)
                {
                    retVal = Compare1(left, right);
                }
                else if (o == 2)
                {
                    retVal = Compare2(left, right);
                }
                else if (o == 3)
                {
                    retVal = Compare3(left, right);
                }
                else if (o == 4)
                {
                    retVal = Compare4(left, right);
                }
                else if (o == 5)
                {
                    retVal = Compare5(left, right);
                }
                else if (o == 6)
                {
                    retVal = Compare6(left, right);
                }
                else if (o == 7)
                {
                    retVal = Compare7(left, right);
                }
                else if (o == 8)
                {
                    retVal = Compare8(left, right);
                }
                else if (o == 9)
                {
                    retVal = Compare9(left, right);
                }
                else if (o == 10)
                {
                    retVal = Compare10(left, right);
                }
                else if (o == 11)
                {
                    retVal = Compare11(left, right);
                }
                if (retVal != 0)
                {
                    return retVal;
                }
            }
            // When every key ties, this returns 0; List.Sort is not stable, so tied listings may
            // appear in any order.
            return retVal;
        });
        // Every sort redraws through the static instance and jumps back to page 0.
        cs.SetPage(0);
    }
    public void SetPage(int page)
    {
        curPage = page;
        labTotal.text = StrInfo.Format("一共{0}件商品", aucList.Count);
        // The page shows 1-based, so page 0 of 3 reads 1/3; with no listings it reads 1/0.
        labPage.text = StrInfo.Format("{0}/{1}", 1 + page, totalPages);
        //开始绘制
        NGUITools.DestroyChildren(listItem.transform);
        GameObject prefab = Resources.Load("dlg/marketitem")as GameObject;//加载资源
        // Draws indices from page*itemsPerPage up to, but not including, (page+1)*itemsPerPage,
        // cut off at the end of the list. Page 1 at 20 per page draws 20 through 39.
        for (int i = page * itemsPerPage ; i < (page + 1) * itemsPerPage && i < aucList.Count; i++)
        {
            BidData data = aucList[i];
            GameObject oneItem = Instantiate(prefab, listItem.transform);
            // Deriving the y offset from the child count places each row 112 units below the one
            // before it.
            oneItem.transform.localPosition = new Vector3(0, -112 * listItem.transform.childCount);
            oneItem.GetComponent<MarketItem>().SetData(data);//填充数据
        }
        listItem.ResetPosition();
    }
    void OnBtnLeft()
    {
        if (curPage > 0&&aucList!=null)
        {
            curPage--;
            SetPage(curPage);
        }
    }
    void OnBtnRight()
    {
        // With totalPages at 0 or 1, this button does nothing.
        if (aucList!=null&&curPage < totalPages - 1)
        {
            curPage++;
            SetPage(curPage);
        }
    }
    void OnTapAuc(BidData aucData)
    {
        DlgMarketBid.Show(aucData);
        WorldProxy.instance.SendDataToServer("RefreshBid", "guid", aucData.guid);//打开拍卖展示的时候刷新一次竞价，避免有竞价太久不能响应到

    }
    void Update()
    {
        // The reload button shows only once 30 seconds have passed since lastLoadTs, matching the
        // check in OnBtnReload.
        btnReloadList.gameObject.SetActive(Timer.TimestampNow() - lastLoadTs >= 30);
    }
}
