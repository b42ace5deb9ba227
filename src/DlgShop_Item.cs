/*
 * One shop row. SetShopItem stores the parent dialog and the item and draws the row at once.
 * Refresh also reruns every 3 seconds and on the parent's property event. Update shows the
 * selection marker each frame while the parent's curItem is this row's item.
 */
using UnityEngine;
using DaldeDor;

public class DlgShop_Item : MonoBehaviour {
	public UILabel labName;
	public UILabel labPrice;
	public UISprite sprCurrency;
	public GameObject goSel;
	public UILabel labSold;
	public UILabel labCD;

	private DlgShop dlgParent;
	private ShopItemData myItem;

	void Start () {
		GetComponent<UIButton> ().onClick.Add (new EventDelegate (OnTap));

		InvokeRepeating ("Refresh", 3, 3);
	}

	void OnTap() {
		dlgParent.OnTapItem (myItem);
	}

	void Refresh() {
		labSold.enabled = myItem.item_cnt > 0 && WorldProxy.instance.mainRole.propMgr.GetPropInt ("buyCnt" + myItem.item_id) >= myItem.item_cnt;
		// The cooldown label shows while last buy time + time_cd is still later than server time.
		labCD.enabled = myItem.time_cd > 0 && WorldProxy.instance.mainRole.propMgr.GetPropInt ("buyTime" + myItem.item_id) + myItem.time_cd > Timer.SvrTimestampNow ();

		labName.text = ItemInfo.GetInfo (myItem.item_id).GetName ();

		labPrice.text = myItem.price_cnt.ToString ();
		sprCurrency.spriteName = ItemInfo.GetInfo(myItem.price_id).icon;

		// A positive atlas value switches the sprite to atlasItem1; otherwise the atlas is left as
		// it is.
		if (ItemInfo.GetInfo(myItem.price_id).atlas > 0) {
			sprCurrency.atlas = ResMgr.atlasItem1;
		}
		sprCurrency.MakePixelPerfect ();

		// Price ids 990001 to 990003 are tinted black at their native size. Other currency icons
		// are white and clamped after MakePixelPerfect: a 64x32 icon becomes 40x40, because both
		// sides are set together.
		if (myItem.price_id >= 990001 && myItem.price_id <= 990003) {
			sprCurrency.color = Color.black;
		} else {
			sprCurrency.color = Color.white;
			if (sprCurrency.width > 40 || sprCurrency.height > 40) {
				sprCurrency.width = 40;
				sprCurrency.height = 40;
			}
		}
	}

	void Update () {
		goSel.SetActive (dlgParent.curItem == myItem);
	}


	public void SetShopItem(DlgShop dlg, ShopItemData item) {
		dlgParent = dlg;
		myItem = item;
		Refresh ();
	}
}
