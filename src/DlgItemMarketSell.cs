/*
 * Lists the player's own market listings in a scroll view and guards creating new ones against a
 * slot limit. Start, the two sell-event handlers and the new-listing dialog's callback all end in
 * RefreshList. RefreshList restarts a coroutine that clears the rows, waits a frame, rebuilds one
 * row per listing and updates the count label.
 */
using UnityEngine;
using DaldeDor;
using System.Collections;
using LitJson;

public class DlgItemMarketSell : MonitorBase
{
    public UIScrollView listItem;
    public UIButton btnNewSell;
    public UILabel labTotal;

    void Start()
    {
        MonitorEvent("MyItemSell");
        MonitorEvent("SyncMyItemSell");
        btnNewSell.onClick.Add(new EventDelegate(OnBtnNewSell));
        RefreshList();
    }

    void OnMyItemSell(WorldEvent oneEvent)
    {
        RefreshList();
    }
    void OnSyncMyItemSell(WorldEvent oneEvent)
    {
        RefreshList();
    }

    void OnBtnNewSell()
    {
        // The limit is the MarketSlot property plus a constant that defaults to 10, compared with
        // the rows currently shown. With the property at 2, a 12th row blocks any new listing.
        if (listItem.transform.childCount >= WorldProxy.instance.mainRole.propMgr.GetPropInt("MarketSlot") + ConstVal.GetVal("MarketSlot", 10))
        {
            DlgMsg.Show("已到达上架商品上限", 3.0f);
            return;
        }
        DlgItemMarket_ToSell.Show(RefreshList);
    }

    void OnItemMySell(WorldEvent oneEvent)
    {
        RefreshList();
    }
    void RefreshList()
    {
        StartCoroutine(DoRefreshList());
    }
    IEnumerator DoRefreshList()
    {
        NGUITools.DestroyChildren(listItem.transform);
        // Waits one frame so the cleared rows are out of the way before rows are counted again for
        // layout and the label.
        yield return null;
        GameObject prefab = Resources.Load("dlg/prefab/itemmarketmyitem") as GameObject;
        for (int i = 0; WorldProxy.instance.mainRole.myItemSell != null && i < WorldProxy.instance.mainRole.myItemSell.listItems.Count; ++i)
        {
            MyItemSell mis = WorldProxy.instance.mainRole.myItemSell.listItems[i];
            // Listings with nothing left and nothing sold are skipped; sold-out listings still get
            // a row and count toward the limit.
            if (mis.cnt <= 0 && mis.sold <= 0)
            {
                continue;
            }
            GameObject go = GameObject.Instantiate(prefab, listItem.transform) as GameObject;
            // childCount already includes the new row, so rows land at -100, -200 and so on.
            go.transform.localPosition = new Vector3(0, -100 * listItem.transform.childCount);
            go.GetComponent<ItemMarketMyItem>().SetData(mis);
        }
        listItem.ResetPosition();
        int total = WorldProxy.instance.mainRole.propMgr.GetPropInt("MarketSlot") + ConstVal.GetVal("MarketSlot", 10);
        labTotal.text = StrInfo.Format("已上架 {0}/{1}", listItem.transform.childCount, total);
    }
}
