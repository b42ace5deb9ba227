/*
 * Lets the player enter a market item search (a name substring, a price range and two price-type
 * toggles) and passes the values to a callback when OK is pressed. The criteria live in static
 * fields, so they outlive the dialog and pre-fill the next one. Show or InitDlg must supply the
 * callback before OK is pressed.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgMarketSearchItem : MonitorBase
{
    public UIInput inputName;
    public UIInput[] inputPrice;
    public UIToggle btn990001;
    public UIToggle btn990002;

    public UIButton btnOK;
    public UIButton btnCancel;

    public delegate void SearchItemCallback(string nameKey, int priceFrom, int priceTo, bool priceType1, bool priceType2);
    private SearchItemCallback callback;
    public static string nameKey = string.Empty;
    public static int priceFrom;
    public static int priceTo;
    public static bool priceType1 = true;
    public static bool priceType2 = true;

    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(delegate()
        {
            Destroy(gameObject);
        }));
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));

        inputName.value = nameKey;
        inputPrice[0].value = priceFrom.ToString();
        // A priceTo of 0 means no upper limit, so it is shown as an empty field rather than "0".
        inputPrice[1].value = (priceTo > 0) ? priceTo.ToString() : string.Empty;
        btn990001.value = priceType1;
        btn990002.value = priceType2;
        // Toggle changes are stored in the statics immediately, so they persist even if the dialog
        // is then cancelled.
        btn990001.onChange.Add(new EventDelegate(delegate()
        {
            priceType1 = UIToggle.current.value;
            refreshPriceType();
        }));
        btn990002.onChange.Add(new EventDelegate(delegate()
        {
            priceType2 = UIToggle.current.value;
            refreshPriceType();
        }));
        refreshPriceType();
    }
    void InitDlg(JsonData json)
    {
        // Keeps a callback already installed by Show. Otherwise it builds one that sends the
        // criteria to the server under the message name held in json["callback"], with the two
        // flags encoded as 1 or 0.
        if (callback == null)
        {
            callback = delegate(string nameKey, int priceFrom, int priceTo, bool priceType1, bool priceType2)
            {
                JsonData d = new JsonData();
                d["nameKey"] = nameKey;
                d["priceFrom"] = priceFrom;
                d["priceTo"] = priceTo;
                d["priceType1"] = priceType1 ? 1 : 0;
                d["priceType2"] = priceType2 ? 1 : 0;
                WorldProxy.instance.SendDataToServer((string)json["callback"], d);
            };
        }
    }

    void refreshPriceType()
    {
        Debug.Log("refreshPriceType");
         
    }

    void OnBtnOK()
    {
        nameKey = inputName.value;
        priceFrom = 0;
        // TryParse leaves 0 on empty or unparsable text, so a blank upper field yields priceTo 0,
        // which means unbounded.
        int.TryParse(inputPrice[0].value, out priceFrom);
        priceTo = 0;
        int.TryParse(inputPrice[1].value, out priceTo);
        callback(nameKey, priceFrom, priceTo, priceType1, priceType2);
        Destroy(gameObject);
    }

    bool BidDataMatchOpts(BidData bid)
    {
        // Rejects bids whose deadline is before the server's current time or whose state is past
        // bidding, then applies the name and price filters. For example, priceFrom 100 with
        // priceTo 0 accepts a price of 5000.
        if (bid.dt < Timer.SvrTimestampNow()) return false;         //时间过期啦
        if (bid.sts > BidState.bidding) return false;                              //该宠物已经被卖啦
        if (!string.IsNullOrEmpty(nameKey))
        {
            if (!bid.GetName().Contains(nameKey)) return false;     //名称不符合
        }
        if (bid.price < priceFrom) return false;                    //价格太低了？
        if (priceTo > 0 && bid.price > priceTo) return false;       //价格太高了？
        return true;
    }

    void Update()
    {
    }

    public static void Show(SearchItemCallback callback)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/dlgmarketsearchitem", true);
        go.GetComponent<DlgMarketSearchItem>().callback = callback;
    }
}
