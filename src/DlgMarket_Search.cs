/*
 * Holds and pages the results of a search over auction listings. The static list is shared:
 * DlgMarket_Buy clears it before opening a search dialog, and OnSearchItemReturn, the item search
 * dialog's callback, refills it from aucItemMgr and redraws through the static cs instance. Paging
 * works as in the buy panel, with the page size read from the same config key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgMarket_Search : MonitorBase
{
    public UILabel labTotal;
    public UILabel labPage;
    public UIButton btnLeft;
    public UIButton btnRight;
    public UIButton btnSearch;
    public UIScrollView listItem;
    public static DlgMarket_Search cs;
    int curPage;
    //搜索结果保存
    public static List<BidData> list = new List<BidData>();
    int itemsPerPage = 20;
    int totalPages = 1;
    void Start()
    {
        cs = this;
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
        btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(OnBtnRight));
        labPage.text = "0";
        itemsPerPage = ConstVal.GetVal("MarketItemsPerPage", 20);
        labTotal.text = string.Empty;
        // Draws whatever the static list already holds, so earlier results show when the panel
        // opens.
        RefreshList();
        MonitorEvent("RefreshBid");
    }
    void OnBtnSearch()
    {
        if (DlgMarket.cs.t == 1)//切换到宠物搜索的时候显示准备好的界面
        {
            DlgMarketSearchOpt.Show(DlgMarket.opts, DlgMarket.cs.OnSearchOptChanged,DlgMarket.cs.OnSearchOptReset);
        }
        else
        {
            DlgMarketSearchItem.Show(OnSearchItemReturn);
        }
    }
    public void OnSearchItemReturn(string nameKey,int priceFrom,int priceTo,bool priceType1,bool priceType2)
    {
        // Only aucItemMgr is scanned, so this finds item listings only; the whole table is read
        // each time, and BidDataMatchOpts drops expired and closed listings.
        list.Clear();//清除
        foreach (BidData d in WorldProxy.instance.aucItemMgr.table.Values)
        {
            if (BidDataMatchOpts(d,nameKey,priceFrom,priceTo,priceType1,priceType2))
            {
                list.Add(d);
            }
        }
        cs.RefreshList();
    }
    bool BidDataMatchOpts(BidData bid,string nameKey,int priceFrom,int priceTo,bool priceType1,bool priceType2)//都是道具哦
    {
        // Compares against server time, unlike the buy panel's filter, which uses
        // Timer.TimestampNow.
        if (bid.dt < Timer.SvrTimestampNow())
        {
            return false;
        }
        // Any state above 0 is rejected.
        if (bid.sts > 0)
        {
            return false;
        }
        if (!string.IsNullOrEmpty(nameKey) && !bid.GetName().Contains(nameKey))
        {
            return false;
        }
        // priceFrom is an inclusive lower bound, and a priceTo of 0 or less means no upper bound.
        // Example: 100 and 0 accept every price from 100 up.
        if (bid.price < priceFrom)
        {
            return false;
        }
        if (priceTo>0&&bid.price>priceTo)
        {
            return false;
        }
        // Each flag admits one currency code: priceType1 for 990001 and priceType2 for 990002.
        // Listings in any other currency pass both checks.
        if (!priceType1&&bid.pt==990001)
        {
            return false;
        }
        if (!priceType2 && bid.pt == 990002)
        {
            return false;
        }
        return true;
    }
    void OnRefreshBid(WorldEvent oneEvent)
    {
        // Redraws the current page so rows show updated bid data.
        SetPage(curPage);
    }
    public void RefreshList()
    {
        // Ceiling division as in the buy panel: 21 results at 20 per page gives 2 pages, and no
        // results gives 0.
        totalPages = (itemsPerPage - 1 + list.Count) / itemsPerPage;//总页数
        SetPage(0);
    }
    void SetPage(int page)
    {
        curPage = page;
        labTotal.text =StrInfo.Format( "搜到符合条件的商品共{0}件", list.Count);
        labPage.text = StrInfo.Format("{0}/{1}", 1 + page, totalPages);
        //开始绘制
        NGUITools.DestroyChildren(listItem.transform);
        GameObject prefab = Resources.Load("dlg/marketitem")as GameObject;//加载资源
        // Draws the slice for the page, cut off at the end of the list, with rows stacked 112
        // units apart by child count.
        for (int i = page * itemsPerPage; i < (page + 1) * itemsPerPage && i < list.Count; i++)
        {
            BidData data = list[i];
            GameObject oneItem = Instantiate(prefab, listItem.transform);
            oneItem.transform.localPosition = new Vector3(0, -112 * listItem.transform.childCount);
            oneItem.GetComponent<MarketItem>().SetData(data);//填充数据
        }
        listItem.ResetPosition();
    }
    void OnBtnLeft()
    {
        if (curPage > 0)
        {
            curPage--;
            SetPage(curPage);
        }
    }
    void OnBtnRight()
    {
        // With totalPages at 0 or 1, this never advances.
        if (curPage < totalPages - 1)
        {
            curPage++;
            SetPage(curPage);
        }
    }
    void OnTapAuc(BidData aucData)
    {
        DlgMarketBid.Show(aucData);
    }
    void Update()
    {

    }
}
