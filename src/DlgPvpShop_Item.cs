/*
 * Shows one entry of the PVP shop list and reports taps on it. SetShopItem stores the entry index
 * and tap callback, reads the entry from WorldProxy.instance.pvpShop.items and fills either the
 * cookie visual or the item visual. It then calls Refresh, which sets the sold label from a
 * per-day counter keyed by that index. Start wires the button so a tap passes the stored index to
 * the callback, so SetShopItem has to run before the first tap.
 */
using LitJson;
using System;
using UnityEngine;
using DaldeDor;

public class DlgPvpShop_Item : MonoBehaviour
{
    public UISprite sprCookie;
    public UISprite sprItem;
    public UILabel labName;
    public UILabel labCnt;
    public UILabel labPrice;
    public UILabel labSold;
    private int myIdx;
    private DelegateIntParam callback;

    private void Start () {

        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

    void OnTap()
    {
        callback( myIdx );
    }

    private void Update()
    {

    }

    public void Refresh()
    {
        // The daily counter key is the index appended to a fixed prefix, e.g. index 3 reads
        // "PvpShopBuy3"; any value above zero shows the sold text, otherwise the label is cleared.
        if (WorldProxy.instance.mainRole.today.GetVal("PvpShopBuy" + myIdx.ToString()) > 0)
        {
            labSold.text = StrInfo.GetVal("售罄");
        }
        else
        {
            labSold.text = String.Empty;
        }
    }


    public void SetShopItem(int idx, DelegateIntParam func)
    {

        callback = func;
        myIdx = idx;

        PvpShopItem itm = WorldProxy.instance.pvpShop.items[idx];
        // Type 0 selects the cookie visual; any other type is treated as an item, and the unused
        // visual is hidden in both branches.
        if (itm.t == 0)
        {
            sprCookie.gameObject.SetActive(true);
            sprItem.gameObject.SetActive(false);

            CookieInfo info = CookieInfo.GetInfoByKey(itm.item_id);

            labName.text = info.GetName();
            // The cookie id is split into two parts by 100, e.g. id 1203 gives PetInfo.GetInfo(12,
            // 3).
            sprCookie.GetComponent<PetBigIcon>().SetPet(PetInfo.GetInfo(info.id / 100, info.id % 100));
        }
        else
        {
            sprCookie.gameObject.SetActive(false);
            sprItem.gameObject.SetActive(true);

            ItemInfo info1 = ItemInfo.GetInfo(itm.item_id);
            labName.text = info1.GetName();
            sprItem.spriteName = info1.icon;
            // Only a positive atlas value swaps the atlas; otherwise the sprite keeps whatever
            // atlas it already had.
            if (info1.atlas > 0) sprItem.atlas = ResMgr.atlasItem1;
        }
        labCnt.text = "x" + itm.item_cnt.ToString();
        labPrice.text = itm.price.ToString();

        Refresh();
    }
}
