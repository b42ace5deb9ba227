/*
 * One market listing row for an Item_Sell. SetData stores the item and draws it, and Start then
 * reruns Refresh every second after a one-second delay. The row destroys itself once the listing's
 * cnt is 0, and a tap opens the buy dialog.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class ItemMarketItem : MonoBehaviour
{
	public UILabel labName;
	public UISprite sprIcon;
	public UISprite sprCurrency;
	public UILabel labPrice;
	public UILabel labCnt;
	public UIButton btnTap;
	
	Item_Sell myItem;
	
	// Use this for initialization
	void Start ()
	{
		btnTap.onClick.Add(new EventDelegate(OnBtnTap));
		InvokeRepeating("Refresh", 1.0f, 1.0f);
	}

	void OnBtnTap()
	{
		DlgItemMarket_ToBuy.Show(myItem);
	}
	
	public void SetData(Item_Sell item)
	{
		myItem = item;
		Refresh();
	}
	
	void Refresh()
	{
		// Destroying the object also ends the repeating Refresh.
		if (myItem.cnt == 0)
		{
			Destroy(gameObject);
			return;
		}
		ItemInfo info = ItemInfo.GetInfo(myItem.id);
		labName.text = info.GetName();
		// atlas > 0 selects the second item atlas.
		if (info.atlas > 0)
		{
			sprIcon.atlas = ResMgr.atlasItem1;
		}
		else
		{
			sprIcon.atlas = ResMgr.atlasItem;
		}
		sprIcon.spriteName = info.icon;
		labPrice.text = StrInfo.GetNumberString(myItem.price);
		// A pt of 990001 shows the price in yellow; any other value shows white. The currency
		// icon's sprite name is the pt number itself.
		if (myItem.pt == 990001)
		{
			labPrice.color = Color.yellow;
		}
		else
		{
			labPrice.color = Color.white;
		}
		labCnt.text = myItem.cnt.ToString();
		sprCurrency.atlas = ResMgr.atlasItem;
		sprCurrency.spriteName = myItem.pt.ToString();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
