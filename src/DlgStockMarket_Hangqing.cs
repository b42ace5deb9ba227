/*
 * Market quote panel. Start asks the server for the current quote, and the SyncItemSell event
 * fills the price and total, or shows the empty view when either is not positive. The last price
 * is kept in the static curPrice, which the buy panel uses to check cost.
 */
using UnityEngine;
using DaldeDor;

using LitJson;

public class DlgStockMarket_Hangqing : MonitorBase {

    public UILabel labPrice;
    public UILabel labTotal;
    public UIButton btnRefresh;
    public GameObject goNoBill;
    public GameObject goBill;
    /// <summary>
    /// Stays 0 until the first quote arrives.
    /// </summary>
    public static int curPrice = 0;
	// Use this for initialization
    void Start () {
        goNoBill.SetActive(true);
        goBill.SetActive(false);
        RefreshStock();

        btnRefresh.onClick.Add(new EventDelegate(RefreshStock));
        MonitorEvent("SyncItemSell");
    }

    void RefreshStock()
    {
        // The refresh button is hidden for 10 seconds after each request, so requests from this
        // panel are at least that far apart.
        btnRefresh.gameObject.active = false;
        DaldeDor.WorldProxy.instance.SendDataToServer("StockLoad", "t", Timer.TimestampNow());
        Invoke("EnableBtnRefresh", 10);
    }

    void EnableBtnRefresh()
    {
        btnRefresh.gameObject.active = true;
    }
    void OnSyncItemSell(WorldEvent oneEvent)
    {
        int price = DaldeDor.WorldProxy.instance.stockInfo.price;
        // Stored even when zero, so an empty market sets curPrice to 0.
        curPrice = price;
        int cnt = DaldeDor.WorldProxy.instance.stockInfo.cnt;

        if (price > 0 && cnt > 0)
        {
            goNoBill.SetActive(false);
            goBill.SetActive(true);

            labPrice.text = StrInfo.GetNumberString(price);
            labTotal.text = StrInfo.GetNumberString(cnt);
        }
        else
        {
            goNoBill.SetActive(true);
            goBill.SetActive(false);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
