/*
 * Asks for a count before selling a held item or buying a shop item, then passes the chosen count
 * to the caller's callback. Only one of itemToSell and itemToBuy is set, by ShowSell or ShowBuy,
 * and every other method branches on which one it is. The + and - buttons step the count on each
 * tap and repeat while held. When buying, the limits are purchase cooldown, total purchase limit,
 * stack size and the funds held.
 */
using UnityEngine;
using DaldeDor;

public class DlgHowManyToDo : MonoBehaviour
{
	public UILabel labelTitle;
	public UILabel labBtnOK;
	public UILabel labCnt;
	public UILabel labTotalPrice;
	public UISprite sprPrice;

	public UIButton btnAdd;
	public UIButton btnDec;
	public UIButton btnOK;
	public UIButton btnClose;
	public GameObject goClothPreview;

	DelegateIntParam callback;
	ItemData itemToSell;
	ShopItemData itemToBuy;
	/// <summary>
	/// The count starts at 1, and OnBtnDec never lets it go below 1.
	/// </summary>
	int curCnt = 1;

	void Start () {
		btnClose.onClick.Add (new EventDelegate (this.OnBtnClose));
		btnOK.onClick.Add (new EventDelegate (this.OnBtnOK));

		btnAdd.onClick.Add(new EventDelegate(this.OnBtnAdd));
		btnDec.onClick.Add (new EventDelegate (this.OnBtnDec));
		btnAdd.GetComponent<UIEventTrigger> ().onPress.Add (new EventDelegate(this.OnPressAdd));
		btnAdd.GetComponent<UIEventTrigger> ().onRelease.Add(new EventDelegate(this.OnReleaseAdd));
		btnDec.GetComponent<UIEventTrigger> ().onPress.Add (new EventDelegate(this.OnPressDec));
		btnDec.GetComponent<UIEventTrigger> ().onRelease.Add(new EventDelegate(this.OnReleaseDec));

		Refresh ();
	}

	void OnPressAdd()
	{
		// Holding the button repeats the step: the first repeat comes after 0.5 s and then one
		// every 0.05 s, so a one-second hold gives about ten extra steps.
		InvokeRepeating ("OnBtnAdd", 0.5f, 0.05f);
	}

	void OnReleaseAdd()
	{
		// CancelInvoke with no argument stops every pending invoke on this component, which covers
		// both held buttons.
		CancelInvoke ();
	}

	void OnPressDec()
	{
		InvokeRepeating ("OnBtnDec", 0.5f, 0.05f);
	}

	void OnReleaseDec()
	{
		CancelInvoke ();
	}
		
	void OnBtnClose()
	{
		Destroy (this.gameObject);
	}

	void OnBtnOK () {
		// Only shop purchases ask for a second confirmation, and only while the ShopConfirmBuy
		// constant is above 0 (default 1).
		if (itemToBuy != null && itemToBuy.item_id > 0 && ConstVal.GetVal("ShopConfirmBuy", 1) > 0) {
			DlgConfirm.Show(StrInfo.Format("确定购买{0}x{1}吗?", ItemInfo.GetInfo(itemToBuy.item_id).GetName(), curCnt), OnConfirmBuy, null);
			return;
		}
		callback (curCnt);
		OnBtnClose ();
	}

	void OnConfirmBuy(object obj, int resp)
	{
		if (resp == 0) {
			callback(curCnt);
			OnBtnClose();
		}
	}

	void OnBtnAdd () {
		if (itemToSell != null) {
			// When selling, the count cannot go above the number held.
			if (curCnt < itemToSell.cnt) {
				++curCnt;
				Refresh();
			}
		} else {
			// While a purchase cooldown is set, the count cannot rise.
			if (itemToBuy.time_cd > 0) {
				return;
			}
			// Purchase limit: with a limit of 5 and 3 already bought, a count of 2 reaches 5 and
			// blocks any further step.
			if (itemToBuy.item_cnt > 0 && curCnt
			    + WorldProxy.instance.mainRole.propMgr.GetPropInt("buyCnt" + itemToBuy.item_id) >= itemToBuy.item_cnt) {
				return;
			}
			ItemInfo itemInfo = ItemInfo.GetInfo(itemToBuy.item_id);
			int have = WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemToBuy.item_id);
			// A stack of 0 means no stack limit. Otherwise, with a stack of 99 and 97 held, the
			// count can go from 1 to 2, but not past 2.
			if (curCnt + have < itemInfo.stack || itemInfo.stack == 0) {
				// Funds check on the next count: with price 10 and 25 held, count 1 may step up to 2,
				// but 3×10=30 blocks a third.
				if ((curCnt + 1) * itemToBuy.price_cnt
					<= WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemToBuy.price_id)) {
					++curCnt;
					Refresh();
				} else {
					DlgTips.Show (StrInfo.Format("{0}不足", ItemInfo.GetInfo(itemToBuy.price_id).GetName()));
				}
			}
		}
	}
	
	void OnBtnDec () {
		if (curCnt > 1) {
			--curCnt;
			Refresh();
		}
	}

	void Refresh()
	{
		if (itemToSell != null) {
			goClothPreview.SetActive(false);
			labelTitle.text = string.Format(StrInfo.GetVal("how_many_to_sell"), itemToSell.info.GetName());
			labBtnOK.text = StrInfo.GetVal("出售");
			labCnt.text = "x" + curCnt.ToString();
			labTotalPrice.text = (curCnt * itemToSell.info.sell).ToString();
		} else {
			int previewId = DlgClothPreview.GetPreviewId(itemToBuy.item_id);
			goClothPreview.SetActive(previewId > 0);
			goClothPreview.GetComponent<DlgClothPreview>().Preview(previewId);
			labelTitle.text = string.Format(StrInfo.GetVal("how_many_to_buy"), ItemInfo.GetInfo(itemToBuy.item_id).GetName());
			if (itemToBuy.fame_id > 0 && itemToBuy.fame_need > 0) {
				FameInfo fameInfo = FameInfo.GetInfo(itemToBuy.fame_id);
				// The fame requirement line is green when met and red when the fame is missing or
				// its state is below the required level.
				string clr = "[00ff00]";
				Fame fame = WorldProxy.instance.mainRole.fameMgr.FindById(fameInfo.id);
				if (fame == null || fame.GetState() < itemToBuy.fame_need) {
					clr = "[ff0000]";
				}
				// Placeholders: {1} is the fame name, {2} the colour tag and {0} the name of the
				// required fame state.
				labelTitle.text += string.Format("\n{1}" + StrInfo.GetVal("声望达到{2}{0}[-]可购买"), StrInfo.GetVal(FameInfo.fameStateName[itemToBuy.fame_need]), fameInfo.GetName(), clr);
			}
			if (itemToBuy.time_cd > 0) {
				int timeRemains = WorldProxy.instance.mainRole.propMgr.GetPropInt("buyTime" + itemToBuy.item_id)
						+ itemToBuy.time_cd - Timer.SvrTimestampNow();
				if (timeRemains > 0) {
					// Minutes are rounded up, so 61 s shows as 2 minutes.
					labelTitle.text += StrInfo.Format("\n{0}分钟后可再次购买", (timeRemains + 59) / 60);
				}
			}
			if (itemToBuy.item_cnt > 0 && WorldProxy.instance.mainRole.propMgr.GetPropInt("buyCnt" + itemToBuy.item_id)
			    >= itemToBuy.item_cnt) {
				labelTitle.text += StrInfo.GetFormatVal("\n[ff0000]已售罄");
			}
			labBtnOK.text = StrInfo.GetVal("购买");
			labCnt.text = "x" + curCnt.ToString();
			labTotalPrice.text = (curCnt * itemToBuy.price_cnt).ToString();
			sprPrice.spriteName = ItemInfo.GetInfo(itemToBuy.price_id).icon;
			// Items whose atlas field is above 0 take their price icon from the second item atlas.
			if (ItemInfo.GetInfo(itemToBuy.price_id).atlas > 0) {
				sprPrice.atlas = ResMgr.atlasItem1;
			}
			sprPrice.MakePixelPerfect();
		}
	}

	void Update () {
	}

	public static void ShowSell(ItemData item, DelegateIntParam callback) {
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgHowManyToDo", true);
		DlgHowManyToDo dlg = go.GetComponent<DlgHowManyToDo>();
		dlg.itemToSell = item;
		dlg.callback = callback;
	}

	public static void ShowBuy(ShopItemData itemBuy, DelegateIntParam callback) {
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgHowManyToDo", true);
		DlgHowManyToDo dlg = go.GetComponent<DlgHowManyToDo>();
		dlg.itemToBuy = itemBuy;
		dlg.callback = callback;
	}
}
