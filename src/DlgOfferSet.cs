/*
 * Builds a new bounty offer from a chosen currency, a price and either an item or a pet target,
 * then sends it to the server as CreateOffer. InitDlg must run first, since it supplies myJson
 * with the mode and the item or pet pools that OnSelTarget lists. The selection callbacks store
 * the chosen index and target ID and fill the preview. OnSetOffer validates these values, sends
 * them and closes the dialog.
 */
using System;
using UnityEngine;
using DaldeDor;

public class DlgOfferSet:MonoBehaviour
{
	// 通过面板编辑注入的对象
	public UILabel labName;
	public UILabel labDesc;
	public UIInput inputPrice;
	public UISprite sprItem;
	public UISprite sprPet;
	public UISprite sprShiny;
	public UIButton btnOK;
	public UIButton btnCancel;
	public UIButton btnSel;
	public UIButton btnPriceInfo;
	public UISprite[] sprCurrency;
	public UIToggle[] togPt;

	/// <summary>
	/// Currency item ID sent with the offer; each toggle overwrites it with its own object name.
	/// </summary>
	int pt = 990002;
	int myMode; // 0是悬赏道具；1是悬赏精灵
	/// <summary>
	/// Index chosen in the pool list, sent as selIdx.
	/// </summary>
	int mySelIdx;
	LitJson.JsonData myJson;
	int targetItemId;
	int targetPetID;

	void Start()
	{
		btnCancel.onClick.Add(new EventDelegate(()=>{Destroy(gameObject);}));
		btnPriceInfo.onClick.Add (new EventDelegate (()=>{DlgIntro.Show("悬赏价格说明","悬赏价格说明内容");}));
		btnOK.onClick.Add (new EventDelegate (OnSetOffer));
		btnSel.onClick.Add (new EventDelegate (OnSelTarget));
		for (int i = 0; i < togPt.Length; ++i) 
		{
			togPt[i].onChange.Add(new EventDelegate(OnPtSet));
		}
	}

	void OnPtSet()
	{
		// onChange fires when a toggle turns on and when it turns off; only a toggle being turned
		// on updates pt.
		if (UIToggle.current .value) 
		{
			pt = Convert.ToInt32 (UIToggle.current.name);
			for (int j = 0; j < sprCurrency.Length; ++j) 
			{
				sprCurrency [j].atlas = ResMgr.atlasItem;
				sprCurrency [j].spriteName = pt.ToString();
			}
		}
	}

	void OnSetOffer()
	{
		LitJson.JsonData json = new LitJson.JsonData ();
		int price = 0;
		// A failed parse leaves price at 0, which the check below rejects; 250 fails and 300
		// passes.
		int.TryParse (inputPrice.value, out price);
		if (price < 100 || price % 100 != 0) 
		{
			DlgMsg.Show ("请输入合适的悬赏金额");
			return;
		}
		json["price"] = price;
 
		// A mode other than 0 or 1 sends the offer without a target key.
		if (myMode == 0) 
		{
			// 悬赏道具
			if (targetItemId == 0) 
			{
				DlgMsg.Show ("请选择悬赏标的");
				return;
			}
			json ["target"] = targetItemId;
		}
		if (myMode == 1) 
		{
			// 悬赏精灵
			if (targetPetID == 0) 
			{
				DlgMsg.Show ("请选择悬赏标的");
				return;
			}
			json ["target"] = targetPetID;
		}

		json ["pt"] = pt;
		json["selIdx"]=mySelIdx;
		WorldProxy.instance.SendDataToServer ("CreateOffer", json);
		Destroy (gameObject);
	}

	void OnSelTarget()
	{
		if (myMode == 0) 
		{
			string[] strItems = new string[myJson["itemPool"].Count];
			for (int i = 0; i < strItems.Length; ++i) 
			{
				int itemId = (int)myJson ["itemPool"] [i];
				strItems [i] = ItemInfo.GetItemName(itemId)+string.Format("(持有{0})",WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemId));
			}
			DlgSelect.Show (StrInfo.GetVal ("请选择要悬赏的道具"), strItems, OnSelItem, 0);
		}
		else if (myMode == 1) 
		{
			// petPool holds display names; targetPool, read in OnSelPet, holds the matching IDs at
			// the same indices.
			string[] strPets = new string[myJson["petPool"].Count];
			for (int i = 0; i < strPets.Length; ++i) 
			{
				strPets [i] = (string)myJson ["petPool"] [i];
			}
			DlgSelect.Show (StrInfo.GetVal ("请选择要悬赏的精灵"), strPets, OnSelPet, 0);
		}
	}

	void OnSelItem(int selIdx)
	{
		mySelIdx = selIdx;
		targetItemId = (int)myJson ["itemPool"] [selIdx];
		ItemInfo info = ItemInfo.GetInfo(targetItemId);
		labName.text = info.GetName();
		labDesc.text = info.GetDesc();
		sprItem.spriteName = info.icon;
		if (info.atlas > 0) {
			sprItem.atlas = ResMgr.atlasItem1;
		} else {
			sprItem.atlas = ResMgr.atlasItem;
		}
	}

	void OnSelPet(int selIdx)
	{
		mySelIdx = selIdx;
		targetPetID =(int)myJson ["targetPool"] [selIdx];
		PetInfo info = PetInfo.GetInfo(targetPetID/10000);
		labName.text =(string) myJson ["petPool"] [selIdx];
		labDesc.text = info.GetDesc();
		PetDetail.SetPetIcon (info, sprPet, 80f);
		// Uses the same packing as DlgOfferDetail: 1234567 gives pet info 123, and the thousands
		// digit 4 of 4567 shows sprShiny.
		sprShiny.gameObject.SetActive((targetPetID - targetPetID/10000*10000)/1000 > 0);
	}

	void Update()
	{
	}
		
	void InitDlg(LitJson.JsonData json)
	{
		myJson = json;
		// The mode selects which pool OnSelTarget lists and which target OnSetOffer sends.
		myMode = (int)json ["mode"];
		sprItem.spriteName = string.Empty;
		sprPet.spriteName = string.Empty;
		sprShiny.gameObject.SetActive(false);
	}

}
