/*
 * Fills one honor shop cell from an item's JSON: name, icon, stock, price and price-currency icon,
 * plus a sold-out label. SetShopItem stores the slot and callback and fills the widgets. Refresh
 * recomputes only the sold-out state, so the parent can call it again when the day changes.
 * Tapping the cell passes the stored slot to the callback.
 */
using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpHonorShop_Item : MonoBehaviour
{
    public UISprite sprCookie;
    public UISprite sprItem;
    public UILabel labName;
    public UILabel labCnt;
    public UILabel labPrice;
    public UILabel labSold;
    public UISprite sprPrice;
    JsonData shopItem;
    int slot;
    DelegateIntParam callback;
    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnTap"));
    }
    void OnTap()
    {
        // callback is set only in SetShopItem. A tap before that call has no callback to run.
        callback(slot);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void Refresh()
    {
        int item = (int)shopItem["item"];
        // The cell shows as sold out when stock is 0 or less, or when today's buy counter for this
        // item id is above 0. Stock alone does not decide it.
        if ((int)shopItem["cnt"] <= 0)
            labSold.text = StrInfo.GetVal("售罄");
        else if (WorldProxy.instance.mainRole.today.GetTimes("HonorShopBuy" + item) > 0)
            labSold.text = StrInfo.GetVal("售罄");
        else
            labSold.text = string.Empty;
    }
    public void SetShopItem(int nslot, JsonData item, DelegateIntParam func, int priceType = 990019)
    {
        slot = nslot;
        callback = func;
        shopItem = item;
        sprItem.gameObject.SetActive(true);
        ItemInfo info = null;
        info = ItemInfo.GetInfo((int)shopItem["item"]);
        labName.text = info.GetName();
        sprItem.spriteName = info.icon;
        // Items with a nonzero atlas use atlasItem1. Otherwise the prefab's own atlas is kept.
        if (info.atlas > 0)
            sprItem.atlas = ResMgr.atlasItem1;
        labCnt.text = "存量 " + (int)shopItem["cnt"];
        labPrice.text = ((int)item["price"]).ToString();
        // A priceType in the item JSON overrides the parameter, so the caller's value acts only as
        // a default.
        if (shopItem.Keys.Contains("priceType"))
            priceType = (int)shopItem["priceType"];
        sprPrice.spriteName = ItemInfo.GetInfo(priceType).icon;
        if (ItemInfo.GetInfo(priceType).atlas > 0)
            sprPrice.atlas = ResMgr.atlasItem1;
        Refresh();
    }
}
