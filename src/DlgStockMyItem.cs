/*
 * Detail view for one of the role's bills. Show creates it and sets myItem. Start draws it and
 * requests a fresh copy by guid, and each SyncMyItemSell event reloads the bill from myDSell by
 * that guid and redraws it. Get and Cancel send the bill to the server and close the view.
 */
using UnityEngine;
using DaldeDor;

using LitJson;

public class DlgStockMyItem : MonitorBase {

    public UILabel labPrice;
    public UILabel labCnt;
    public UILabel labSold;
    public UILabel labTotalP;

    public UIButton btnGet;
    public UIButton btnCancel;
    public UIButton btnClose;

    MyItemSell myItem;
	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(()=> {
            Destroy(gameObject);
        }));
        btnGet.onClick.Add(new EventDelegate(OnBtnGet));
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
        MonitorEvent("SyncMyItemSell");

        Refresh();
        WorldProxy.instance.SendDataToServer("LoadMyStockOne", "guid", myItem.guid);
	}

    void OnSyncMyItemSell(WorldEvent oneEvent)
    {
        myItem = WorldProxy.instance.mainRole.myDSell.Find(myItem.guid);
        Refresh();
    }
    void Refresh()
    {
        labCnt.text = myItem.cnt.ToString();
        labPrice.text = myItem.price.ToString();
        labSold.text = myItem.sold.ToString();
        // The total paid is sold times price, so 200 sold at 3 gives 600.
        labTotalP.text = StrInfo.GetNumberString(myItem.sold * myItem.price);

        labTotalP.transform.parent.gameObject.SetActive(myItem.sold > 0);

        // Cancel is offered only while nothing has sold and some count remains. Get appears as
        // soon as anything has sold.
        btnCancel.gameObject.SetActive(myItem.sold <= 0 && myItem.cnt > 0);
        btnGet.gameObject.SetActive(myItem.sold > 0);
    }
    void OnBtnGet()
    {
        WorldProxy.instance.SendDataToServer("StockGetPayment", myItem.ToJsonData());
        Destroy(gameObject);
    }
    void OnBtnCancel()
    {
        WorldProxy.instance.SendDataToServer("StockCancel", myItem.ToJsonData());
        Destroy(gameObject);
    }
	// Update is called once per frame
	void Update () {
	
	}

    public static void Show(MyItemSell item)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgStockMyItem");
        go.GetComponent<DlgStockMyItem>().myItem = item;
    }
}
