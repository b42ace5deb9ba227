/*
 * Shows the selected item's details and the player's balance in one currency, inside the bag
 * dialog. CreateFor instantiates it under a parent and sets which price and title parts show for
 * the mode. RefreshCurItemInfo fills or clears the item fields and always ends with
 * RefreshCurrency, which the owner also calls on its own when items change.
 */
using UnityEngine;
using DaldeDor;
using System;

public class DlgItems_CurItemInfo : MonoBehaviour
{
    public UILabel labItemDesc;
    public GameObject goSkillInfo;
    public UILabel curItemName;
    public UILabel curItemCnt;
    public UISprite curItemIcon;
    public UILabel labPower;
    public UILabel labHit;
    public UILabel labPP;
    public UISprite sprAttr;
    public UILabel labAttr;
    public UISprite sprType;
    public UILabel labPrice;
    public UILabel labHaveCnt;
    public UILabel labCurP;
    public UILabel labCurrencyType;
    public UISprite sprCurrencyType;
    public UISprite sprTitle;
    public UILabel labTitle;
    public GameObject sellPrice;
    public GameObject goBuyTitle;
    void Start()
    {
    }

	void Update()
	{
	}

    public void SetInfoMode(int showForWhat)
    {
        // Mode 2 shows the sell price; mode 3 shows the buy title instead of the column title
        // sprite.
        sellPrice.SetActive(showForWhat == 2);
        goBuyTitle.SetActive(showForWhat == 3);
        sprTitle.gameObject.SetActive(showForWhat != 3);
    }

    public void SetTitle(int curColumn)
    {
        labTitle.text = DlgItems.colName[curColumn];
        sprTitle.spriteName = DlgItems.sprForCol[curColumn];
    }

    public void RefreshCurrency(int currencyType)
    {
        // N formatting adds group separators and two decimals, so the last three characters are
        // cut: 1234567 becomes 1,234,567.00 and is shown as 1,234,567.
        string curP = WorldProxy.instance.mainRole.itemMgr.GetItemCount(currencyType).ToString("N");
        labCurP.text = curP.Substring(0, curP.Length - 3);
        labCurrencyType.text = ItemInfo.GetInfo(currencyType).GetName();
        sprCurrencyType.spriteName = ItemInfo.GetInfo(currencyType).icon;
        if (ItemInfo.GetInfo(currencyType).atlas > 0)
        {
            sprCurrencyType.atlas = ResMgr.atlasItem1;
        }
        sprCurrencyType.MakePixelPerfect();
        // Icons larger than 40 on either side are scaled to fit 40 and keep their ratio. An 80x40
        // icon has ratio 2 and becomes 40x20; a 30x60 icon has ratio 0.5 and becomes 20x40.
        if (sprCurrencyType.width > 40 || sprCurrencyType.height > 40)
        {
            float ratio = sprCurrencyType.width;
            ratio /= sprCurrencyType.height;
            if (ratio > 1)
            {
                sprCurrencyType.width = 40;
                sprCurrencyType.height = Convert.ToInt32(40 / ratio);
            }
            else
            {
                sprCurrencyType.height = 40;
                sprCurrencyType.width = Convert.ToInt32(40 * ratio);
            }
        }
    }

    public void RefreshCurItemInfo(ItemData curItem, int currencyType)
    {
        // A null item blanks the fields and shows a zero price and count.
        if (curItem == null)
        {
            labItemDesc.text = string.Empty;
            curItemName.text = string.Empty;
            curItemIcon.spriteName = string.Empty;
            curItemCnt.text = string.Empty;
            goSkillInfo.SetActive(false);
            labPrice.text = "0";
            labHaveCnt.text = "0";
        }
        else
        {
            labItemDesc.text = StrInfo.GetFormatVal(curItem.info.GetDesc());
            curItemName.text = curItem.info.GetName();
            if (curItem.cnt > 0)
            {
                curItemCnt.text = "x" + curItem.cnt;
            }
            else
            {
                curItemCnt.text = string.Empty;
            }
            if (curItem.info.atlas > 0)
            {
                curItemIcon.atlas = ResMgr.atlasItem1;
            }
            else
            {
                curItemIcon.atlas = ResMgr.atlasItem;
            }
            curItemIcon.spriteName = curItem.info.icon;
            curItemIcon.MakePixelPerfect();
            goSkillInfo.SetActive(curItem.info.IsSkillBook());
            // Skill books show the skill's stats and narrow the description to 300 to fit beside
            // them; other items use 680. Zero power or hit rate shows as --, and attr_i 3 picks
            // sprite attr03-1.
            if (curItem.info.IsSkillBook())
            {
                labItemDesc.width = 300;
                SkillInfo skInfo = curItem.info.GetSkill();
                labPower.text = skInfo.power > 0 ? skInfo.power.ToString() : "--";
                labHit.text = skInfo.hitrate > 0 ? skInfo.hitrate.ToString() : "--";
                labPP.text = skInfo.pp.ToString();
                sprAttr.spriteName = "attr" + skInfo.attr_i.ToString("D2") + "-1";
                labAttr.text = AttrInfo.GetInfo(skInfo.attr_i).GetName();
                sprType.spriteName = "sk_type_" + skInfo.type_i;
            }
            else
            {
                labItemDesc.width = 680;
            }
            // Viewing the item records its view time in the role's history.
            WorldProxy.instance.mainRole.itemHistoryMgr.SetItemViewTime(curItem.id);
            labPrice.text = curItem.info.sell.ToString();
            labHaveCnt.text = WorldProxy.instance.mainRole.itemMgr.GetItemCount(curItem.id).ToString();
        }
        RefreshCurrency(currencyType);
    }

    static public DlgItems_CurItemInfo CreateFor(Transform t, int showForWhat)
    {
        // Placed 50 units below the parent's origin at unit scale.
        GameObject go = Instantiate(Resources.Load("dlg/DlgItems_CurItemInfo")) as GameObject;
        go.transform.parent = t;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, -50);
        DlgItems_CurItemInfo itemInfo = go.GetComponent<DlgItems_CurItemInfo>();
        itemInfo.SetInfoMode(showForWhat);
        return itemInfo;
    }
}
