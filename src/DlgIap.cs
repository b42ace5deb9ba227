/*
 * Lists every IapInfo entry as a tappable tile in a two-column grid inside the scroll view. Each
 * tile reports taps back through OnTapItem, which only logs the item name.
 */
using UnityEngine;
using DaldeDor;

public class DlgIap : MonoBehaviour
{
	public UIButton btnBack;
	public UIScrollView listIap;

	void Start () {
		btnBack.onClick.Add (new EventDelegate (this.OnBtnBack));

		GameObject prefabItem = Resources.Load ("Dlg/Prefab/DlgIap_item") as GameObject;

		int idx = 0;
		InfoMgr<IapInfo>.Traversal (delegate(IapInfo info) {
			GameObject goIapItem = GameObject.Instantiate(prefabItem);
			goIapItem.transform.parent = listIap.transform;
			goIapItem.transform.localScale = Vector3.one;
			// Two columns at x = -166 and 166, with rows 372 apart from y = 420; for example idx 3
			// lands at (166, 48).
			goIapItem.transform.localPosition = new Vector3(-166 + idx % 2 * 332, 420 - idx / 2 * 372, 0);
			++idx;
			goIapItem.GetComponent<DlgIap_Item>().SetIapItem(this, info);
		});
	}

	public void OnTapItem(IapInfo info)
	{
		Debug.LogWarning ("Tap " + info.GetName ());
	}

	void OnBtnBack() {
		Destroy (gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}
	
	void Update () {
	}

	public static void Show() {
		DlgUtil.ShowDlg ("Dlg/DlgIap", true);
	}
}
