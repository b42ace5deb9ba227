/*
 * One option of a search criterion. SetSearchItemOpts shows option idx of criterion itemIdx, read
 * from DlgHandbookSearch.cs, and a tap reports idx to the parent DlgHandbookSearchSub.
 */
using UnityEngine;

public class HandbookSearchItemSub : MonoBehaviour
{
	public UILabel labOpt;
	public UISprite sprAttr;
	public UILabel labAttr;
	
	DlgHandbookSearchSub dlgParent;
	int myIdx;

	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapOpt));
	}
	
	void OnTapOpt()
	{
		dlgParent.OnTapSubItem(myIdx);
	}

	public void SetSearchItemOpts(DlgHandbookSearchSub dlg, int itemIdx, int idx)
	{
		dlgParent = dlg;
		myIdx = idx;
		string[] opts = DlgHandbookSearch.cs.GetSearchOpts(itemIdx);
		// idx must lie within the option array for itemIdx.
		labOpt.text = opts[idx];
		sprAttr.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
