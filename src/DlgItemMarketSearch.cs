/*
 * Filters the loaded market listing by keyword and hidden sub-types and shows the matches a page
 * at a time. DoSearchAndRefresh rebuilds list from WorldProxy's market data, RefreshList
 * recomputes the page count, and SetPage draws one page. Each ItemMarket event reruns the filter
 * with the last submitted keyword. The options popup sets matchDesc and calls OnBtnSearch through
 * the static cs.
 */
using System;
using System.Collections.Generic;
using DaldeDor;
using UnityEngine;

//道具交易所
public class DlgItemMarketSearch : MonitorBase
{
	public static DlgItemMarketSearch cs = null;
	public UIScrollView	listItem;

	public UIButton btnSearch;
	public UIButton btnSearchOpt;
	public UIInput inputKey;
	public UILabel labTotal;
	public UILabel labPage;
    public UIButton btnLeft;
    public UIButton btnRight;
    public UIButton btnReload;



    /// <summary>
    /// Overwritten in Start by the MarketItemsPerPage constant, default 20.
    /// </summary>
    private int itemsPerPage = 20;
	private int totalPages = 1;
	private int curPage = 0;
	private List<Item_Sell> list = new List<Item_Sell> ();
	public List<string> hideTypes = new List<string> ();


	/// <summary>
	/// Trimmed keyword from the last search click; empty matches every item.
	/// </summary>
	private string searchKey = string.Empty;
	public static bool matchDesc = false;

	void	Start(){
		cs = this;
		btnSearch.onClick.Add (new EventDelegate (OnBtnSearch));
		btnSearchOpt.onClick.Add (new EventDelegate (OnBtnSearchOpt));
		btnLeft.onClick.Add (new EventDelegate (OnBtnLeft));
		btnRight.onClick.Add (new EventDelegate (OnBtnRight));
		labPage.text = "0";
		labTotal.text = string.Empty;
		itemsPerPage = ConstVal.GetVal ("MarketItemsPerPage", 20);
		MonitorEvent ("ItemMarket");
        btnReload.onClick.Add(new EventDelegate(OnBtnReload));
	}

    void OnBtnReload()
    {
        WorldProxy.instance.SendDataToServer("LoadItemMarket", "t", Timer.TimestampNow());
        btnReload.gameObject.SetActive(false);
        // The reload button stays hidden for 6 seconds until EnableBtnReload restores it.
        Invoke("EnableBtnReload", 6);
    }

    void EnableBtnReload()
    {
        btnReload.gameObject.SetActive(true);
    }

	void OnItemMarket(WorldEvent oneEvent){
		DoSearchAndRefresh ();
	}

	public void	RefreshList(){
        // Ceiling division: 45 matches at 20 per page gives (19 + 45) / 20 = 3 pages; no matches
        // gives 0.
        totalPages = (itemsPerPage + -1 + list.Count) / itemsPerPage;
		SetPage (0); 
	}

	void SetPage(int page){
		curPage = page;
		labTotal.text = StrInfo.Format ("搜到符合条件的商品共{0}件", list.Count);
		labPage.text = StrInfo.Format ("{0}/{1}", 1 + page, totalPages);
		NGUITools.DestroyChildren (listItem.transform);
		GameObject resItem = Resources.Load ("dlg/prefab/itemmarketitem") as GameObject;
		// Page 2 at 20 per page covers entries 40 to 59, clipped to the list length.
		for (int i = page * this.itemsPerPage; i < (page+1) * this.itemsPerPage && i < list.Count; ++i) {
			Item_Sell itemSell = list [i];
			GameObject newItem = GameObject.Instantiate (resItem, listItem.transform);
			newItem.transform.localPosition = new Vector3 (0, -100 * listItem.transform.childCount);
			newItem.GetComponent<ItemMarketItem> ().SetData (itemSell);
		}

		listItem.ResetPosition ();
	}

	void OnBtnLeft(){
		if (Application.isEditor) {
			Debug.Log ("B-curpag=" + curPage + "/" + totalPages);
		}
		if (curPage > 0) {
			curPage--;
			SetPage (curPage);
		}
		if (Application.isEditor) {
			Debug.Log ("E-curpag=" + curPage + "/" + totalPages);
		}
	}
	void OnBtnRight(){
		if (Application.isEditor) {
			Debug.Log ("B-curpag=" + curPage + "/" + totalPages);
		}
		if (curPage < totalPages-1) {
			curPage++;
			SetPage (curPage);
		}
		if (Application.isEditor) {
			Debug.Log ("E-curpag=" + curPage + "/" + totalPages);
		}
	}

	void OnBtnSearchOpt(){
		DlgItemMarketSearchOpt.Show ();
	}

	/// <summary>
	/// The keyword is stored before the null check, so a later ItemMarket event filters by it even
	/// when this click only reports that data is loading.
	/// </summary>
	public	void OnBtnSearch(){
		searchKey = inputKey.value.Trim ();
		if (WorldProxy.instance.itemMarket == null) {
			DlgMsg.Show ("数据加载中，请稍后再试");
			return;
		}
		DoSearchAndRefresh ();
		if (list.Count == 0) {
			if (string.IsNullOrEmpty (searchKey)) {
				DlgMsg.Show ("当前没有符合条件商品出售");
			} else {
				DlgMsg.Show ("没有符合关键字的商品");
			}
		}
	}

	void	DoSearchAndRefresh(){
		// Assumes itemMarket is loaded; only OnBtnSearch checks this, while the event path calls
		// straight in.
		Debug.Log ("items:" + WorldProxy.instance.itemMarket.listItems.Count);
		list.Clear ();
		foreach (Item_Sell itemSell in WorldProxy.instance.itemMarket.listItems) {
			ItemInfo info = ItemInfo.GetInfo (itemSell.id);
			if (info == null) {
				continue;
			}
			bool exists = false;
			// An entry is dropped if its sub-type contains any hideTypes entry.
			foreach (string type in hideTypes) {
				if (info.sub.Contains (type)) {
					exists = true;
					break;
				}
			}
			if (exists) {
				continue;
			}

			// Name matching always applies; description matching applies only while matchDesc is
			// set.
			if (string.IsNullOrEmpty (searchKey) || info.GetName ().Contains (searchKey) || (matchDesc && info.GetDesc ().Contains (searchKey))) {
				list.Add(itemSell);
			}
		}
		this.RefreshList ();
	}
	void	Update(){
	}
}
