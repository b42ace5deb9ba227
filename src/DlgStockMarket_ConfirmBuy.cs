/*
 * Confirmation step of a buy. Show creates the dialog and calls SetData at once, which stores
 * price and count and fills the tax, cost and net labels. OK sends StockBuy only when the net
 * amount stays positive.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgStockMarket_ConfirmBuy : MonoBehaviour {

    public UILabel labTax;
    public UIButton btnTax;
    
    public UILabel labGold;
    public UILabel labD;
    public UILabel labPrice;

    public UIButton btnOK;
    public UIButton btnCancel;
	// Use this for initialization
	void Start () {
        btnCancel.onClick.Add(new EventDelegate(()=> {
            Destroy(gameObject);
        }));
        btnOK.onClick.Add(new EventDelegate(()=> {
            OnBtnOK();
        }));

        btnTax.onClick.Add(new EventDelegate(OnBtnTax));
	}

    void OnBtnTax()
    {
        DlgMsg.Show("点券税率说明", 15, null);
    }

    void OnBtnOK()
    {
        if (finalCnt > 0)
        {
            JsonData jd = new JsonData();
            jd["price"] = myPrice;
            jd["cnt"] = myCnt;
            
            // Sends the requested count and price, not the net amount shown after tax.
            WorldProxy.instance.SendDataToServer("StockBuy", jd);

            Destroy(gameObject);
        }
        else
        {
            DlgMsg.Show("无法购买", 3, null);
        }
    }
	// Update is called once per frame
	void Update () {
	
	}

    int myPrice;
    int myCnt;
    int finalCnt;
    void SetData(int price, int cnt)
    {
        myPrice = price;
        myCnt = cnt;
        int taxrate = DaldeDor.WorldProxy.instance.mainRole.GetTaxRate();
        labTax.text = string.Format("{0}%", taxrate);

        // The cost shown is price times count with a leading minus.
        labGold.text = string.Format("-{0}", myPrice * myCnt);

        // Tax is the rate applied per full 100 units, with a minimum of 1. For example, 500 units
        // at rate 3 give a tax of 15 and a net of 485, while 100 units at rate 0 give a tax of 1
        // and a net of 99.
        int tax = (myCnt / 100) * taxrate;
        if (tax <= 0)
        {
            tax = 1;
        }
        finalCnt = myCnt - tax;
        labD.text = string.Format("+{0}", finalCnt);

        labPrice.text = myPrice.ToString();
    }

    public static void Show(int price, int cnt)
    {
        GameObject go = DlgUtil.ShowDlg("dlg/dlgstockmarket_confirmbuy");
        go.GetComponent<DlgStockMarket_ConfirmBuy>().SetData(price, cnt);
    }
}
