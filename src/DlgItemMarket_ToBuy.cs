/*
 * Purchase dialog for one market listing. Show passes the listing to SetItem, Start sends its item
 * id and pt with LoadItemSell, and each SyncItemSell event redraws from the stored listing. The
 * entered quantity is parsed on every change to recolour the total, and OnBtnOK validates it
 * before a confirmation dialog whose callback sends the buy request.
 */
using System;
using DaldeDor;
using UnityEngine;

//道具交易所
public class DlgItemMarket_ToBuy : MonitorBase {

	public UIButton btnOK;
	public UIButton btnCancel;

	public UILabel labName;
	public UISprite sprIcon;
	public UILabel labCnt;
	public UIInput inputCnt;
	public UILabel labPrice;
	public UILabel labPriceTotal;
	public UILabel labDesc;
	public UILabel labMyCnt;

	public UIButton btnPreview;
	public UISprite[] sprCurrency;

	private Item_Sell	myItem;
	/// <summary>
	/// Parsed from inputCnt; left 0 when the text is not a number, which OnBtnOK rejects.
	/// </summary>
	private int myCnt = 0;

	void	Start()
	{
		btnCancel.onClick.Add (new EventDelegate (delegate {
			Destroy (this.gameObject);
		}));
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		inputCnt.onChange.Add(new EventDelegate(OnInputChange));
		btnPreview.onClick.Add(new EventDelegate(OnBtnPreview));
		MonitorEvent ("SyncItemSell");


		LitJson.JsonData	jd = new LitJson.JsonData ();
		jd ["item"] = myItem.id;
		jd ["pt"] = myItem.pt;
		WorldProxy.instance.SendDataToServer ("LoadItemSell", jd);
	}

	void OnBtnPreview()
	{
		DlgPreview.Show (DlgClothPreview.GetPreviewId (myItem.id));
	}

	void	OnSyncItemSell(WorldEvent oneEvent){
		Refresh ();
	}

	void OnBtnOK(){
		// Quantity must be from 1 to the listed cnt, and price × myCnt must not exceed the
		// player's count of item pt.
		if (myCnt > myItem.cnt || myCnt <= 0) {
			DlgMsg.Show ("请输入合适的购买数量");
			return;
		}
		if (myItem.price * myCnt > WorldProxy.instance.mainRole.itemMgr.GetItemCount(myItem.pt)) {
			DlgMsg.Show (StrInfo.Format("{0}不足，请调整购买数量", ItemInfo.GetItemName(myItem.pt)));
			return;
		}
		DlgConfirm.Show (StrInfo.Format ("确定要以{3}单价{0}购买{1}个{2}吗?\n请注意核对价格和数量", myItem.price, myCnt, myItem.info.GetName(), ItemInfo.GetItemName(myItem.pt)), new OnDlgConfirmReturn (OnConfirmBuy), null);
	}

	void OnConfirmBuy(System.Object obj,int resp){
		// Only a response of 0 sends the order; the price and pt sent are those the player saw in
		// the confirmation.
		if (resp == 0) {
			LitJson.JsonData jd = new LitJson.JsonData ();
			jd ["id"] = myItem.id;
			jd ["cnt"] = myCnt;
			jd ["price"] = myItem.price;
			jd ["pt"] = myItem.pt;
			WorldProxy.instance.SendDataToServer ("ItemMarketBuy", jd);
			Destroy (this.gameObject);
		}
	}

	void OnBtnCallback(){
		if (myItem.cnt > 0) {
			WorldProxy.instance.SendDataToServer ("ItemMarketCancel", myItem.ToJsonData());
			Destroy (this.gameObject);
		}
	}

	void OnInputChange()
	{
        int.TryParse(inputCnt.value, out myCnt);
		string textColor = string.Empty;
		if (myItem.price * myCnt > WorldProxy.instance.mainRole.itemMgr.GetItemCount (myItem.pt)) {
			// NGUI colour tag turning the total red when the player holds less of pt than it
			// costs.
			textColor = "[ff0000]";
		}
		labPriceTotal.text = textColor + StrInfo.GetNumberString (myItem.price * myCnt);
	}



	void Update(){
	}

	void	SetItem(Item_Sell item)
	{
		myItem = item;
		Refresh ();
	}

	void	Refresh()
	{
		ItemInfo item = ItemInfo.GetInfo (myItem.id);

		labName.text = item.GetName ();
		labDesc.text = item.GetDesc ();

		if (item.atlas > 0) {
			sprIcon.atlas = ResMgr.atlasItem1;
		} else {
			sprIcon.atlas = ResMgr.atlasItem;
		}
		sprIcon.spriteName = item.icon;
        labCnt.text = myItem.cnt.ToString();
		labPrice.text = StrInfo.GetNumberString (myItem.price);
        // Shows how many of the listed item itself the player owns, not of the payment item.
        labMyCnt.text = WorldProxy.instance.mainRole.itemMgr.GetItemCount(myItem.id).ToString();
        // Recomputes the total so it reflects the refreshed price.
        OnInputChange();
        btnPreview.gameObject.SetActive(DlgClothPreview.GetPreviewId(item.id) > 0);
		for (int i = 0; i < sprCurrency.Length; ++i) {
			sprCurrency [i].atlas = ResMgr.atlasItem;
			sprCurrency [i].spriteName = myItem.pt.ToString();
		}
	}

	static public void Show(Item_Sell item)
	{
		GameObject newDlg = DlgUtil.ShowDlg ("Dlg/DlgItemMarket_ToBuy");
		newDlg.GetComponent<DlgItemMarket_ToBuy> ().SetItem (item);
	}
}
