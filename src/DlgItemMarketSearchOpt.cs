/*
 * Options popup for the market search: it builds one toggle row per entry of ItemInfo.subTypes,
 * offers select-all and clear-all, and sets the shared description-match flag. Closing it reruns
 * the search on the open DlgItemMarketSearch, so that dialog must already have set its static cs.
 */
using DaldeDor;
using UnityEngine;

//道具交易所
public class DlgItemMarketSearchOpt : MonoBehaviour 
{
	public UIToggle	togMatchDesc;
	public UIScrollView	listTypes;
	public UIButton btnAll;
	public UIButton btnAllNot;
	public UIButton	btnClose;
    public UIButton btnMatchName;
	void	Start(){

		btnClose.onClick.Add (new EventDelegate (delegate {
			DlgItemMarketSearch.cs.OnBtnSearch();
			Destroy(this.gameObject);
		}));
		btnAll.onClick.Add (new EventDelegate (OnBtnAll));
		btnAllNot.onClick.Add (new EventDelegate (OnBtnAllNot));
		togMatchDesc.onChange.Add (new EventDelegate (OnTogMatchDesc));
        // Name matching has no off switch; this button only shows a message.
        btnMatchName.onClick.Add(new EventDelegate(delegate {
            DlgMsg.Show("匹配名称不可取消");
        }));
		GameObject resTypeItem = Resources.Load ("dlg/prefab/ItemMarketSearchOptItem") as GameObject;
		for (int i = 0; i < ItemInfo.subTypes.Count; ++i) {
			GameObject newItem = GameObject.Instantiate (resTypeItem, listTypes.transform);
			newItem.transform.localPosition = new Vector3 (0, -52 * listTypes.transform.childCount);
			newItem.GetComponent<ItemMarketSearchOptItem> ().SetData (ItemInfo.subTypes[i]);
			// Rows are named by their index in subTypes.
			newItem.name = i.ToString ();
		}

		listTypes.ResetPosition ();
	}
	void OnTogMatchDesc(){
		// Written to a static, so the choice stays in effect for later searches after this popup
		// closes.
		DlgItemMarketSearch.matchDesc = UIToggle.current.value;
	}
	void OnBtnAll(){
		for (int i = 0; i < listTypes.transform.childCount; ++i) {
			listTypes.transform.GetChild (i).GetComponent<ItemMarketSearchOptItem> ().tog.value = true;
		}
	}
	void OnBtnAllNot(){
		for (int i = 0; i < listTypes.transform.childCount; ++i) {
			listTypes.transform.GetChild (i).GetComponent<ItemMarketSearchOptItem> ().tog.value = false;
		}
	}

	void	Update(){
	}

	static public void Show()
	{
		GameObject newDlg = DlgUtil.ShowDlg ("Dlg/DlgItemMarketSearchOpt");
	}
}
