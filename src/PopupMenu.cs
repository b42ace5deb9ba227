/*
 * Builds a popup menu at the last UI touch point. Callers fill a list with AddMenuItem, which
 * localizes the text, stores the param and leaves itemId unset, and then pass the list to Show.
 * Show opens the dialog, converts UICamera.lastEventPosition, lays out the menu and sets its depth
 * 10 relative to go. SetMenu clamps the menu horizontally, sizes the background to 56 per item
 * plus 32, keeps it within ±560 vertically and spawns one PrefabPopupMenuItem per entry. Choosing
 * an item destroys the menu and then runs that item's callback.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void PopupMenuCallback(PopupMenuItem item);

public class PopupMenuItem{
	public int itemId;		//菜单项ID
	public string menuText;	//菜单显示名
	public object param;
	public PopupMenuCallback callback;
}

public class PopupMenu : MonoBehaviour {

	public GameObject goPos;	//定位菜单位置的GO
	public UISprite sprBg;		//背景
	public UIButton btnClose;	//关闭按钮

	// Use this for initialization
	void Start () {
		btnClose.onClick.Add( new EventDelegate(OnBtnClose));
	}

	void OnBtnClose() {
		GameObject.Destroy (gameObject);
	}

	void OnTapItem(PopupMenuItem item) {
		// Unity's Destroy takes effect at the end of the frame, so the callback still runs after
		// it.
		GameObject.Destroy (gameObject);
		item.callback(item);
	}

	//设置显示
	void SetMenu(Vector3 pos, List<PopupMenuItem> menuItems) {
		// The right edge is kept at 350, so a width of 200 at x 200 moves the menu to x 150.
		if (pos.x + sprBg.width > 350) {
			pos.x = 350-sprBg.width;
		}

		goPos.transform.localPosition = pos;

		// Three items give a height of 3*56+32 = 200.
		sprBg.height = menuItems.Count*56+32;
		if (sprBg.height/2 + pos.y > 560) {
			// For a height of 200 at y 500, 100+500 exceeds 560, so the background moves to
			// 560-500-100 = -40.
			sprBg.transform.localPosition = new Vector3(sprBg.transform.localPosition.x, 560 - pos.y - sprBg.height/2);
		} else if (pos.y - sprBg.height/2 < -560) {
			sprBg.transform.localPosition = new Vector3(sprBg.transform.localPosition.x, -560 - pos.y + sprBg.height/2);
		}
        GameObject preGo = Resources.Load("Dlg/Prefab/prefabpopupmenuitem") as GameObject;
		foreach(PopupMenuItem item in menuItems) {
			GameObject itemGO = GameObject.Instantiate(preGo);
			itemGO.transform.parent = sprBg.transform;
			itemGO.transform.localScale = Vector3.one;
			// childCount already includes the new item, so with a height of 200 the items land at
			// 56, 0 and -56.
			itemGO.transform.localPosition = new Vector3(0, sprBg.height/2-16+28-56 * sprBg.transform.childCount);
			itemGO.GetComponent<PrefabPopupMenuItem>().SetMenuItem(item, OnTapItem);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	public static void AddMenuItem(List<PopupMenuItem> menuItems, string menuText, PopupMenuCallback callback, object myRoleId = null)
	{
		PopupMenuItem item = new PopupMenuItem ();
        item.menuText = DaldeDor.StrInfo.GetVal(menuText);
		// The optional argument is stored as the item's generic param.
		item.param = myRoleId;
		item.callback = callback;
		menuItems.Add (item);
	}

	public static void Show(GameObject go, List<PopupMenuItem> menuItems) {
		GameObject menuGO = DlgUtil.ShowDlg ("Dlg/PopupMenu", false);
		menuGO.GetComponent<PopupMenu> ().SetMenu (MainRoleCtrl.World2UI((Vector3)UICamera.lastEventPosition), menuItems);
		DlgUtil.SetDlgDepthOnGameObject (menuGO, go, 10);
	}
}
