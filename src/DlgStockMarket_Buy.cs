/*
 * Checks a buy quantity and opens the confirmation dialog. The quantity must be a whole multiple
 * of 100 and at least 100. Quantity times the last quoted price from the market panel may not
 * exceed the role's P balance, so buying 300 at price 5 needs 1500.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgStockMarket_Buy : MonoBehaviour {

    public UIInput inputBuy;
    public UIButton btnCommit;
	// Use this for initialization
	void Start () {
        btnCommit.onClick.Add(new EventDelegate(OnBtnCommit));
	}

    void OnBtnCommit()
    {
        int buy = 0;
        if (int.TryParse(inputBuy.value, out buy) && buy >= 100 && buy % 100 == 0)
        {
            if (buy * DlgStockMarket_Hangqing.curPrice > WorldProxy.instance.mainRole.itemMgr.P)
            {
                DlgMsg.Show("零花钱不足！", 3, null);
                return;
            }

            DlgStockMarket_ConfirmBuy.Show(DlgStockMarket_Hangqing.curPrice, buy);
        }
        else
        {
            DlgMsg.Show("购买数量必须是100的整数倍", 3, null);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
