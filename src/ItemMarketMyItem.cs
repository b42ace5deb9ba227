/*
 * One row for the player's own market listings, built like the buy row. The row refreshes every
 * second after a one-second delay, and a tap opens the DlgItemMarket_MyItem dialog.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class ItemMarketMyItem : MonoBehaviour
{
	public UILabel labName;
	public UISprite sprIcon;
	public UISprite sprCurrency;
	public UILabel labPrice;
	public UILabel labCnt;
	public UIButton btnTap;

	MyItemSell myItem;

	// Use this for initialization
	void Start ()
	{
		btnTap.onClick.Add(new EventDelegate(OnBtnTap));
		InvokeRepeating("Refresh", 1.0f, 1.0f);
	}

	void OnBtnTap()
	{
		DlgItemMarket_MyItem.Show(myItem);
	}

	public void SetData(MyItemSell item)
	{
		myItem = item;
		Refresh();
	}
	
	void Refresh()
	{
		// The row is removed only when both cnt and sold are 0; a listing with sales left to show
		// stays.
		if (myItem.cnt == 0 && myItem.sold == 0)
		{
			Destroy(gameObject);
			return;
		}
		ItemInfo info = ItemInfo.GetInfo(myItem.id);
		labName.text = info.GetName();
		if (info.atlas > 0)
		{
			sprIcon.atlas = ResMgr.atlasItem1;
		}
		else
		{
			sprIcon.atlas = ResMgr.atlasItem;
		}
		sprIcon.spriteName = info.icon;
		
		sprCurrency.atlas = ResMgr.atlasItem;
		sprCurrency.spriteName = myItem.pt.ToString();
		
		labPrice.text = StrInfo.GetNumberString(myItem.price);
		if (myItem.pt == 990001)
		{
			labPrice.color = Color.yellow;
		}
		else
		{
			labPrice.color = Color.white;
		}
		labCnt.text = myItem.cnt.ToString();
		// Listings by the main role show sold/cnt, for example "3/10"; others show just cnt.
		if (myItem.uid == WorldProxy.instance.mainRoleSerial)
		{
			labCnt.text = string.Format("{0}/{1}", myItem.sold, myItem.cnt);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
