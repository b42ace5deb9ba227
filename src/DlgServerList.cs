/*
 * Lists the servers held by ServerListMgr, one row per entry. Picking a row stores that server's
 * id as the selected server. Picking a row or closing the dialog then reopens the enter-game
 * dialog.
 */
using UnityEngine;

public class DlgServerList : MonoBehaviour {
	public UIScrollView listChannel;
	public UIButton btnClose;


	void Start () {
		btnClose.onClick.Add (new EventDelegate (OnBtnClose));

		GameObject prefab = Resources.Load("Dlg/Prefab/ChannelItem") as GameObject;
		for (int i = 0; i < ServerListMgr.instance.server_list.Count; i++) {
			GameObject obj = (GameObject)GameObject.Instantiate (prefab);
			obj.transform.parent = listChannel.transform;
			obj.transform.localScale = Vector3.one;
			// Rows are placed 80 units apart, starting at y 100: row 0 is at 100 and row 2 is at
			// -60.
			obj.transform.localPosition = new Vector3(0,(100- 80 * i),0);

			obj.GetComponent<ChannelItem>().SetChannel(i, OnChannelSel);
		}
	}

	void OnChannelSel(int idx) {
        // The row index is the index into server_list, so the list must not change while the
        // dialog is open.
        UserBaseInfo.instance.sel_server = System.Convert.ToInt32(ServerListMgr.instance.server_list[idx].id);

		OnBtnClose ();
	}

	void OnBtnClose() {
		Destroy (this.gameObject);
		DlgEnterGame.Show ();
	}
	
	void Update () {
	
	}


	public static void Show() {
		DlgUtil.ShowDlg ("Dlg/DlgServerList");
	}
}
