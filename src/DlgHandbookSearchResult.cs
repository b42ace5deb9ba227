/*
 * Shows a list of search results, one row per pet, and gives each row the full list as well. Show
 * creates the dialog and passes the list to SetResult, which starts BuildList. Rows are spaced 132
 * units apart from y=488 and are built ten per frame after one frame's wait, so 25 results take
 * three batches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgHandbookSearchResult : MonoBehaviour
{
    public UIButton btnBack;
    public UIButton btnSearch;
    public UILabel labTitle;
    public UIScrollView listView;

    List<PetInfo> listRes;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    /// <summary>
    /// Closes the dialog without the close sound that the back button plays.
    /// </summary>
    void OnBtnSearch()
    {
        Destroy(gameObject);
    }

    void SetResult(List<PetInfo> res)
    {
        listRes = res;
        StartCoroutine(BuildList());
    }

    IEnumerator BuildList()
    {
        yield return null;

        GameObject goPrefab = Resources.Load("dlg/prefab/handbookSearchResultItem") as GameObject;
        int i = 0;
        foreach (PetInfo pet in listRes)
        {
            GameObject go = UnityEngine.Object.Instantiate(goPrefab);
            go.transform.parent = listView.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(120, 488 - i * 132, 0);

            var script = go.GetComponent<HandbookSearchResultItem>();
            script.SetItem(pet, listRes);

            i++;
            if(i % 10 == 0)
            {
                yield return null;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public static void Show(List<PetInfo> searchRes)
    {
        GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgHandbookSearchResult");
        var script = goDlg.GetComponent<DlgHandbookSearchResult>();
        script.SetResult(searchRes);
    }
}
