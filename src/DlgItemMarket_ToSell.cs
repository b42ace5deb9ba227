/*
 * Listing form for putting an owned item on the market. The player picks an item through DlgItems,
 * enters a count and a unit price, and chooses payment item pt with toggles whose GameObject names
 * hold the item id. OnBtnOK checks count and price, sends MarketSellItem with the tax rate read in
 * Start, closes and runs the callback given to Show.
 */
using System;
using DaldeDor;
using UnityEngine;


//道具交易所
public class DlgItemMarket_ToSell : MonoBehaviour
{

	public UISprite	sprIcon;
	public UILabel	labName;
	public UIButton btnSel;
	public UIInput inputCnt;
	public UILabel labPetDetail;
    public UILabel labMyCnt;


	public UIToggle[] togPt;
	public UIInput	inputPrice;
	public UIButton	btnCntInfo;
	public UIButton	btnPriceInfo;
	public UIButton btnTaxInfo;



	public UILabel	labTax;


	public UIButton	btnOK;
	public UIButton	btnCancel;

	public UISprite[] sprCurrency;

	private int			tax = 20;
	private int			price = 0;
	/// <summary>
	/// Payment item id used until a toggle is switched on; also the sprite name of the currency
	/// icons.
	/// </summary>
	private int pt = 990002;

	private	ItemData itemToSell = null;

    /// <summary>
    /// Set by Show and invoked after a listing is sent.
    /// </summary>
    private	DaldeDor.DelegateNoParam	callback = null;
	
	void	Start()
	{
		sprIcon.spriteName = string.Empty;
        labName.text = StrInfo.GetVal("请选择要出售的商品");
        labMyCnt.text = string.Empty;
		tax = WorldProxy.instance.mainRole.propMgr.GetPropInt ("TaxRate");
		labTax.text = string.Format ("{0}%", tax);

		btnCancel.onClick.Add (new EventDelegate (delegate {
			Destroy (this.gameObject);
		}));
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));

        btnCntInfo.onClick.Add(new EventDelegate(() => {
            DlgMsg.Show("上架数量说明", 10f, null);
        }));

		btnPriceInfo.onClick.Add(new EventDelegate(() => {
			DlgMsg.Show("上架价格说明", 10f, null);
		}));

		btnTaxInfo.onClick.Add(new EventDelegate(() => {
            DlgMsg.Show("上架税率说明", 10f, null);
		}));

        inputPrice.onChange.Add(new EventDelegate(RefreshKeepCost));
		for (int i = 0; i < togPt.Length; ++i) {
			togPt [i].onChange.Add (new EventDelegate (OnTogPt));
		}
		btnSel.onClick.Add(new EventDelegate(OnBtnSel));
		RefreshKeepCost();
	}

	void OnTogPt()
	{
		if (UIToggle.current.value) {
			// Toggle names must parse as integers or Convert.ToInt32 throws.
			pt = Convert.ToInt32 (UIToggle.current.name);
			for (int i = 0; i < sprCurrency.Length; ++i) {
				sprCurrency [i].atlas = ResMgr.atlasItem;
				sprCurrency [i].spriteName = pt.ToString();
			}
			RefreshKeepCost ();
		}
	}

	void OnBtnSel(){
		DlgItems.ShowForChatAttach (OnSelItem);
	}

	void OnSelItem(int itemId){
		ItemInfo info = ItemInfo.GetInfo (itemId);
		if (info == null) {
			return;
		}
		if (info.bind > 0) {
			DlgMsg.Show (StrInfo.Format("{0}不可以出售", info.GetName()));
			return;
		}

		// Items with s_l 0 need a per-item reserve from constant MarketItem{id}_BaseKeep, default
		// 1: owning exactly the reserve, e.g. 1 of 1, is refused.
		if (info.s_l == 0) {
			int baseKeep = ConstVal.GetVal (string.Format ("MarketItem{0}_BaseKeep", itemId), 1);
			if (WorldProxy.instance.mainRole.itemMgr.GetItemCount (itemId) <= baseKeep) {
				DlgMsg.Show (StrInfo.Format("[{1}]拥有数量超过{0}才可以出售",baseKeep,info.GetName()));
				return;
			}
		}
		itemToSell = new ItemData ();
		itemToSell.id = itemId;
		// The count stays 0 until OnBtnOK parses inputCnt.
		itemToSell.cnt = 0;
		RefreshKeepCost ();
	}
    


	/// <summary>
	/// Despite its name it only parses the price and redraws the selected item's icon, name, owned
	/// count and description, or the empty placeholder.
	/// </summary>
	void RefreshKeepCost(){
        int.TryParse(inputPrice.value, out price);
		if (itemToSell != null) {
            labMyCnt.text = "/" + WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemToSell.id).ToString();
            if (itemToSell.info.atlas > 0)
            {
                sprIcon.atlas = ResMgr.atlasItem1;
            }
            else
            {
                sprIcon.atlas = ResMgr.atlasItem;
            }
            sprIcon.spriteName = itemToSell.info.icon;
			labName.text = itemToSell.info.GetName();
			labPetDetail.text = itemToSell.info.GetDesc();
		} else {
            labMyCnt.text = string.Empty;
			sprIcon.spriteName = string.Empty;
			labPetDetail.text = string.Empty;
            labName.text = StrInfo.GetVal("请选择要出售的商品");
		}

	}

	void OnBtnOK()
	{
		if (itemToSell == null) {
			DlgMsg.Show ("请选择上架出售的物品");
			return;
		}
		if (itemToSell != null) {
			// Parses straight into the ItemData field; non-numeric text leaves 0, which is
			// rejected next.
			int.TryParse (inputCnt.value, out itemToSell.cnt);
			if (itemToSell.cnt <= 0) {
				DlgMsg.Show ("请输入正确的数量");
return;
			}
			ItemInfo info = ItemInfo.GetInfo (itemToSell.id);
			if (info.s_l == 0) {
				int baseKeep = ConstVal.GetVal (string.Format ("MarketItem{0}_BaseKeep", itemToSell.id), 1);
				// With a reserve, at most owned minus reserve may be listed: owning 5 with reserve
				// 1 allows 4; otherwise the full owned count.
				if (itemToSell.cnt > WorldProxy.instance.mainRole.itemMgr.GetItemCount (itemToSell.id) - baseKeep) {
					DlgMsg.Show (StrInfo.Format("请输入正确的数量，[{1}]至少要保留{0}个",baseKeep,info.GetName()));
					return;
				}
			} else {
				if (itemToSell.cnt > WorldProxy.instance.mainRole.itemMgr.GetItemCount (itemToSell.id)) {
					DlgMsg.Show ("请输入正确的数量");
					return;
				}
			}
		}
		int.TryParse (inputPrice.value, out price);
		// Price must be a multiple of 10 and at least 10: 25 and 0 fail, 30 passes.
		if (price < 10 || price % 10 != 0) {
			DlgMsg.Show ("请输入正确的单价，单价不能低于10,并且必须是10的整数倍");
			return;
		}

		RefreshKeepCost ();
		LitJson.JsonData jdata = new LitJson.JsonData ();
		if (itemToSell != null) {
			jdata ["item"] = this.itemToSell.id;
			jdata ["cnt"] = this.itemToSell.cnt;
		}
		jdata ["pt"] = pt;
		jdata ["price"] = this.price;
		jdata ["tax"] = tax;
		WorldProxy.instance.SendDataToServer ("MarketSellItem", jdata);
		// Destroy takes effect at the end of the frame, so the callback below still runs on this
		// live component.
		Destroy (this.gameObject);
		callback ();
    }


	static public void Show(DaldeDor.DelegateNoParam func)
    {
        GameObject g = DlgUtil.ShowDlg("dlg/DlgItemMarket_ToSell");
        g.GetComponent<DlgItemMarket_ToSell>().callback = func;
    }
}
