/*
 * Hosts the exchange screen and switches between its panels by sliding them: the visible panel
 * sits at x 0 and the others at x 1280. Start shows the mode panel, fills the two currency names
 * and balances, and refreshes the balances on each ItemData event. Buy is gated by a role
 * property, Sell redirects to the bill list once the bill cap is reached, and Back steps back
 * through the panels before closing. The static cs lets the sell panel open the bill list.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgStockMarket : MonitorBase {

    public UILabel labNameP;
    public UILabel labNameD;
    public UILabel labP;
    public UILabel labD;

    public UIButton btnBuy;
    public UIButton btnSell;
    public UIButton btnBack;
    public UIButton btnHelp;

    public GameObject goHangqing;
    public GameObject goContainerBuy;
    public GameObject goContainerSell;
    public GameObject goContainerMode;
    public GameObject goMyBill;
	// Use this for initialization

    public static DlgStockMarket cs;
    public override void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
        base.OnDestroy();
    }
	void Start () {
        if (cs == null)
        {
            cs = this;
        }
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnHelp.onClick.Add(new EventDelegate(OnBtnHelp));

        btnBuy.onClick.Add(new EventDelegate(OnBtnBuy));
        btnSell.onClick.Add(new EventDelegate(OnBtnSell));
        OnBtnMode();

        labNameD.text = ItemInfo.GetInfo(990002).GetName();
        labNameP.text = ItemInfo.GetInfo(990001).GetName();

        RefreshDP();
        MonitorEvent("ItemData");
	}

    /// <summary>
    /// Mode panel goes to x 0 and every other panel is pushed to x 1280.
    /// </summary>
    void OnBtnMode()
    {
        goContainerMode.transform.localPosition = Vector3.zero;

        goHangqing.transform.localPosition = new Vector3(1280 * 1, 0);
        goContainerBuy.transform.localPosition = new Vector3(1280 * 1, 0);
        goContainerSell.transform.localPosition = new Vector3(1280 * 1, 0);
        goMyBill.transform.localPosition = new Vector3(1280 * 1, 0);
    }

    void OnItemData(WorldEvent oneEvent)
    {
        RefreshDP();    
    }

    void RefreshDP()
    {
        labD.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
        labP.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.P);
    }

    /// <summary>
    /// Shows only the bill panel and asks the server for the role's bills, tagged with the current
    /// timestamp.
    /// </summary>
    public void ShowMyBill()
    {
        goContainerMode.transform.localPosition = new Vector3(1280 * 1, 0);

        goHangqing.transform.localPosition = new Vector3(1280 * 1, 0);
        goContainerBuy.transform.localPosition = new Vector3(1280 * 1, 0);
        goContainerSell.transform.localPosition = new Vector3(1280 * 1, 0);
        goMyBill.transform.localPosition = new Vector3(0, 0);

        WorldProxy.instance.SendDataToServer("LoadMyStock", "t", Timer.TimestampNow());
    }
    void OnBtnBuy()
    {
        // Buying opens only when the MarketSell property is above zero. Otherwise a message is
        // shown and the panels stay where they are.
        if (WorldProxy.instance.mainRole.propMgr.GetPropInt("MarketSell") > 0)
        {
            goContainerMode.transform.localPosition = new Vector3(1280 * 1, 0);

            goHangqing.transform.localPosition = new Vector3(0, 0);
            goContainerBuy.transform.localPosition = new Vector3(0, 0);
            goContainerSell.transform.localPosition = new Vector3(1280 * 1, 0);
            goMyBill.transform.localPosition = new Vector3(1280 * 1, 0);
        }
        else
        {
            DlgMsg.Show("你还不能在交易所购买点券", 5, null);
        }
    }

    void OnBtnSell()
    {
        // At or above the bill cap (MaxBill, 9 if not set) the bill list is shown instead of the
        // sell form. A null myDSell counts as below the cap.
        if (WorldProxy.instance.mainRole.myDSell != null &&
            WorldProxy.instance.mainRole.myDSell.CountBill() >= ConstVal.GetVal("MaxBill", 9))
        {
            ShowMyBill();
        }
        else
        {
            goContainerMode.transform.localPosition = new Vector3(1280 * 1, 0);

            goHangqing.transform.localPosition = new Vector3(0, 0);
            goContainerBuy.transform.localPosition = new Vector3(1280 * 1, 0);
            goContainerSell.transform.localPosition = new Vector3(0, 0);
            goMyBill.transform.localPosition = new Vector3(1280 * 1, 0);
        }
    }
    void OnBtnBack()
    {
        // Position decides where Back goes, and x below 1 means that panel is on screen. From the
        // mode panel the dialog closes. From the bill list it returns to the sell form, or to mode
        // when the cap is reached. From buy or sell it returns to mode.
        if (goContainerMode.transform.localPosition.x < 1)
        {
            Destroy(gameObject);
        }
        else
        {
            if (goMyBill.transform.localPosition.x < 1)
            {
                if (WorldProxy.instance.mainRole.myDSell.CountBill() >= ConstVal.GetVal("MaxBill", 9))
                {
                    OnBtnMode();
                }
                else
                {
                    OnBtnSell();
                }
            }
            else
            {
                OnBtnMode();
            }
        }
    }

    void OnBtnHelp()
    {
        DlgIntro.Show("点券交易规则", "点券交易规则内容");
    }

	// Update is called once per frame
	void Update () {
	
	}
}
