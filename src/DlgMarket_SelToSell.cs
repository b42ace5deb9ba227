/*
 * Lets the player list an item or a pet for auction by choosing the lot, quantity, starting price,
 * minimum raise, duration and currency, then sends the listing to the server. DlgMarket.cs.t
 * decides whether items or pets are listed, with 0 meaning items. Input changes funnel into
 * RefreshKeepCost, which re-reads price and step, recomputes the storage fee and redraws the
 * selected lot. OnBtnOK validates the inputs, recomputes the fee, sends AuctionSellItem or
 * MarketSellPet, closes the dialog and calls the callback given to Show. Pets with notable traits
 * need a confirmation first.
 */
using UnityEngine;
using LitJson;
using System;
using DaldeDor;

public class DlgMarket_SelToSell : MonoBehaviour
{
	public UISprite sprIcon;
    public UISprite petIcon;
    public UISprite sprShiny;
    public UILabel labName;
    /// <summary>
    /// 选择宠物或道具
    /// </summary>
    public UIButton btnSel;
	public UIInput inputCnt;
    public UILabel labPetDetail;
    public UILabel labMyCnt;
    public UIInput inputPrice;          // 起拍价
    public UIInput inputPriceAdd;       // 最低加价幅度
    /// <summary>
    /// 拍卖的天数
    /// </summary>
    public UIToggle[] togDays;
    /// <summary>
    /// 拍卖时长
    /// </summary>
    public UIToggle[] togPt;
    public UIButton btnCntInfo;
    public UIButton btnPriceInfo;
    public UIButton btnPriceAddInfo;
    public UIButton btnTaxInfo;
    public UILabel labTax;
    public UILabel labKeepCose;
    /// <summary>
    /// 需要根据价格和拍卖天数值计算出来，拍卖必须的保管费，根据价格高低，拍卖天数长短
    /// </summary>
    public UIButton btnKeepCoseInfo;
    public UIButton btnOK;
    public UIButton btnCancel;
    /// <summary>
    /// 价格货币
    /// </summary>
    public UISprite[] sprCurrency;

    /// <summary>
    /// 税率，越低越好
    /// </summary>
    int tax = 20;   // 20%
    /// <summary>
    /// 拍卖的天数
    /// </summary>
    int days = 3;
    int price;
    int step;
    /// <summary>
    /// 上货币种类
    /// </summary>
    int pt = 990002;   // 默认零钱
    /// <summary>
    /// 保管费
    /// </summary>
    long keepCost = 1000;

    ItemData itemToSell;
    PetData petToSell;

    DelegateNoParam callback;

    void Start()
    {
        sprIcon.spriteName = string.Empty;
        labName.text = StrInfo.GetVal("请选择要出售的商品");
        labMyCnt.text = string.Empty;

        // The tax rate comes from the player's TaxRate property. A negative value falls back to
        // the TaxRate constant, which defaults to 20.
        tax = WorldProxy.instance.mainRole.propMgr.GetPropInt("TaxRate");
        if (tax < 0)
        {
            tax = DaldeDor.ConstVal.GetVal("TaxRate", 20);
        }
        
        labTax.text = string.Format("{0}%", tax);

        btnCancel.onClick.Add(new EventDelegate(delegate()
        {
            Destroy(gameObject);
        }));
            btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnCntInfo.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("道具拍卖上架数量说明", 10f); }));
        btnKeepCoseInfo.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("上架保管费说明", 10f); }));
        btnPriceInfo.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("上架价格说明", 10f); }));
        btnPriceAddInfo.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("上架加价说明", 10f); }));
        btnTaxInfo.onClick.Add(new EventDelegate(delegate() { DlgMsg.Show("上架税率说明", 10f); }));

        inputPrice.onChange.Add(new EventDelegate(RefreshKeepCost));

        // The quantity row is shown only in item mode.
        inputCnt.transform.parent.gameObject.SetActive(DlgMarket.cs.t == 0);
        
        for (int i = 0; i < togDays.Length; ++i )
        {
            // Each duration toggle is labeled in hours from a constant named ItemBidDuration1, 2,
            // … in item mode or BidDuration1, 2, … for pets. The defaults are 12 hours times the
            // position, giving 12, 24, 36.
            togDays[i].GetComponentInChildren<UILabel>().text=
                        StrInfo.Format("{0}小时", ConstVal.GetVal(string.Format("{0}BidDuration{1}", DlgMarket.cs.t==0?"Item":string.Empty, i+1), (i+1)*12));
            togDays[i].onChange.Add(new EventDelegate(OnDurationSet));
        }
        for (int i = 0; i < togPt.Length; ++i)
        {
            togPt[i].onChange.Add(new EventDelegate(OnPtSet));
        }

        btnSel.onClick.Add(new EventDelegate(OnBtnSel));

        RefreshKeepCost();
    }

    void OnPtSet()
    {
        if(UIToggle.current.value)
        {
            // The toggle's GameObject name is read as the currency item id, so toggle names must
            // be plain integers or Convert.ToInt32 throws.
            pt = Convert.ToInt32(UIToggle.current.name);
            for (int i = 0; i < sprCurrency.Length; ++i)
            {
                sprCurrency[i].atlas = ResMgr.atlasItem;
                sprCurrency[i].spriteName = pt.ToString();
            }
            RefreshKeepCost();
        }
    }

    void OnBtnSel()
    {
        if (DlgMarket.cs.t == 0)
        { 
            // 卖道具
            DlgItems.ShowForSelect(OnSelItem, TestItemCanAuc);
        }
        else
        {
            // 卖宠物
            DlgPetMgr.ShowForChatAttach(OnSelPet);
        }
    }

    bool TestItemCanAuc(int itemId)
    {
        // Only items whose info has auc equal to 0 are offered in the picker.
        return ItemInfo.GetInfo(itemId).auc == 0;
    }

    void OnSelItem(int itemId)
    {
        // Choosing an item clears any chosen pet and resets the quantity to 1.
        petToSell = null;
        itemToSell = new ItemData();
        itemToSell.id = itemId;
        itemToSell.cnt = 1;
        inputCnt.value = itemToSell.cnt.ToString();
        RefreshKeepCost();
    }
    void OnSelPet(PetData pet, object callParam)
    {
        if (pet == null)
            return;

        // Refuses the pet at bag index 0 when box 0 holds only one pet.
        if (pet.guid == WorldProxy.instance.mainRole.petMgr.GetInBagByIdx(0).guid
            && WorldProxy.instance.mainRole.petMgr.PetCountInBox(0) == 1)
        {
            DlgMsg.Show("不能出售随身携带的最后一只精灵");
            return;
        }

        itemToSell = null;
        petToSell = pet;
        RefreshKeepCost();
    }

    /// <summary>
    /// 拍卖的天数设置
    /// </summary>
    void OnDurationSet()
    {
        if (UIToggle.current.value)
        {
            // The day count is read from the toggle's name after its first character, and the rest
            // must parse as an integer.
            days = Convert.ToInt32(UIToggle.current.name.Substring(1));
            RefreshKeepCost();
        }
    }

    void RefreshKeepCost()
    {
        // An unparseable field leaves price or step at 0; for price, that yields the minimum fee.
        int.TryParse(inputPrice.value, out price);
        int.TryParse(inputPriceAdd.value, out step);
        
        // The fee is price × MarketCostRate × (days + 3) / 4 in integer math. For example, price
        // 10000, rate 1 and 3 days give 10000 × 6 / 4 = 15000.
        keepCost = Convert.ToInt32(price * ConstVal.GetVal("MarketCostRate", 1 ) 
                                    * (4 + (days - 1)) / 4);
        // For currency 990001 the fee is divided by 1000, and it never goes below 1000. The
        // example above becomes 15 and is then raised to 1000.
        if (pt == 990001)
            keepCost = keepCost / 1000;
        keepCost = Math.Max(1000, keepCost);

        string labColor = string.Empty;

        // The fee turns red when it exceeds the player's P balance.
        if (keepCost > WorldProxy.instance.mainRole.itemMgr.P)
            labColor = "[ff0000]";
        labKeepCose.text = string.Format("{0}{1}", labColor, StrInfo.GetNumberString(Convert.ToInt32(keepCost)));
        // The shiny marker shows only for a chosen pet whose sg is above 0.
        sprShiny.gameObject.SetActive(petToSell != null && petToSell.sg > 0);

        inputCnt.transform.parent.gameObject.SetActive(DlgMarket.cs.t == 0);
        if (itemToSell != null)
        {
            // Shows the player's holding next to the quantity field.
            labMyCnt.text = string.Format("/{0}", WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemToSell.id));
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

            petIcon.spriteName = string.Empty;
            labPetDetail.text = string.Empty;
        }
        else if (petToSell != null)
        {
            sprIcon.spriteName = string.Empty;
            PetDetail.SetPetIcon(petToSell, petIcon);
            labPetDetail.text = StrInfo.Format("Lv.{0} 个体值{1}", petToSell.lv, petToSell.TotalPv());
            labName.text = petToSell.info.GetName();
        }
        else
        {
            labMyCnt.text = string.Empty;
            sprIcon.spriteName = string.Empty;
            petIcon.spriteName = string.Empty;
            labPetDetail.text = string.Empty;
            labName.text = StrInfo.GetVal("请选择要出售的商品");
        }
    }

    void OnBtnOK()
    {
        // 数据合法性校验
        if (itemToSell == null && petToSell == null)
        {
            DlgMsg.Show("请选择上架出售的物品");
            return;
        }
        if (itemToSell != null)
        {
            // The typed quantity is written into itemToSell.cnt and must be from 1 to the owned
            // count.
            int.TryParse(inputCnt.value, out itemToSell.cnt);
            if (itemToSell.cnt <= 0
                || itemToSell.cnt > WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemToSell.id))
            {
                DlgMsg.Show("请输入正确的数量");
                return;
            }

            ItemInfo info = ItemInfo.GetInfo(itemToSell.id);
            // For items with s_l equal to 0, the player must own more than MarketItem{id}_BaseKeep
            // (default 1), so owning exactly 1 is refused.
            if (info.s_l == 0)
            {
                int limit = ConstVal.GetVal(string.Format("MarketItem{0}_BaseKeep", itemToSell.id), 1);
                if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemToSell.id) <= limit)
                {
                    DlgMsg.Show(StrInfo.Format("[{0}]拥有数量超过{1}才可以出售", info.GetName(), limit));
                    return;
                }
            }
        }

        int.TryParse(inputPrice.value, out price);
        int.TryParse(inputPriceAdd.value, out step);
        // The start price and the step must each be at least 100 and a multiple of 100, so 150 or
        // 50 fail.
        if (price < 100 || price % 100 != 0)
        {
            DlgMsg.Show("请输入正确的起拍价，起拍价不能低于100，并且必须是100的整数倍");
            return;
        }
        if (step < 100 || step % 100 != 0)
        {
            DlgMsg.Show("请输入正确的最低加价幅度，最低加价幅度不能低于100，并且必须是100的整数倍");
            return;
        }

        // Recomputes the fee with the values just checked before comparing it to the P balance.
        RefreshKeepCost();
        // 零花钱不够保管费
        if (keepCost > WorldProxy.instance.mainRole.itemMgr.P)
        {
            DlgMsg.Show("零花钱不够保管费");
            return;
        }

        JsonData js = new JsonData();
        if (itemToSell != null)
        {
            js["item"] = itemToSell.id;
            js["cnt"] = itemToSell.cnt;
        }
        else
        {
            js["pet"] = petToSell.guid;
        }
        js["price"] = price;
        js["step"] = step;
        js["days"] = days;
        js["pt"] = pt;
        js["tax"] = tax;
        if (itemToSell != null)
        {
            // Within this branch itemToSell is set, so the request is AuctionSellItem with the
            // item id and count.
            WorldProxy.instance.SendDataToServer(
                itemToSell == null ? "MarketSellPet" : "AuctionSellItem",
                js);

            Destroy(gameObject);
            // Unity defers Destroy to the end of the frame, so the callback still runs. The
            // callback comes from Show.
            callback();
        }
        else
        {
            // A pet with at least 5 full PVs, an sg above 0 or a txIdx of 2 needs confirmation.
            // The request payload travels as the dialog parameter to OnConfirmSellPet.
            if (petToSell.GetFullPvCount() >= 5 || petToSell.sg > 0
                || petToSell.txIdx == 2)
            {
                DlgConfirm.Show(
                    StrInfo.Format("这只精灵是{0}{1}{2}精灵，确定要上架出售吗？",
                                    petToSell.GetFullPvCount() >= 5 ? petToSell.GetFullPvCount() + "V" : string.Empty,
                                    petToSell.sg > 0 ? "闪光" : string.Empty,
                                    petToSell.txIdx == 2 ? "隐藏特性" : string.Empty)
                    , OnConfirmSellPet, js);
            }
            else
            {
                WorldProxy.instance.SendDataToServer("MarketSellPet", js);
                Destroy(gameObject);
                callback();
            }
        }
    }

    void OnConfirmSellPet(object obj, int resp)
    {
        // Only response 0 sends the listing; otherwise this dialog stays open.
        if (resp == 0)
        {
            WorldProxy.instance.SendDataToServer("MarketSellPet", obj as JsonData);
            Destroy(gameObject);
            callback();
        }
    }

    void Update()
    {

    }

	static public void Show(DelegateNoParam func)
	{
		GameObject go = DlgUtil.ShowDlg("dlg/DlgMarket_SelToSell");
		DlgMarket_SelToSell cs = go.GetComponent<DlgMarket_SelToSell>();
        // Stores the callback that runs after a listing is sent; Start runs later and does not
        // touch it.
        cs.callback = func;
	}
}
