/*
 * Draws one row of a popup menu. SetMenuItem stores the item and the callback and shows the item's
 * text, and a tap on the button passes the stored item back through that callback.
 */
using UnityEngine;

public class PrefabPopupMenuItem : MonoBehaviour {

	public UILabel labMenu;
	public UIButton btnMenu;

	private PopupMenuCallback callback;
	private PopupMenuItem myItem;

	// Use this for initialization
	void Start () {
		btnMenu.onClick.Add( new EventDelegate(OnTap));
	}

	void OnTap() {
		// SetMenuItem must run before the first tap, because the callback is null until then.
		callback (myItem);
	}

	public void SetMenuItem(PopupMenuItem item, PopupMenuCallback func) {
		myItem = item;
		labMenu.text = myItem.menuText;
		callback = func;
	}
}
