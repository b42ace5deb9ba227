/*
 * Sell form: checks the bill cap, then the price and count, and sends StockSell. The My Bill
 * button goes through the static DlgStockMarket.cs, so a market dialog must be open.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgStockMarket_Sell : MonoBehaviour {

    public UIInput inputPrice;
    public UIInput inputCount;

    public UIButton btnSell;
    public UIButton btnMyBill;

	// Use this for initialization
    void Start()
    {
        btnSell.onClick.Add(new EventDelegate(OnBtnSell));
        btnMyBill.onClick.Add(new EventDelegate(OnBtnMyBill));
    }

    void OnBtnMyBill()
    {
        DlgStockMarket.cs.ShowMyBill();
    }

    void OnBtnSell()
    {
        if (WorldProxy.instance.mainRole.myDSell != null &&
            WorldProxy.instance.mainRole.myDSell.CountBill() >= ConstVal.GetVal("MaxBill", 9))
        {
            DlgMsg.Show("挂单数已达到上限", 3, null);
            return;
        }

        int price = 0;
        int cnt = 0;
        // Accepted only when the price is above 0 and the count is a multiple of 100, at least 100
        // and within the D balance. A count of 250 or 50 is rejected.
        if (int.TryParse(inputPrice.value, out price) && int.TryParse(inputCount.value, out cnt) &&
            price > 0 && cnt >= 100 && cnt % 100 == 0 && cnt <= WorldProxy.instance.mainRole.itemMgr.D)
        {
            JsonData jd = new JsonData();
            jd["price"] = price;
            jd["cnt"] = cnt;
            WorldProxy.instance.SendDataToServer("StockSell", jd);
            // Only the count is cleared, so the price stays filled in for the next bill.
            inputCount.value = string.Empty;
        }
        else
        {
            DlgMsg.Show("请输入正确的价格和数量,价格必须大于0，数量必须是100的整数倍，并且不能超过你拥有的数量", 3, null);
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}
