/*
 * Fills a scroll list with market entries whose item sub-type contains the type picked by index
 * into ItemInfo.subTypes, reading the shared WorldProxy market data.
 */
using System;
using DaldeDor;
using UnityEngine;

//道具交易所
public class DlgItemMarketBuy : MonoBehaviour 
{
	public UIScrollView	listItem;

	public UIButton btnSearch;

	void	Start(){
		btnSearch.onClick.Add (new EventDelegate (OnBtnSearch));
	}

	public void SetType(int idxType){
		string typeName = ItemInfo.subTypes [idxType];
		NGUITools.DestroyChildren (listItem.transform);
		GameObject resItem = Resources.Load ("dlg/prefab/itemmarketitem") as GameObject;
		// The loop ends at once if no market data is loaded, and entries with no remaining count
		// are skipped.
		for (int i = 0; WorldProxy.instance.itemMarket != null && i < WorldProxy.instance.itemMarket.listItems.Count; ++i) {
			Item_Sell itemSell = WorldProxy.instance.itemMarket.listItems [i];
			if (itemSell.cnt <= 0) {
				continue;
			}
			if (ItemInfo.GetInfo (itemSell.id).sub.Contains (typeName)) {
				GameObject newItem = GameObject.Instantiate (resItem, listItem.transform);
				// Row offset is -100 times the list's child count after the row is added.
				newItem.transform.localPosition = new Vector3 (0, -100 * listItem.transform.childCount);
				newItem.GetComponent<ItemMarketItem> ().SetData (itemSell);
			}
		}

		listItem.ResetPosition ();
	}

	void OnBtnSearch()
	{

	}

	void	Update()
	{
	}
}
