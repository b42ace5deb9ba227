/*
 * Shows the player's own listings in the current mode and enforces the listing cap. Rows come from
 * mainRole.listSell, keeping entries whose state is not past bidding and looking each guid up in
 * the item or pet manager. RefreshList runs the rebuild as a coroutine, and the number of drawn
 * rows doubles as the count of active listings for the cap check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgMarket_Sell : MonitorBase
{
    public UIScrollView listItem;
    public UIButton btnNewSell;
    public UIButton btnRefresh;
    public UILabel labTotal;
    void Start()
    {
        btnRefresh.gameObject.SetActive(false);
        MonitorEvent("AuctionMySell");
        MonitorEvent("RefreshBid");
        btnNewSell.onClick.Add(new EventDelegate(OnBtnNewSell));
        btnRefresh.onClick.Add(new EventDelegate(OnBtnRefresh));
        RefreshList();
    }
    void OnRefreshBid(WorldEvent oneEvent)
    {
        RefreshList();
    }
    void OnBtnRefresh()
    {
    }
    void OnBtnNewSell()
    {
        string propName = "MarketSlot";
        if (DlgMarket.cs.t == 0)
        {
            propName = "AucItemSlot";
        }
        // The cap is the role property plus the config value under the same key, 10 by default: a
        // property of 2 gives 12 slots, and new listings are refused once 12 rows are drawn. Item
        // mode uses AucItemSlot and pet mode uses MarketSlot.
        if (listItem.transform.childCount >=WorldProxy.instance.mainRole.propMgr.GetPropInt(propName)+ConstVal.GetVal(propName,10))
        {
            DlgMsg.Show("已到达上架商品上限", 3, null);
            return;
        }
        DlgMarket_SelToSell.Show(OnBtnRefresh);
    }
    void OnAuctionMySell(WorldEvent oneEvent)
    {
        btnRefresh.gameObject.SetActive(false);
        btnNewSell.gameObject.SetActive(true);
        RefreshList();
    }
    private Coroutine refreshCo;
    void RefreshList()
    {
        // Stopping the rebuild that is already running means only the latest one draws rows, so
        // events arriving close together can't add rows twice.
        if (refreshCo != null)
        {
            StopCoroutine(refreshCo);
        }
        refreshCo = StartCoroutine(DoRefreshList());
    }
    //自己上架的表格
    IEnumerator DoRefreshList()
    {
        NGUITools.DestroyChildren(listItem.transform);
        yield return null;//延时一帧
        GameObject prefab = Resources.Load("dlg/marketitem")as GameObject;//加载资源
        for (int i = 0; WorldProxy.instance.mainRole.listSell!=null&& i < WorldProxy.instance.mainRole.listSell.Count; i++)
        {
            // Null entries and entries whose state is past bidding are skipped.
            if(WorldProxy.instance.mainRole.listSell[i] == null || WorldProxy.instance.mainRole.listSell[i].sts > BidState.bidding)
            {
                continue; 
            }
            //根据guid到WorldProxy找到对应的对象显示 
            BidData bidData = null;
            if (DlgMarket.cs.t == 0)
            {
                bidData = WorldProxy.instance.aucItemMgr.Find(WorldProxy.instance.mainRole.listSell[i].guid);//找到竞价数据
            }
            else
            {
                bidData = WorldProxy.instance.aucPetMgr.Find( WorldProxy.instance.mainRole.listSell[i].guid);//找到竞价数据
            }
            // A listing missing from the loaded manager draws no row, so it does not count against
            // the cap.
            if (bidData !=null)
            {
                GameObject oneItem = Instantiate(prefab, listItem.transform);
                oneItem.transform.localPosition = new Vector3(0, -112 * listItem.transform.childCount);
                oneItem.GetComponent<MarketItem>().SetData(bidData);//填充数据
            }

        }
        listItem.ResetPosition();
        string propName = "MarketSlot";
        if (DlgMarket.cs.t == 0)
        {
            propName = "AucItemSlot";
        }
        int total = WorldProxy.instance.mainRole.propMgr.GetPropInt(propName) + ConstVal.GetVal(propName, 10);
        // Shows the drawn rows against the same cap that OnBtnNewSell checks.
        labTotal.text = StrInfo.Format("已上架 {0}/{1}",listItem.transform.childCount,total);
    }
    void OnTapItem(BidData aucData)
    {
        if (Application.isEditor)
        {
            Debug.Log("tap auc " + aucData.guid);
        }
        DlgMarketBid.Show(aucData);

    }
    void Update()
    {

    }
}
