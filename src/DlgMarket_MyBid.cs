/*
 * Lists the listings the player has bid on in the current mode and counts how many now have a
 * different buyer. Entries come from mainRole.listBidRes and are looked up by guid in the pet or
 * item manager. Rows are rebuilt from scratch when the panel opens and on each event it listens
 * for.
 */
using UnityEngine;
using DaldeDor;

public class DlgMarket_MyBid : MonitorBase
{
    public UILabel labTotal;
    public UIButton btnRefreshMyBid;
    public UIScrollView listItem;
    void Start()
    {
        MonitorEvent("AuctionMyBid");
        MonitorEvent("RefreshBid");
        MonitorEvent("RefreshBidRes");
        btnRefreshMyBid.onClick.Add(new EventDelegate(OnBtnRefreshMyBid));
        RefreshList();
    }
    void OnBtnRefreshMyBid()
    {
        // The button stays hidden until OnAuctionMyBid shows it again, so the request can't be
        // sent twice while waiting.
        btnRefreshMyBid.gameObject.SetActive(false);//隐藏
        NGUITools.DestroyChildren(listItem.transform);
        labTotal.text = StrInfo.GetVal("加载中……");
        WorldProxy.instance.SendDataToServer("LoadMyBid", "t", DlgMarket.cs.t);
    }
    void OnRefreshBid(WorldEvent oneEvent)//有人成交了,刷新一次吧
    {
        RefreshList();
    }
    //刷新竞拍商品的状态
    void OnRefreshBidRes()
    {
        RefreshList(); 
    }
    void OnAuctionMyBid(WorldEvent oneEvent)//自己成交了一件的时候才会来
    {
        btnRefreshMyBid.gameObject.SetActive(true);//显示
        RefreshList();
    }
    //显示
    void RefreshList()
    {
        NGUITools.DestroyChildren(listItem.transform);
        if (WorldProxy.instance.mainRole.listBidRes == null)
        {
            labTotal.text = string.Empty;
            return;
        }
        GameObject prefab = Resources.Load("dlg/marketitem")as GameObject;//加载资源
        int count = 0;//超越数量
        for (int i = 0;i<WorldProxy.instance.mainRole.listBidRes.Count; i++)
        {
            BidRes res= WorldProxy.instance.mainRole.listBidRes[i];
            if (res.ts>0)
            {
                continue;//不显示退款的了
            }
            BidData bidData= null;
            if (DlgMarket.cs.t ==1)
            {
                bidData= WorldProxy.instance.aucPetMgr.Find(res.guid);//找到竞价数据
            }
            else
            {
                bidData = WorldProxy.instance.aucItemMgr.Find(res.guid);
            }
            // Entries whose listing isn't in the loaded manager are skipped and are neither drawn
            // nor counted.
            if (bidData==null)
            {
                continue;
            }
            // A listing counts as outbid when its current buyer differs from the uid stored in the
            // player's bid entry.
            if (bidData !=null&&bidData.buyer!=res.uid)
            {
                count++;//超越
            }
            GameObject oneItem = Instantiate(prefab, listItem.transform);
            oneItem.transform.localPosition = new Vector3(0, -112 * listItem.transform.childCount);
            oneItem.GetComponent<MarketItem>().SetData(bidData);//填充数据
        }
        listItem.ResetPosition();
        // The total is the number of rows drawn, so skipped entries are left out of it.
        labTotal.text =StrInfo.Format("参与竞标{0}件商品,其中{1}件被超越", listItem.transform.childCount, count);
    }
    void Update()
    {

    }
}
