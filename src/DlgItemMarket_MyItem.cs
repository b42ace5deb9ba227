/*
 * Shows one of the player's own listings and lets them collect proceeds or withdraw it. Show calls
 * SetItem right after creating the dialog, and Start then requests fresh data by the listing's
 * guid. Both sync events re-find the listing by guid in mainRole.myItemSell and redraw.
 */
using DaldeDor;
using UnityEngine;

//道具交易所
public class DlgItemMarket_MyItem : MonitorBase {

	public UILabel labName;
	public UISprite sprIcon;
	public UILabel labDesc;
	public UILabel labSold;
	public UILabel labPrice;
	public UILabel labTotal;
	public UILabel labRemain;
	public UILabel labGet;
	public UILabel labTax;



	public UIButton btnGet;
	public UIButton btnCallback;
	public UIButton btnCancel;

	public GameObject	goSold;
	public UISprite[] sprCurrency;

	private MyItemSell	myItem;

	void	Start()
	{
		btnCancel.onClick.Add (new EventDelegate (delegate {
			Destroy (this.gameObject);
		}));
		btnGet.onClick.Add(new EventDelegate(OnBtnGet));
		btnCallback.onClick.Add(new EventDelegate(OnBtnCallback));
		MonitorEvent ("MyItemSell");
		MonitorEvent ("SyncMyItemSell");

		WorldProxy.instance.SendDataToServer ("LoadMyItemSell", "guid", myItem.guid);
	}

	void	OnSyncMyItemSell(WorldEvent oneEvent){
		myItem = WorldProxy.instance.mainRole.myItemSell.Find (myItem.guid);
		Refresh ();
	}

	void OnMyItemSell(WorldEvent oneEvent){
		myItem = WorldProxy.instance.mainRole.myItemSell.Find (myItem.guid);
		Refresh ();
	}

	void OnBtnGet(){
		WorldProxy.instance.SendDataToServer ("ItemMarketGetD", myItem.ToJsonData());
		Destroy (this.gameObject);
	}

	void OnBtnCallback()
	{
		// Withdrawal is refused while sold is above zero; proceeds must be collected first.
		if (myItem.sold > 0) {
			DlgMsg.Show ("请先提取售出部分的所得");
			return;
		}
		WorldProxy.instance.SendDataToServer ("ItemMarketCancel", myItem.ToJsonData());
		btnCallback.gameObject.SetActive (false);
		Destroy (this.gameObject);
	}


	void	SetItem(MyItemSell item)
	{
		myItem = item;
		Refresh ();
	}

	void	Refresh()
	{
		ItemInfo item = myItem.info;

		labName.text = item.GetName ();
		labDesc.text = item.GetDesc ();

		if (item.atlas > 0) {
			sprIcon.atlas = ResMgr.atlasItem1;
		} else {
			sprIcon.atlas = ResMgr.atlasItem;
		}
		sprIcon.spriteName = item.icon;

		labSold.text = myItem.sold.ToString ();
		labPrice.text =  StrInfo.GetNumberString (myItem.price);
		labTotal.text = StrInfo.GetNumberString (myItem.price * myItem.sold);
		labRemain.text = myItem.cnt.ToString ();

		int taxRate = WorldProxy.instance.mainRole.GetTaxRate ();
		labTax.text = string.Format ("{0}%", taxRate);
		// The fee uses integer division by 100 and is at least 1: price 30 × 5 sold = 150, 150/100
		// = 1, at 20% fee 20, shown 130; with total 90, 90/100 = 0 so fee becomes 1 and 89 is
		// shown.
		int total = myItem.price * myItem.sold;
		int fee = total / 100 * taxRate;
		if (fee <= 0) {
			fee = 1;
		}
		total -= fee;
		labGet.text = StrInfo.GetNumberString (total);
		// Withdraw appears only while units remain, the sold panel only once something sold, and
		// the description only while nothing sold.
		btnCallback.gameObject.SetActive (myItem.cnt > 0);
		goSold.SetActive (myItem.sold > 0);
		labDesc.gameObject.SetActive (myItem.sold == 0);
		for (int i = 0; i < sprCurrency.Length; ++i) {
			sprCurrency [i].atlas = ResMgr.atlasItem;
			sprCurrency [i].spriteName = myItem.pt.ToString();
		}
	}

	static public void Show(MyItemSell item)
	{
		GameObject newDlg = DlgUtil.ShowDlg ("Dlg/DlgItemMarket_MyItem");
		newDlg.GetComponent<DlgItemMarket_MyItem> ().SetItem (item);
	}
}
