/*
 * Lists the role's own sell bills and the remaining bill capacity, rebuilding the list on both
 * MyDSell and SyncMyItemSell events. Until one of those arrives it shows a loading text.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
public class DlgStockMarket_MyBill : MonitorBase {

    public UILabel labRemain;
    public UIScrollView listBill;

	// Use this for initialization
	void Start () {
        labRemain.text = StrInfo.GetVal("加载中……");
        MonitorEvent("MyDSell");
        MonitorEvent("SyncMyItemSell");
	}

    void OnSyncMyItemSell(WorldEvent oneEvent)
    {
        Refresh();
    }

    void Refresh()
    {
        NGUITools.DestroyChildren(listBill.transform);

        // Remaining slots are MaxBill (9 by default) minus the bills in use, never below 0.
        labRemain.text = StrInfo.Format("剩余可挂单数：{0}", Mathf.Max(0, ConstVal.GetVal("MaxBill", 9) - WorldProxy.instance.mainRole.myDSell.CountBill()));
        Object prefab = Resources.Load("dlg/stockmarketmybillitem");
        for (int i = 0; i < WorldProxy.instance.mainRole.myDSell.listItems.Count; ++i)
        {
            MyItemSell item = WorldProxy.instance.mainRole.myDSell.listItems[i];
            // Bills with nothing left to sell and nothing sold are skipped.
            if (item.cnt <= 0 && item.sold <= 0)
            {
                continue;
            }
            GameObject go = (GameObject)GameObject.Instantiate(prefab, listBill.transform);
            // The Y offset uses the child count after this row is added, so in an empty container
            // the rows land at -108, -216 and so on.
            go.transform.localPosition = new Vector3(0, -listBill.transform.childCount * 108, 0);
            go.GetComponent<StockMarketMyBillItem>().SetData(item);
        }
        listBill.ResetPosition();
    }
    void OnMyDSell(WorldEvent oneEvent)
    {
        Refresh();
    }
	// Update is called once per frame
	void Update () {
	
	}
}
