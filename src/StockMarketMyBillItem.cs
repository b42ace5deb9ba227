/*
 * Shows one of the player's own market sell orders and keeps it in step with the SyncMyItemSell
 * event. That event reloads the order by guid from the role's sell list and redraws it. The row
 * destroys itself once both count and sold are zero or below.
 */
using UnityEngine;

public class StockMarketMyBillItem : MonitorBase {
	public UILabel labPrice;
	public UILabel labCnt;
	public UILabel labSold;
	public UIButton btnCancelBill;

	DaldeDor.MyItemSell myItem;		// 该挂单的具体信息

	// Use this for initialization
	void Start () {
		this.btnCancelBill.onClick.Add( new EventDelegate(this.OnBtnCancelBill));
		this.GetComponent<UIButton>().onClick.Add( new EventDelegate(this.OnBtnTap));
		MonitorEvent( "SyncMyItemSell");		// 监听对挂单的所有操作：取消，卖出，购入
	}
	void OnSyncMyItemSell( DaldeDor.WorldEvent oneEvent){
		// SetData must have run first, because the lookup uses the stored guid.
		this.myItem = DaldeDor.WorldProxy.instance.mainRole.myDSell.Find( myItem.guid);
		this.Refresh();
	}
	void OnBtnCancelBill(){
		DaldeDor.WorldProxy.instance.SendDataToServer( "StockCancel", this.myItem.ToJsonData());
		// Hiding the button stops a second cancel request for the same order.
		btnCancelBill.gameObject.SetActive(false);	// 按钮只按一次
	}
	void OnBtnTap(){
		// 打开详细挂单页面，修改价格和数量
		DlgStockMyItem.Show( this.myItem);
	}
	// Update is called once per frame
	void Update () {
	}
	void Refresh(){
		this.labPrice.text = this.myItem.price.ToString();
		this.labCnt.text = this.myItem.cnt.ToString();
		this.labSold.text = this.myItem.sold.ToString();
		// 如果卖光了，即当前维护的数量等于0的时候，就甩出去
		if( myItem.cnt <= 0 && myItem.sold <= 0){
			Destroy( this.gameObject);
		}
	}
	public void SetData( DaldeDor.MyItemSell item){
		this.myItem = item;
		this.Refresh();
	}
}
