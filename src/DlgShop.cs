/*
 * Shop dialog. Show opens the dialog and assigns the shop; Start runs afterwards, builds one row
 * per shop item, selects the first, and registers for ItemData and Prop events. curItem and
 * currencyType hold the selection, which both the rows and the info panel read. A first tap on a
 * row selects it; a second tap on the selected row opens a quantity dialog. The badge, fame,
 * cooldown and purchase-limit checks in OnConfirmBuy must pass before a Buy message is sent.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgShop : MonitorBase {
	public UIScrollView listItems;
	public UIButton btnBack;

	public ShopItemData curItem;
	/// <summary>
	/// This is the fallback currency whenever an item's price_id is 0.
	/// </summary>
	private int currencyType = 990001;

	private DlgItems_CurItemInfo curItemInfo;

    ShopData shop;
	void Start () {
		btnBack.onClick.Add (new EventDelegate (OnBtnClose));

		curItemInfo = DlgItems_CurItemInfo.CreateFor (transform, 3);

        MonitorEvent ("ItemData");
        MonitorEvent("Prop");
		// BuildShopList reads shop, so Show must have assigned it before Start runs.
		BuildShopList ();
	}

	void OnProp(WorldEvent oneEvent) {
		for (int i = 0; i < listItems.transform.childCount; i++) {
			// SendMessage makes each row run Refresh, so sold-out and cooldown labels follow
			// property changes.
			listItems.transform.GetChild (i).gameObject.SendMessage ("Refresh");
		}
	}

	void OnBtnClose() {
		Destroy (gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

	void BuildShopList() {
		NGUITools.DestroyChildren (listItems.transform);

		GameObject prefab = Resources.Load ("Dlg/Prefab/DlgShop_Item") as GameObject;

		for (int i = 0; i < shop.shopItems.Count; i++) {
			GameObject itemPrefab = (GameObject)GameObject.Instantiate (prefab);
			itemPrefab.transform.parent = listItems.transform;
			itemPrefab.transform.localScale = Vector3.one;
			// Rows are spaced 94 units apart from y 318: row 0 is at 318 and row 3 at 36.
			itemPrefab.transform.localPosition = new Vector3(0,318 - 94 * i,0);

			itemPrefab.GetComponent<DlgShop_Item> ().SetShopItem (this, shop.shopItems [i]);

			// The first item becomes the selection only when curItem is still null.
			if (curItem == null) {
				curItem = shop.shopItems [i];
				currencyType = shop.shopItems [i].price_id;
                if (currencyType == 0) currencyType = 990001;

            }
		}

		listItems.ResetPosition ();

		RefreshCurInfo ();
	}

	void OnItemData() {
		RefreshCurInfo ();
	}

	void RefreshCurInfo() {
		if (curItem == null) {
			curItemInfo.RefreshCurItemInfo (null, currencyType);
		} else {
            // A temporary ItemData built from the shop entry feeds the info panel; its info is
            // used for the description texts below.
            ItemData id = new ItemData();
            id.id = curItem.item_id;
            id.cnt = curItem.item_cnt;
            curItemInfo.RefreshCurItemInfo (id, currencyType);

            if (curItem.shopItemId > 0)
            {
                ShopItemInfo si = ShopItemInfo.GetInfo(curItem.shopItemId);
                if (si != null && si.cond_type == 2)
                {
                    string c = "[00ff00]";
                    // The condition shows green when the badge count reaches cond_param and red
                    // otherwise: with cond_param 5 and 4 badges it is red.
                    if (si.cond_param > WorldProxy.instance.mainRole.badgeMgr.table.Count) c = "[ff0000]";
                    curItemInfo.labItemDesc.text = id.info.GetDesc() + string.Format("\n{0}" + StrInfo.GetVal("徽章数达到{1}[-]可购买"), c, si.cond_param);
                }
            }

            // Each later condition overwrites labItemDesc instead of appending. When several
            // apply, the sold-out text wins over the cooldown text, which wins over the fame and
            // badge texts.
            if (curItem.fame_id > 0 && curItem.fame_need > 0 ) {
				FameInfo fameInfo = FameInfo.GetInfo (curItem.fame_id);

                string c = "[00ff00]";

                Fame myFame = WorldProxy.instance.mainRole.fameMgr.FindById(fameInfo.id);
                if (myFame == null || myFame.GetState() < curItem.fame_need) c = "[ff0000]";


				// {1} places the fame name, {2} opens the colour tag and {0} is the required state
				// name indexed by fame_need, closed by [-].
				curItemInfo.labItemDesc.text = id.info.GetDesc () + string.Format ("\n{1}"+StrInfo.GetVal("声望达到{2}{0}[-]可购买"), StrInfo.GetVal(FameInfo.fameStateName[curItem.fame_need]), fameInfo.GetName(), c);
			}

			if (curItem.time_cd > 0) {
				// Remaining seconds = last buy time + time_cd - server now, shown in whole minutes
				// rounded up: cd 61 gives (61+59)/60 = 2, cd 60 gives 1.
				int cd = WorldProxy.instance.mainRole.propMgr.GetPropInt ("buyTime" + curItem.item_id) + curItem.time_cd - Timer.SvrTimestampNow ();
				if (cd > 0) {
					curItemInfo.labItemDesc.text = id.info.GetDesc () + StrInfo.Format ("\n{0}分钟后可再次购买", (cd + 59) / 60);
				}
			}

			// item_cnt serves both as the purchase limit, compared with the buyCnt property, and
			// as the quantity put into the displayed ItemData.
			if (curItem.item_cnt > 0 && WorldProxy.instance.mainRole.propMgr.GetPropInt ("buyCnt" + curItem.item_id) >= curItem.item_cnt) {
				curItemInfo.labItemDesc.text = id.info.GetDesc() + StrInfo.GetFormatVal("\n[ff0000]售罄");
			}

		}
	}

	public void OnTapItem(ShopItemData item) {
		// Selection is compared by reference, so only the same ShopItemData object counts as a
		// second tap.
		if (curItem != item) {
			curItem = item;
			currencyType = item.price_id;
			if (currencyType == 0) currencyType = 990001;
			RefreshCurInfo ();
		} else {
			DlgHowManyToDo.ShowBuy (curItem, OnConfirmBuy);
		}
	}

	void OnConfirmBuy(int cnt) {
		// The request is built first but sent only after every check below passes.
		JsonData jd = new JsonData ();
		jd ["item"] = curItem.item_id;
		jd ["cnt"] = cnt;
		jd ["sid"] = curItem.shopItemId;

		if (curItem.shopItemId > 0)
        {
            ShopItemInfo si = ShopItemInfo.GetInfo(curItem.shopItemId);
            if (si != null && si.cond_type == 2)
            {
                if (WorldProxy.instance.mainRole.badgeMgr.table.Count < si.cond_param)
                {
                    DlgTips.Show("徽章数未达标，不能购买！");
                    return;
                }
            }
        }

        if (curItem.fame_id > 0 && curItem.fame_need > 0 && FameInfo.GetInfo(curItem.fame_id) != null) {
			Fame fame = WorldProxy.instance.mainRole.fameMgr.FindById (curItem.fame_id);
			if (fame == null || fame.GetState () < curItem.fame_need) {
				DlgTips.Show ("声望不足！");
				return;
			}
		}

		if (curItem.time_cd > 0) {
			int cd = WorldProxy.instance.mainRole.propMgr.GetPropInt ("buyTime" + curItem.item_id) + curItem.time_cd - Timer.SvrTimestampNow ();
			if (cd > 0) {
				// A cooldown stops the purchase without a tip; it only rewrites the description
				// with the minutes left.
				curItemInfo.labItemDesc.text = ItemInfo.GetInfo(curItem.item_id).GetDesc () + StrInfo.Format ("\n{0}分钟后可再次购买", (cd + 59) / 60);
				return;
			}
		}

		if (curItem.item_cnt > 0) {
			if (WorldProxy.instance.mainRole.propMgr.GetPropInt ("buyCnt" + curItem.item_id) >= curItem.item_cnt) {
				DlgTips.Show ("已售罄");
				return;
			} else if (curItem.item_cnt < cnt) {
				DlgTips.Show ("购买数量超过了限购数");
				return;
			}
		}

		WorldProxy.instance.SendDataToServer ("Buy", jd);
	}


	void Update () {
	}

	public static void Show(ShopData shop) {
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgShop");
		// This runs right after instantiation, before Start, so BuildShopList sees the shop.
		go.GetComponent<DlgShop> ().shop = shop;
	}
}
