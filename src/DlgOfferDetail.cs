/*
 * Shows one bounty offer from its JSON and lets the player bid on it, supply its item or pet
 * target, cancel it or collect its outcome. Show creates the dialog and stores the offer JSON in
 * myJson. Start then wires the buttons and subscribes to the RefreshOffer and OfferRes events. It
 * also asks the server for fresh offer data now and every 30 seconds, and once for the player's
 * own bid record. Events with the same guid replace myJson or myRes and call Refresh, which
 * rebuilds every label and decides from role, expiry and myRes which buttons appear. A bid passes
 * OnBtnOK's checks and a confirm dialog before OnRealDoBid sends it.
 */
using UnityEngine;
using DaldeDor;

public class DlgOfferDetail:MonitorBase
{
	// 通过面板编辑注入的对象
	public UISprite itemIcon;
	public UISprite petIcon;
	public UISprite sprSG;
	public UILabel labName;
	public UILabel labDesc;
	public UILabel labTime;
	public UILabel labPrice;
	public UIInput inputMyPrice;
	public UIButton btnDetail;
	public UIButton btnProvide;
	public UIButton btnOK;
	public UIButton btnCancel;
	public UIButton btnRefreshPrice;
	public UIButton btnInfoMyPrice;
	public UILabel labImCurBidder;
	public UIButton btnGet;
	public UIButton btnCancelBid;
	public UIButton btnWho;
	public UISprite[] sprCurrency;

	/// <summary>
	/// Server timestamp of the latest RefreshOffer for this offer; Refresh only shows the final
	/// outcome once this is at or past expire. Example: with expire 1000, a last refresh at 990
	/// shows the refresh prompt, while a refresh arriving at 1005 shows the result.
	/// </summary>
	int dtRefresh=0;
	/// <summary>
	/// Bid amount being entered; 0 means not yet chosen, so Refresh seeds it with price + 100.
	/// </summary>
	int myPrice; // 我的出价
	LitJson.JsonData myJson; // 当前查看悬赏信息
    LitJson.JsonData myRes=null; // 我对这个悬赏的出价信息，如果null则未出价

	// 进入这个窗口后自动加载，这窗口使用的各类数据必须在这个函数中加载完毕
	void Start()
	{
		btnCancel.onClick.Add(new EventDelegate( () =>
		{
			Destroy(gameObject);
		}));
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		btnRefreshPrice.onClick.Add(new EventDelegate(OnBtnRefreshPrice));
		btnInfoMyPrice.onClick.Add(new EventDelegate(()=>{DlgIntro.Show("悬赏价格说明","悬赏价格说明内容");}));
		btnDetail.onClick.Add(new EventDelegate(OnBtnDetail));
		btnCancelBid.onClick.Add(new EventDelegate(OnBtnCancelBid));
		btnGet.onClick.Add(new EventDelegate(OnBtnGet));
		btnProvide.onClick.Add (new EventDelegate (OnBtnProvide));
		btnWho.onClick.Add (new EventDelegate (OnBtnWho));
		btnWho.gameObject.active = false; // 目前不使用这个按钮

		// These names match the OnRefreshOffer and OnOfferRes handlers below.
		MonitorEvent("RefreshOffer");
		MonitorEvent("OfferRes");

		Refresh();
		RequestRefreshBid();
		// The method is invoked by name, so renaming RequestRefreshBid stops the 30-second polling
		// without an error; destroying this object ends the repeats.
		InvokeRepeating("RequestRefreshBid", 30.0f, 30.0f);

		// 请求出价信息
		WorldProxy.instance.SendDataToServer ("LoadOfferRes", "guid", (string)myJson ["guid"]);
	}

	void OnBtnProvide()
	{
		// Targets below 999999 are treated as item IDs and need a held copy plus confirmation;
		// larger values go through pet selection instead.
		int target = (int)myJson ["target"];
		if (target < 999999) 
		{
			if(WorldProxy.instance.mainRole.itemMgr.GetItemCount(target)>0)
			{
				DlgConfirm.Show(StrInfo.Format ("确定要提交{0}应征这个悬赏吗？", ItemInfo.GetInfo(target).GetName()),OnConfirmProvideItem);
			}
			else
			{
				DlgMsg.Show ("你没有这个道具");
			}
		}
		else
		{
			DlgPetSelector.Show (OnChoosePet);
		}
	}

	void OnChoosePet(PetData pet,object obj)
	{
		if (pet != null) 
		{
			// A null pet means nothing was chosen, and nothing is sent; otherwise the pet's guid
			// is written into myJson itself, so it stays there for later sends until a refresh
			// replaces myJson.
			myJson ["pet"] = pet.guid;
			WorldProxy.instance.SendDataToServer ("OfferProvideTarget", myJson);
			RequestRefreshBid ();
		}
	}

	void OnConfirmProvideItem(object obj)
	{
		WorldProxy.instance.SendDataToServer ("OfferProvideTarget", myJson);
		RequestRefreshBid ();
	}

	void OnBtnWho()
	{
		WorldProxy.instance.SendDataToServer("OfferQueryCurBidder", myJson);
	}

	void OnOfferRes(WorldEvent oneEvent)
	{
		// Events for other offers are ignored; only a matching guid replaces myRes.
		if ((string)myJson ["guid"] == oneEvent.GetJsonStr ("guid")) 
		{
			myRes = oneEvent.json;
			Refresh ();	
		}
	}

	void OnRefreshOffer(WorldEvent oneEvent)
	{
		if ((string)myJson ["guid"] == oneEvent.GetJsonStr ("guid")) 
		{
			// Recording the refresh time lets Refresh tell a result that is already loaded from
			// one that is not; the refresh button hidden by RequestRefreshBid is shown again here.
			dtRefresh = Timer.SvrTimestampNow ();
			myJson = oneEvent.json;
			btnRefreshPrice.gameObject.SetActive (true);
			Refresh ();	
		}
	}

	void OnBtnCancelBid()
	{
		// Destroy is deferred to the end of the frame, so myJson can still be read below it; the
		// GameObject named after the offer guid, if any, is removed too.
		WorldProxy.instance.SendDataToServer ("CancelOffer", myJson);
		Destroy (gameObject);
		GameObject outUI = GameObject.Find((string)myJson["guid"]);
		if (outUI != null) {
			Destroy (outUI);
		}
	}

	// 提取悬赏奖励或者退回出价补偿
	void OnBtnGet()
	{
		// The role is decided in order: provider, then publisher (uid), then a bidder holding a
		// bid record; with none of these the click does nothing.
		if (WorldProxy.instance.mainRoleSerial == (int)myJson ["provider"]) 
		{
			// 是悬赏提供者，领取悬赏提供奖励
			WorldProxy.instance.SendDataToServer ("ProviderGetOfferAward", myJson);
			Destroy (gameObject);
			GameObject outUI = GameObject.Find((string)myJson["guid"]);
			if (outUI != null) {
				Destroy (outUI);
			}
		}
		else if(WorldProxy.instance.mainRoleSerial == (int)myJson ["uid"])
		{
			// 是发布者，领取退回悬赏
			WorldProxy.instance.SendDataToServer ("OfferOwnerGetTarget", myJson);
			Destroy (gameObject);
			GameObject outUI = GameObject.Find((string)myJson["guid"]);
			if (outUI != null) {
				Destroy (outUI);
			}
		}
		else if (myRes != null) 
		{
			// 是应征者，领取退回补偿
			WorldProxy.instance.SendDataToServer ("OfferLoserGetRes", myRes);
			// Unlike the other two branches, the dialog stays open and only this button is hidden.
			btnGet.gameObject.SetActive (false);
		}
	}

	// 查看悬赏目标信息
	void OnBtnDetail()
	{
		string strData = (string)myJson ["data"];
		// Without a provider the message is shown and the method returns before the target is
		// read.
		if ((int)myJson ["provider"] == 0) 
		{
			DlgMsg.Show ("暂时没有人应征这个悬赏");
			return;
		}
			
		int target = (int)myJson ["target"];
		if (target < 999999) 
		{
			DlgTips.Show (ItemInfo.GetItemName (target), ItemInfo.GetInfo (target).GetDesc ());
		}
		else
		{
			// 是一只精灵信息
			LitJson.JsonData json = LitJson.JsonMapper.ToObject (strData);
			PetData petData = new PetData ();
			petData.FromJsonData (json);
			DlgPetDetail.ShowForChatContent (petData); // 借用这个函数模拟查看悬赏中对象的精灵信息
		}
	}

	// 刷新参数显示
	void Refresh()
	{
		// Every key is read with an int cast, so the offer JSON must carry all of them as
		// integers.
		int target = (int)myJson ["target"];
		int pt = (int)myJson ["pt"];
		int price=(int)myJson["price"];
		int expire=(int)myJson["expire"];
		int uid = (int)myJson ["uid"];
		int provider = (int)myJson ["provider"];
		int ts2 = (int)myJson ["ts2"];
		int ts3 = (int)myJson ["ts3"];

		if (target < 999999) {
			ItemInfo info = ItemInfo.GetInfo (target);
			if (info.atlas > 0) {
				itemIcon.atlas = ResMgr.atlasItem1;
			} else {
				itemIcon.atlas = ResMgr.atlasItem;
			}
			itemIcon.spriteName = info.icon;
			petIcon.spriteName = string.Empty;
			labName.text = info.GetName ();
			labDesc.text = info.GetDesc ();
			sprSG.enabled = false;
		} else {
			itemIcon.spriteName = string.Empty;
            // Pet targets pack two values: target / 10000 picks the pet info, and the thousands
            // digit of the remainder toggles sprSG. Example: 1234567 gives info 123 and remainder
            // 4567, whose digit 4 shows sprSG.
            PetInfo info = PetInfo.GetInfo (target / 10000);
			PetDetail.SetPetIcon (info, petIcon, 80f);
			labName.text = (string)myJson ["name"];
			sprSG.enabled = (target - target / 10000 * 10000) / 1000 > 0;
			labDesc.text = info.GetDesc ();
		}

		btnDetail.gameObject.SetActive(provider>0);
		btnProvide.gameObject.SetActive (provider == 0 && WorldProxy.instance.mainRoleSerial != uid && expire > 0); //可以应征提供悬赏目标，不是针对自己的悬赏且是有效悬赏

		string priceColor=string.Empty;
		// The price turns red when it is at or above the player's count of the pt currency item.
		if (price >= WorldProxy.instance.mainRole.itemMgr.GetItemCount(pt))
		{
			priceColor = "[ff0000]";
		}
		labPrice.text =priceColor+ StrInfo.GetNumberString (price);
		for (int j = 0; j < sprCurrency.Length; ++j) 
		{
			sprCurrency [j].atlas = ResMgr.atlasItem;
			sprCurrency [j].spriteName = pt.ToString ();
		}
				
		// Operator precedence groups this as three and-pairs joined by or: publisher with expire
		// 0, provider with ts3 set, or publisher with ts2 set. Any one of them closes the dialog.
		if (expire == 0 && uid == WorldProxy.instance.mainRoleSerial || 
			provider == WorldProxy.instance.mainRoleSerial && ts3 > 0 ||
			uid == WorldProxy.instance.mainRoleSerial && ts2 > 0) // 已经取走悬赏结果
		{
			Destroy(gameObject);
		}
		else if (expire < Timer.SvrTimestampNow()) // 悬赏已经过期
		{
			labTime.text = StrInfo.GetVal ("悬赏已结束");

			// The outcome text waits until a refresh at or after expire has arrived; until then
			// the player is asked to refresh.
			if (dtRefresh >= expire) {
				if (uid == WorldProxy.instance.mainRole.id.serial) 
				{
					labImCurBidder.text = StrInfo.GetVal ("恭喜你悬赏成功!");
				}
				else if (provider == WorldProxy.instance.mainRoleSerial) 
				{
					labImCurBidder.text = StrInfo.GetVal ("恭喜赢得悬赏!");
				}
				else
				{
					labImCurBidder.text = "此悬赏已结束";
				}
			} else {
				labImCurBidder.text = "请刷新查看结果";
			}
		}
		else
		{
			if (provider > 0) {
				labTime.text = Timer.AuctionTimeRemain (expire);
			} else {
				labTime.text = StrInfo.GetVal ("尚未有人应征");
			}
			
			// Price 0 is checked before the roles, so a withdrawn offer shows that text even to
			// its publisher.
			if(price==0)
			{
				labImCurBidder.text = "悬赏已被撤回";
			}
			else if (uid == WorldProxy.instance.mainRole.id.serial) 
			{
				labImCurBidder.text = StrInfo.GetVal ("你是当前悬赏发布人");
			}
			else if (provider == WorldProxy.instance.mainRoleSerial) 
			{
				labImCurBidder.text = StrInfo.GetVal ("你是悬赏目标提供者");
			}
			else
			{
				labImCurBidder.text = string.Empty;
			}
		}

		if (myRes == null) { // 如果没有出价信息，则玩家可能正在出价
			btnCancelBid.gameObject.SetActive (false);
			// 我取回出价补偿
			btnGet.gameObject.SetActive(expire<Timer.SvrTimestampNow() && (WorldProxy.instance.mainRoleSerial==uid || WorldProxy.instance.mainRoleSerial == provider));
			// 是否允许出价竞标
			btnOK.gameObject.SetActive (expire > Timer.TimestampNow() && WorldProxy.instance.mainRoleSerial != uid && price > 0);
			// The price input's parent follows btnOK's visibility, so this line must run after
			// btnOK is set.
			inputMyPrice.transform.parent.gameObject.SetActive (btnOK.gameObject.activeInHierarchy);
			// The input is seeded once with price + 100; after that, whatever myPrice holds is
			// written back into the input on every Refresh.
			if (myPrice == 0) {
				myPrice = price + 100;
			}
			inputMyPrice.value = myPrice.ToString ();
			inputMyPrice.GetComponent<BoxCollider2D> ().enabled = true;
		} 
		else 
		{
			// 取消悬赏。
			btnCancelBid.gameObject.SetActive (uid == WorldProxy.instance.mainRoleSerial && provider == 0 && ConstVal.GetVal("EnableCancelOffer",1)>0);
			// 取出悬赏目标或者退回出价
			if (WorldProxy.instance.mainRoleSerial == uid) 
			{
				if (expire < Timer.SvrTimestampNow ()) // 已过期
				{
					btnGet.gameObject.SetActive (true);
				} 
				else 
				{
					btnGet.gameObject.SetActive (false);
				}
			}
			else if(WorldProxy.instance.mainRoleSerial == provider)
			{
				if (expire < Timer.SvrTimestampNow ()) 
				{
					btnGet.gameObject.SetActive (true);
				} 
				else 
				{
					btnGet.gameObject.SetActive (false);
				}
			}
			else if((int)myRes["ts"] == 0)
			{
				// For a bidder whose bid record has ts 0, the outbid text replaces the status
				// label set above and the collect button appears.
				labImCurBidder.text = StrInfo.GetVal ("悬赏被超过，请提取退回的悬赏金");
				btnGet.gameObject.SetActive (true);
			}
			else
			{
				btnGet.gameObject.SetActive (false);
			}
			// 能否追价出价
			btnOK.gameObject.SetActive (expire>Timer.SvrTimestampNow() && (int)myRes["ts"]>0);
			// When a raise is allowed, the suggestion resets to price + 100. Otherwise the input
			// shows the recorded bid and is locked by disabling its collider and background
			// sprite.
			if (btnOK.gameObject.activeInHierarchy) 
			{
				myPrice = price + 100;
				inputMyPrice.value = myPrice.ToString ();
				inputMyPrice.GetComponent<BoxCollider2D> ().enabled = true;
				inputMyPrice.GetComponent<UISprite> ().enabled = true;
			}
			else
			{
				inputMyPrice.value =((int)myRes["price"]).ToString ();
				inputMyPrice.GetComponent<BoxCollider2D> ().enabled = false;
				inputMyPrice.GetComponent<UISprite> ().enabled = false;
			}
		}

		// The close button moves to x 120 when any action button is visible, and sits at x 0
		// otherwise.
		int offX=0;
		if (btnCancelBid.gameObject.activeInHierarchy || btnOK.gameObject.activeInHierarchy || btnGet.gameObject.activeInHierarchy) {
			offX = 120;
		}
		btnCancel.transform.localPosition = new Vector3 (offX, btnCancel.transform.localPosition.y);

		if (Application.isEditor) 
		{
			Debug.Log (string.Format ("标的 {4} , {2} 价格={3},发布者{0} 提供者{1}", uid, provider, target, price, (string)myJson ["guid"]));
		}
	}

	// 竞标目标悬赏
	void OnBtnOK()
	{
		int target = (int)myJson ["target"];
		int pt = (int)myJson ["pt"];
		int price=(int)myJson["price"];
		int expire=(int)myJson["expire"];
		int uid = (int)myJson ["uid"];
		int provider = (int)myJson ["provider"];
		// A bid must parse, be at least price + 100 and be a multiple of 100; with price 500, 600
		// passes while 550 and 650 fail. A failed parse leaves myPrice at 0.
		if (!int.TryParse (inputMyPrice.value, out myPrice) || myPrice < price + 100 || myPrice % 100 != 0) 
		{
			DlgMsg.Show ("请输入合适的竞标价");
			return;
		}
		// The currency check runs only after the amount passes, against the held count of item pt.
		if (WorldProxy.instance.mainRole.itemMgr.GetItemCount (pt) < myPrice) 
		{
			DlgMsg.Show (StrInfo.Format ("{0}不足", ItemInfo.GetItemName (pt)));
			return;
		}
		DoBid ();
	}

	void OnConfirmBid(object param,int resp)
	{
		if (resp == 0) 
		{
			DoBid ();
		}
	}

	void DoBid()
	{
		// Only resp 0 in OnRealDoBid sends the bid.
		DlgConfirm.Show(StrInfo.Format("确定要以{0}{1}竞标吗？", myPrice, ItemInfo.GetItemName((int)myJson["pt"])), OnRealDoBid);
	}

	void OnRealDoBid(object param,int resp)
	{
		if (resp == 0) 
		{
			// The bid amount travels in myJson under myprice, and the dialog closes right after
			// sending.
			myJson ["myprice"] = myPrice;
			WorldProxy.instance.SendDataToServer ("OfferBid", myJson);
			Destroy (gameObject);
		}
	}

	// 点击刷新按钮
	void OnBtnRefreshPrice()
	{
		DlgMsg.Show("加载中……");
		RequestRefreshBid ();
	}

	void RequestRefreshBid()
	{
		// Hidden until a matching RefreshOffer event shows it again.
		btnRefreshPrice.gameObject.SetActive(false);
		WorldProxy.instance.SendDataToServer ("RefreshOffer", "guid", (string)myJson ["guid"]);	
	}
	
	void Update()
	{
	}

	// 调用这个函数显示这个窗口
	public static void Show(LitJson.JsonData json)
	{
		GameObject ui = DlgUtil.ShowDlg ("Dlg/DlgOfferDetail", true);
		// Unity calls Start after this method returns, so myJson is set before Start and Refresh
		// read it.
		ui.GetComponent<DlgOfferDetail> ().myJson = json;
	}
}
