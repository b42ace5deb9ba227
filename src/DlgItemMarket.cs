/*
 * Hosts the item market screen: it wires the back, rules, buy and sell buttons, labels the role's
 * two holdings with the names of items 990002 and 990001, and requests market data on open. The
 * mode, sell and search panels are switched by moving them between x 0, on screen, and x 1280, off
 * screen.
 */
using DaldeDor;
using UnityEngine;

//道具交易所
public class DlgItemMarket : MonitorBase {
	/// <summary>
	/// Cleared in OnDestroy only while it still refers to this instance, so a newer dialog's
	/// reference survives an older one's teardown.
	/// </summary>
	public static DlgItemMarket cs = null;

	public UILabel labPName;
	public UILabel labDName;
	public UILabel labP;
	public UILabel labD;


	public UIButton	btnBack;
	public GameObject goMode;
	public GameObject goSell; //上架货架
	public GameObject goSearch;//购买找货界面

	public UIButton btnBuy;
	public UIButton btnSell;
	public UIButton btnRule;

	void	Start()
	{
		cs = this;
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnRule.onClick.Add(new EventDelegate(OnBtnRule));
		btnBuy.onClick.Add(new EventDelegate(OnBtnBuy));
		btnSell.onClick.Add(new EventDelegate(OnBtnSell));

		OnBtnMode();
		MonitorEvent ("ItemData");
		MonitorEvent ("MyItemSell");
		MonitorEvent ("ItemMarket");
		labDName.text = ItemInfo.GetInfo (990002).GetName ();
		labPName.text = ItemInfo.GetInfo (990001).GetName();

		btnBuy.GetComponentInChildren<UILabel> ().text = StrInfo.GetVal ("买入道具");
		btnSell.GetComponentInChildren<UILabel> ().text = StrInfo.GetVal ("卖出道具");
		RefreshDP ();
		WorldProxy.instance.SendDataToServer ("LoadItemMarket", "t", Timer.TimestampNow());
	}

	void OnBtnRule(){
        DlgIntro.Show("道具交易规则", "道具交易规则内容");
	}

	public override void OnDestroy(){
		if (cs == this) {
			cs = null;
		}
		base.OnDestroy ();
	}

	void OnItemData(WorldEvent oneEvent){
		RefreshDP ();
	}

	void  RefreshDP(){
		labD.text = StrInfo.GetNumberString (WorldProxy.instance.mainRole.itemMgr.D);
		labP.text = StrInfo.GetNumberString (WorldProxy.instance.mainRole.itemMgr.P);
	}

	void OnBtnBack(){
		// A panel counts as shown when its x is below 1; mode is checked first, so back from mode
		// closes the dialog, while back from search or sell returns to mode.
		if (goMode.transform.localPosition.x < 1) {
			Destroy (this.gameObject);
		} else if (goSearch.transform.localPosition.x < 1) {
			OnBtnMode ();
		}else if (goSell.transform.localPosition.x < 1) {
			OnBtnMode ();
		}
	}

	void OnBtnMode(){
		goMode.transform.localPosition = new Vector3 (0, 0);
		goSell.transform.localPosition = new Vector3 (1280, 0);
		goSearch.transform.localPosition = new Vector3 (1280, 0);
	}

	void OnBtnBuy(){
		goMode.transform.localPosition = new Vector3 (1280, 0);
		goSell.transform.localPosition = new Vector3 (1280, 0);
		goSearch.transform.localPosition = new Vector3 (0, 0);
	}

	void OnBtnSell(){
		// Opening the sell panel needs the MarketSell property above zero; otherwise only a
		// message is shown and no request is sent.
		if (WorldProxy.instance.mainRole.propMgr.GetPropInt ("MarketSell") > 0) {
			goMode.transform.localPosition = new Vector3 (1280, 0);
			goSell.transform.localPosition = new Vector3 (0, 0);
			goSearch.transform.localPosition = new Vector3 (1280, 0);
			WorldProxy.instance.SendDataToServer ("LoadMyItemSell", "t", 0);
		} else {
			DlgMsg.Show ("你还不能在交易所出售精灵或道具", 5f, null);
		}
	}


	void	InitDlg(LitJson.JsonData json)
	{
	}
}
