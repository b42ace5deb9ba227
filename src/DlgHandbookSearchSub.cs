/*
 * Lists the options of one search criterion and reports the tapped option back to the open search
 * dialog. Show creates the dialog and sets myIdx. Start then reads myIdx, so SetSearchSub has to
 * run before Start.
 */
using UnityEngine;

public class DlgHandbookSearchSub : MonoBehaviour
{
    public UILabel labTitle;
    public UIButton btnBack;
    public UIScrollView listView;

    int myIdx;
	// Use this for initialization
	void Start () {

        labTitle.text = DlgHandbookSearch.searchTitle[myIdx];


        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        GameObject goPrefab = Resources.Load("Dlg/prefab/handbookSearchItemSub") as GameObject;
        string[] strs = DlgHandbookSearch.cs.GetSearchOpts(myIdx);
        // Rows are 100 units apart from y=518, and the first null or empty option ends the list.
        for(int i=0; i<strs.Length; i++)
        {
            if(string.IsNullOrEmpty(strs[i]))
            {
                break;
            }
            GameObject go = UnityEngine.Object.Instantiate(goPrefab);
            go.transform.parent = listView.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(100, 518 - i * 100, 0);
            var script = go.GetComponent<HandbookSearchItemSub>();
            script.SetSearchItemOpts(this, myIdx, i);
        }

	}

    /// <summary>
    /// Passes the choice to the search dialog through its static reference, which refreshes that
    /// dialog's rows, then closes this one.
    /// </summary>
    public void OnTapSubItem(int idxSub)
    {
        DlgHandbookSearch.cs.SetSearchOpt(myIdx, idxSub);

        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnBtnBack()
    { 
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void SetSearchSub(int idx)
    {
        myIdx = idx;
    }

    public static void Show(int idx)
    {
        GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgHandbookSearchSub");
        var script = goDlg.GetComponent<DlgHandbookSearchSub>();
        script.SetSearchSub(idx);
    }
}
