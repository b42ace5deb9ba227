/*
 * One criterion row of DlgHandbookSearch. SetSearchItem stores the index and shows its title and
 * current value from DlgHandbookSearch; a tap reports the index back to the parent dialog.
 */
using UnityEngine;

public class HandbookSearchItem : MonoBehaviour
{
	public UILabel labSearchTitle;
	public UILabel labSelVal;
	public UISprite sprAttr;
	public UILabel labAttr;

	int myIdx;

	DlgHandbookSearch dlgParent;

	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBtnTap));
	}

	void OnBtnTap()
	{
		dlgParent.OnTapSearchItem(myIdx);
	}

	public void SetSearchItem(DlgHandbookSearch dlg, int idx)
	{
		dlgParent = dlg;
		myIdx = idx;
		labSearchTitle.text = DlgHandbookSearch.searchTitle[myIdx];
		labSelVal.text = DlgHandbookSearch.cs.GetSearchOptsCurVal(myIdx);
		// The attribute sprite is always hidden for these rows.
		sprAttr.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
