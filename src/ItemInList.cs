/*
 * A list entry that shows one item's name, a new-item marker and a selection highlight. SetItem
 * binds the item, the tap callback and a selection test. Each frame, Update asks that test whether
 * the item is selected and redraws the highlight and background only when the answer changes.
 */
using UnityEngine;
using DaldeDor;

public class ItemInList : MonoBehaviour
{
	public UIButton btnItem;
	public GameObject sprSel;
	public UISprite sprNew;
	public UILabel labItemName;

	bool bLastSel = false;

	ItemData	myItem;

	public delegate void DelegateOnTapItemInList( ItemData item );
	public delegate bool DelegateTestSelItem(ItemData item);

	DelegateOnTapItemInList myCallback = null;
	DelegateTestSelItem myTestFunc = null;
	string myBgSprite = "";

	// Use this for initialization
	void Start ()
	{
		btnItem.onClick.Add(new EventDelegate( OnTapItem ));
	}

	void OnTapItem()
	{
		// Tapping clears the new-item marker before the item is passed on to the callback.
		sprNew.enabled = false;
		myCallback( myItem );
	}

	// Update is called once per frame
	void Update ()
	{
		// The cached bLastSel limits sprite swaps to frames where the selection actually flips.
		bool bSel = myTestFunc( myItem );
		if (bLastSel != bSel)
		{
			bLastSel= bSel;
			sprSel.SetActive(bSel );
			sprNew.enabled = WorldProxy.instance.mainRole.itemHistoryMgr.ItemIsNew(myItem.id);

			// The selected state uses the background name with "2" appended, so "bg" becomes
			// "bg2".
			if (bSel)
				GetComponent<UIButton>().normalSprite = myBgSprite+"2";
			else
				GetComponent<UIButton>().normalSprite = myBgSprite;
		}
	}

	public void SetItem(ItemData item,string bgSprite, DelegateOnTapItemInList callback,DelegateTestSelItem testFunc )
	{
		myItem= item;
		myCallback = callback;
		myTestFunc = testFunc;
		myBgSprite = bgSprite;

		labItemName.text = item.info.GetName();
		sprNew.enabled = WorldProxy.instance.mainRole.itemHistoryMgr.ItemIsNew(myItem.id);
		GetComponent<UIButton>().normalSprite = bgSprite;
		sprSel.SetActive(false);
		bLastSel = false;
	}
}
