/*
 * Filters the offers held by the parent DlgOffer and shows the matches one page at a time. A
 * search from DlgMarketSearchItem returns its options to OnSearchItemReturn. That method copies
 * the matching entries from dlgOffer.listItems into listItems and redraws from the first page.
 * RefreshList creates one row per offer on the current page and attaches the player's bid record
 * from dlgOffer.tabRes when there is one. RefreshOffer events update or remove the displayed row
 * found by the offer guid as its object name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgOfferSearch:MonitorBase
{
	// 通过面板编辑注入的对象
	public UIScrollView list;
	public UIButton btnSearch;
	public UIButton btnBack;
	public UILabel labTotal;
	public UILabel labCurPage;
	public UIButton btnLeft;
	public UIButton btnRight;
	public DlgOffer dlgOffer;

	/// <summary>
	/// Set to the running instance in Start.
	/// </summary>
	static public DlgOfferSearch cs=null;

	[HideInInspector]
	public static bool matchDesc=false;
	int curPage=0;
	int totalPages=1;
	List<LitJson.JsonData> listItems=new List<LitJson.JsonData>();
	/// <summary>
	/// Replaced in Start by the MarketItemsPerPage setting, with 20 as the default.
	/// </summary>
	int cntPerPage=20;

	void Start()
	{
		cs = this;
		btnSearch.onClick.Add (new EventDelegate (OnBtnSearch));
		btnBack.onClick.Add( new EventDelegate(()=>{dlgOffer.ShowBuy();}));
		btnLeft.onClick.Add (new EventDelegate (OnBtnLeft));
		btnRight.onClick.Add (new EventDelegate (OnBtnRight));
		labCurPage.text = "0";
		labTotal.text = string.Empty;
		MonitorEvent ("RefreshOffer");
		cntPerPage = ConstVal.GetVal ("MarketItemsPerPage", 20);
		RefreshList ();
	}

	void OnRefreshOffer(WorldEvent oneEvent)
	{
		string guid = oneEvent.GetJsonStr ("guid");
		GameObject outUI = GameObject.Find (guid);
		if (outUI != null) 
		{
			int target = oneEvent.GetJsonInt ("target");
			int price=oneEvent.GetJsonInt("price");
			int expire=oneEvent.GetJsonInt("expire");
			int uid = oneEvent.GetJsonInt ("uid");
			int provider = oneEvent.GetJsonInt ("provider");
			int ts2 = oneEvent.GetJsonInt ("ts2");
			int ts3 = oneEvent.GetJsonInt ("ts3");
			// Unlike DlgOfferDetail, expire 0 removes the row for every viewer, not only for the
			// publisher.
			if (expire == 0 || 
				provider == WorldProxy.instance.mainRoleSerial && ts3 > 0 ||
				uid == WorldProxy.instance.mainRoleSerial && ts2 > 0) // 已经取走悬赏结果
			{
				Destroy(outUI);
			}
			else
			{
				// Otherwise the row receives the new data through a SendMessage call to SetData.
				outUI.SendMessage ("SetData", oneEvent.json);	
			}
		}
	}

	void OnBtnSearch()
	{
		DlgMarketSearchItem.Show (OnSearchItemReturn);
	}

	public void OnSearchItemReturn(string nameKey,int priceFrom,int priceTo,bool priceType1,bool priceType2)
	{
		// Each search restarts at page 0 and rebuilds the result list from the full offer list.
		curPage = 0;
		listItems.Clear ();
		foreach (LitJson.JsonData bid in dlgOffer.listItems) 
		{
			if (ItemMatchOpts (bid, nameKey, priceFrom, priceTo, priceType1, priceType2))
				listItems.Add (bid);
		}
		RefreshList ();
	}

	bool ItemMatchOpts(LitJson.JsonData bid,string nameKey,int priceFrom,int priceTo,bool priceType1,bool priceType2)
	{
		// An empty name key matches any name; otherwise the match is a case-sensitive substring
		// test.
		if (!string.IsNullOrEmpty (nameKey)) 
		{
			if (!((string)bid ["name"]).Contains (nameKey))
				return false;
		}			

		if ((int)bid["price"] < priceFrom) 
		{
			return false;
		}
		// A priceTo of 0 means no upper bound, while priceFrom is always applied.
		if (priceTo > 0 && (int)bid ["price"] > priceTo) 
		{
			return false;
		}
		// Each flag that is off drops the offers whose pt equals its value.
		if (!priceType1 && (int)bid ["pt"] == 990001) 
		{
			return false;
		}
		if (!priceType2 && (int)bid ["pt"] == 990002) 
		{
			return false;
		}
		return true;
	}

	void OnBtnLeft()
	{
		if (curPage > 0) 
		{
			--curPage;
			RefreshList ();
		}
	}

	void OnBtnRight()
	{	
		// Ceiling division: 45 items at 20 per page gives (45 + 19) / 20 = 3 pages, so the last
		// page index is 2.
		int n = (listItems.Count + cntPerPage - 1) / cntPerPage;
		if (curPage < n - 1) 
		{
			++curPage;
			RefreshList ();
		}
	}

	void RefreshList()
	{
		labCurPage.text = (curPage + 1).ToString () + "/" + ((listItems.Count + cntPerPage - 1) / cntPerPage).ToString ();
		labTotal.text = "搜到符合条件的 " + listItems.Count.ToString() + " 个悬赏";
		NGUITools.DestroyChildren (list.transform);
		GameObject goTemplate = (GameObject)Resources.Load ("Dlg/offeritem");
		// Covers one page of indices starting at curPage * cntPerPage and stops at the list end;
		// page 2 at 20 per page runs from index 40 to 59.
		for (int i = curPage * cntPerPage; i < listItems.Count && i < curPage * cntPerPage + cntPerPage; ++i) 
		{
			GameObject oneItem = Instantiate (goTemplate, list.transform) as GameObject;
			// The y position uses the index within the page, not the absolute index.
			oneItem.transform.localPosition = new Vector3 (0, (i - curPage * cntPerPage) * 120);
			oneItem.GetComponent<OfferItem> ().SetData (listItems [i]);
			// The bid record is attached only when tabRes holds the offer's guid.
			if (dlgOffer.tabRes.ContainsKey ((string)listItems [i] ["guid"])) {
				oneItem.GetComponent<OfferItem> ().SetResData (dlgOffer.tabRes [(string)listItems [i] ["guid"]]);
			}
		}
		list.ResetPosition ();
	}

	void Update()
	{
	}

}
