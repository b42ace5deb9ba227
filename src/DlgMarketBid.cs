/*
 * Shows one auction lot in a dialog and lets the local player bid on it, withdraw it, or collect
 * the proceeds, the won lot or a refunded bid. Show stores the lot in myAuc. Start then wires the
 * buttons, subscribes to the RefreshBid and RefreshBidRes events, and asks the server for fresh
 * lot data at once and every 30 seconds. Refresh rebuilds the labels and buttons from myAuc and
 * from myRes, the player's own bid record for this lot, and runs again when a matching update
 * arrives. A bid passes through one or two confirmation dialogs before the AuctionBid request is
 * sent and the dialog closes.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgMarketBid : MonitorBase 
{
    public UISprite itemIcon;
    public UISprite petIcon;
    public UILabel labName;
    public UILabel labCnt;
    public UILabel labCntName;
    public UILabel labTime;
    public UILabel labBidTimes;
    public UILabel labPrice;
    public UILabel labStep;
    public UIInput inputMyPrice;
    public UIButton btnDetail;
    public UIButton btnOK;
    public UIButton btnCancel;
    public UIButton btnRefreshPrice;
    public UIButton btnInfoStep;
    public UIButton btnInfoMyPrice;
    public UILabel labImCurBidder;
    public UIButton btnGet;
    public UIButton btnCancelBid;
    public UIButton btnPreview;
    public UIButton btnWho;

    /// <summary>
    /// 价格货币
    /// </summary>
    public UISprite[] sprCurrency;

	// Use this for initialization
	void Start () {
        btnCancel.onClick.Add(new EventDelegate(delegate()
        {
            Destroy(this.gameObject);
        }));
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnRefreshPrice.onClick.Add(new EventDelegate(OnBtnRefreshPrice));
        btnInfoStep.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("竞标加价说明"); }));
        btnInfoMyPrice.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("竞标出价说明"); }));
        btnDetail.onClick.Add(new EventDelegate(OnBtnDetail));
        btnCancelBid.onClick.Add(new EventDelegate(OnBtnCancelBid));
        btnGet.onClick.Add(new EventDelegate(OnBtnGet));
        btnPreview.onClick.Add(new EventDelegate(OnBtnPreview));
        btnWho.onClick.Add(new EventDelegate(OnBtnWho));

        btnWho.gameObject.active = false;

        MonitorEvent("RefreshBid");
        MonitorEvent("RefreshBidRes");
        // Draws the lot from the data passed to Show before any server reply arrives, so myAuc
        // must already be set when Start runs.
        Refresh();

        RequestRefreshBid();
        // Polls the server every 30 seconds for as long as the dialog exists, with the first poll
        // 30 seconds after the immediate request above.
        InvokeRepeating("RequestRefreshBid", 30, 30);
	}

    /// <summary>
    /// 查询当前竞拍胜利的玩家是谁
    /// </summary>
    void OnBtnWho()
    {
        WorldProxy.instance.SendDataToServer("OnTapQueryCurBidder", myAuc.ToJsonData());
    }

    void OnBtnPreview()
    {
        DlgPreview.Show(DlgClothPreview.GetPreviewId(myAuc.item.id));
    }

    void OnRefreshBidRes(WorldEvent oneEvent)
    {
        Refresh();
    }

    void OnRefreshBid(WorldEvent oneEvent)
    {
        // The payload is first parsed into a scratch object so its guid can be compared; updates
        // for other lots are ignored and leave myAuc untouched.
        BidData bid = new BidData();
        bid.FromJsonData(oneEvent.GetJsonData("bid"));
        if (bid.guid == myAuc.guid)
        {
            myAuc.FromJsonData(oneEvent.GetJsonData("bid"));
            // The refresh button, which RequestRefreshBid hides, comes back 10 seconds after a
            // matching update arrives.
            Invoke("EnableRefreshBtn", 10);
            Refresh();
        }
    }

    void EnableRefreshBtn()
    {
        btnRefreshPrice.gameObject.SetActive(true);
    }

    void OnBtnCancelBid()
    {
        JsonData js = new JsonData();
        js["auc"] = myAuc.ToJsonData();
        WorldProxy.instance.SendDataToServer("CancelBid", js);
        // After the request is sent, the dialog closes and any scene object named after the lot's
        // guid is destroyed, without waiting for the server reply.
        Destroy(gameObject);
        GameObject obj = GameObject.Find(myAuc.guid);
        if (obj != null)
            Destroy(obj);
    }

    void OnBtnGet()
    {
        JsonData js = new JsonData();
        js["auc"] = myAuc.ToJsonData();
        // Roles are checked in order: seller, then current top buyer, then any other player who
        // holds a bid record. The first two stamp their collect time locally (sts or bts) and
        // close the dialog.
        if (WorldProxy.instance.mainRoleSerial == myAuc.uid)
        { // 卖家
            WorldProxy.instance.SendDataToServer("SellerGetRes", js);
            myAuc.sts = Timer.TimestampNow();
            Destroy(gameObject);
            GameObject obj = GameObject.Find(myAuc.guid);
            if (obj != null)
                Destroy(obj);
        }
        else if (WorldProxy.instance.mainRoleSerial == myAuc.buyer)
        { // 买家
            WorldProxy.instance.SendDataToServer("BuyerGetBid", js);
            myAuc.bts = Timer.TimestampNow();
            Destroy(gameObject);
            GameObject obj = GameObject.Find(myAuc.guid);
            if (obj != null)
                Destroy(obj);
        }
        else if (myRes != null)
        {
            // A bidder who is not the top buyer claims back the amount in their own record. The
            // dialog stays open, and setting myRes.ts makes Refresh hide the collect button.
            js["guid"] = myRes.guid;
            js["price"] = myRes.price;
            WorldProxy.instance.SendDataToServer("BuyerGetRes", js);
            myRes.ts = Timer.TimestampNow();
            Refresh();
        }
    }

    void OnBtnDetail()
    {
        if (myAuc.IsPet())
        {
            DlgPetDetail.ShowForChatContent(myAuc.pet);
        }
        else
            DlgTips.Show(myAuc.GetName(), myAuc.item.info.GetDesc());
    }
    /// <summary>
    /// Stays 0 until Refresh fills in the minimum bid or OnBtnOK parses the input. Once it is
    /// non-zero, the no-record branch of Refresh no longer overwrites the input.
    /// </summary>
    int myPrice;
    /// <summary>
    /// Looked up again on every Refresh. When FindBidRes returns null, the first branch of the
    /// button logic applies.
    /// </summary>
    BidRes myRes;
    BidData myAuc;
	/// <summary>
	/// Rebuilds the whole view from myAuc and myRes. It is called from Start, after each matching
	/// update, on RefreshBidRes and after a refund claim, so apart from the one-time myPrice
	/// default it must give the same result when repeated.
	/// </summary>
	void Refresh () {
        for (int i = 0; i < sprCurrency.Length; ++i)
        {
            sprCurrency[i].atlas = ResMgr.atlasItem;
            // The currency icons use the lot's currency item id as the sprite name.
            sprCurrency[i].spriteName = myAuc.pt.ToString(); ;
        }

        // ParseData runs before any item, pet or price field is read; OnBtnOK calls it again
        // before its pet level check.
        myAuc.ParseData();

        myRes = WorldProxy.instance.mainRole.FindBidRes(myAuc.guid);
        if (myAuc.IsItem())
        {
            if (myAuc.item.info.atlas > 0)
            {
                itemIcon.atlas = ResMgr.atlasItem1;
            }
            else
            {
                itemIcon.atlas = ResMgr.atlasItem;
            }
            itemIcon.spriteName = myAuc.item.info.icon;
            petIcon.spriteName = string.Empty;
            labName.text = myAuc.item.info.GetName(); 

            labCnt.text = myAuc.item.cnt.ToString();
            labCntName.text = StrInfo.GetVal("数量:");

            btnPreview.gameObject.SetActive(DlgClothPreview.GetPreviewId(myAuc.item.id) > 0);
        }
        else
        {
            btnPreview.gameObject.SetActive(false); ///// 精灵不需要预览
            itemIcon.spriteName = string.Empty;
            PetDetail.SetPetIcon(myAuc.pet, petIcon);
            labName.text = myAuc.pet.info.GetName(); 
            
            labCntName.text = StrInfo.GetVal("信息:");
            labCnt.text = StrInfo.Format(
                "Lv.{0} 个体值{1}", myAuc.pet.lv, myAuc.pet.TotalPv());
        }
        
        string labPriceStr = string.Empty;
        // The price turns red when it exceeds the player's count of the lot's currency item.
        if (myAuc.price > WorldProxy.instance.mainRole.itemMgr.GetItemCount(myAuc.pt))
            labPriceStr = "[ff0000]";
        labPrice.text = labPriceStr + StrInfo.GetNumberString(myAuc.price);

        labStep.text = StrInfo.GetNumberString(myAuc.step);

        labBidTimes.text = myAuc.t.ToString();
        if (myAuc.dt < Timer.TimestampNow())
        {//拍卖期限已过   
            labTime.text = StrInfo.GetVal("拍卖已结束");
            // 1、保证已刷新过最终拍卖结果
            // 2、已刷新的前提下
            if (myAuc.dtRefresh >= myAuc.dt)
            {
                if (myAuc.buyer == WorldProxy.instance.mainRole.id.serial)
                {
                    labImCurBidder.text = StrInfo.GetVal("恭喜赢得竞拍!");
                }
                else if (myAuc.uid == WorldProxy.instance.mainRoleSerial)
                {
                    // A seller whose lot ended with no buyer (0) sees the unsold message;
                    // otherwise the sold message.
                    if (myAuc.buyer == 0)
                        labImCurBidder.text = StrInfo.GetVal("遗憾流拍");
                    else
                        labImCurBidder.text = StrInfo.GetVal("恭喜成功卖出");
                }
                else
                    labImCurBidder.text = ("此商品拍卖结束");
            }
            else
                labImCurBidder.text = ("请刷新商品看结果");
        }
        else
        {
            labTime.text = Timer.AuctionTimeRemain(myAuc.dt);
            // While the lot is still running, a state past bidding means the lot was withdrawn.
            // This message takes precedence over the bidder and seller messages.
            if(myAuc.sts > BidState.bidding)
                labImCurBidder.text = "商品已被撤回";
            else if (myAuc.buyer == WorldProxy.instance.mainRole.id.serial)
            {
                labImCurBidder.text = StrInfo.GetVal("你是当前出价人");
            }
            else if (myAuc.uid == WorldProxy.instance.mainRoleSerial)
            {
                labImCurBidder.text = StrInfo.GetVal("这是你上架的商品");
            }
            else
                labImCurBidder.text = string.Empty;
            labBidTimes.text = myAuc.t.ToString(); 
        }
        if (myRes == null)
        {
            // Without a bid record, the seller may withdraw only while nobody has bid, before the
            // deadline, and only when the EnableCancelBid constant is above 0. Its default of 0
            // keeps the button hidden.
            btnCancelBid.gameObject.SetActive(
                myAuc.uid == WorldProxy.instance.mainRoleSerial
                && myAuc.buyer == 0
                && myAuc.dt > Timer.TimestampNow()
                && ConstVal.GetVal("EnableCancelBid", 0) > 0
               );
            // Collect appears after the deadline, and only for the seller or the top buyer.
            // Bidding is offered only before the deadline, to non-sellers, and while the lot is
            // still in the bidding state.
            btnGet.gameObject.SetActive(myAuc.dt < Timer.TimestampNow()
                && (WorldProxy.instance.mainRoleSerial == myAuc.uid
                    || WorldProxy.instance.mainRoleSerial == myAuc.buyer));
            btnOK.gameObject.SetActive(myAuc.dt > Timer.TimestampNow()
                                        && WorldProxy.instance.mainRoleSerial != myAuc.uid
                                        && myAuc.sts == BidState.bidding);
            // The price input follows the bid button. activeInHierarchy is read straight after
            // SetActive, so the input also stays hidden if the button's parents are inactive.
            inputMyPrice.transform.parent.gameObject.SetActive(btnOK.gameObject.activeInHierarchy);
            if (myPrice == 0)
            {
                // The minimum bid is the current price if nobody has bid yet, otherwise price plus
                // step. For example, price 1000 and step 200 with a buyer gives 1200.
                myPrice = myAuc.price + (myAuc.buyer == 0 ? 0 : myAuc.step);
                inputMyPrice.value = myPrice.ToString();
            }
            inputMyPrice.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            btnCancelBid.gameObject.SetActive(false);
            // With a bid record, collecting is offered when someone else holds the top bid or the
            // auction has ended, and only while the record is unclaimed (ts 0).
            btnGet.gameObject.SetActive((myAuc.buyer != myRes.uid || myAuc.dt < Timer.TimestampNow())
                                        && myRes.ts == 0); //是领取货币
            // Bidding again requires an open auction and either holding the top bid or having
            // already claimed the refund.
            btnOK.gameObject.SetActive(myAuc.dt > Timer.TimestampNow()
                && (myAuc.buyer == myRes.uid || myRes.ts > 0)); // 只有当标的最大额度玩家才能增加竞标金额
            if (myAuc.buyer != WorldProxy.instance.mainRoleSerial 
                && myRes.ts == 0)
            {
                labImCurBidder.text = StrInfo.GetVal("竞拍被超过，请提取退回的出价");
            }
            if (btnOK.gameObject.activeInHierarchy)
            { 
                // 出价没超过，则需要把最后出价更新为最后最低价
                myPrice = myAuc.BidPrice();
                inputMyPrice.value = myPrice.ToString();
                inputMyPrice.GetComponent<BoxCollider2D>().enabled = true;
            }
            else
            {
                // When bidding is not allowed, the input shows the player's recorded bid and its
                // collider is disabled so it cannot be edited.
                inputMyPrice.value = myRes.price.ToString();
                inputMyPrice.GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        // 居右
        int pos = 0;
        // The close button sits at x 120 when any action button is visible and at 0 otherwise.
        if (btnCancelBid.gameObject.activeInHierarchy
            || btnOK.gameObject.activeInHierarchy
            || btnGet.gameObject.activeInHierarchy)
            pos = 120;
        btnCancel.transform.localPosition = new Vector3(pos, btnCancel.transform.localPosition.y);

        if (Application.isEditor)
        {
            // In the editor only, logs the lot's guid, name, price, seller and buyer after each
            // refresh.
            Debug.Log(string.Format("标的 {4} , {2} 价格={3},卖家{0} 买家{1}"
                    , myAuc.uid, myAuc.buyer, myAuc.GetName(), myAuc.price, myAuc.guid));
        }
	}

    void OnBtnOK()
    {
        // 合法性校验
        if (!int.TryParse(inputMyPrice.value, out myPrice)
            || myPrice < (myAuc.price + (myAuc.buyer == 0 ? 0 : myAuc.step))
            || myPrice % 100 != 0
            )
        {
            DlgMsg.Show("请输入合适的竞标价");
            return;
        }

        // Funds are checked against the player's count of the currency item.
        if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(myAuc.pt) < myPrice)
        {
            DlgMsg.Show(StrInfo.Format("{0}不足", ItemInfo.GetItemName(myAuc.pt)));
            return;
        }
        myAuc.ParseData();
        // A pet above the level the player can control needs an extra confirmation. A response of
        // 0 from it continues into DoBid, so the player confirms twice.
        if (myAuc.IsPet() && myAuc.pet.lv > WorldProxy.instance.mainRole.GetPetLevelInControl())
        {
            DlgConfirm.Show("这只精灵的等级超过了你的道馆徽章可以驾驭的等级，战斗中会不听话，确定需要竞拍吗？",
                OnConfirmBid);
            return;
        }
        DoBid();
    }

    void OnConfirmBid(object param, int resp)
    {
        if (resp == 0)
            DoBid();
    }

    void DoBid()
    {
        // The final confirmation shows the amount, the lot name and the currency name.
        DlgConfirm.Show(StrInfo.Format("确定要以{0}{2}\n竞标{1}吗？", myPrice, myAuc.GetName(), ItemInfo.GetItemName(myAuc.pt)), OnRealDoBid);
    }

    void OnRealDoBid(object param, int resp)
    { 
        // Only response 0 counts as acceptance. The dialog closes right after sending, without
        // waiting for the server.
        if (resp == 0)
        {
            JsonData js = new JsonData();
            js["auc"] = myAuc.ToJsonData();
            js["myprice"] = myPrice;
            WorldProxy.instance.SendDataToServer("AuctionBid", js);
            Destroy(this.gameObject);
        }
    }

    void OnBtnRefreshPrice()
    {
        DlgMsg.Show("加载中……");

        RequestRefreshBid();
    }

    void RequestRefreshBid()
    {
        // The button stays hidden until EnableRefreshBtn runs, 10 seconds after a matching
        // RefreshBid update.
        btnRefreshPrice.gameObject.SetActive(false);
        WorldProxy.instance.SendDataToServer("RefreshBid", "guid", myAuc.guid);
    }

    void Update() {
	
	}

    static public void Show(BidData aucData)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgMarketBid");
		DlgMarketBid cs = go.GetComponent<DlgMarketBid>();
        // Unity runs Start after this assignment, so Start and its first Refresh see the lot.
        cs.myAuc = aucData;
    }
}
