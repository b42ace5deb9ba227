/*
 * Builds a scrolling news list from the "news" array in the JSON passed to InitDlg. Tapping a row
 * shows that entry's "tips" text; the OK button closes the dialog.
 */
using UnityEngine;

using DaldeDor;
using LitJson;

public class DlgActivityNews : MonoBehaviour 
{
    public UIButton btnOK;
    public UIScrollView list;
    JsonData news;

	// Use this for initialization
	void Start () {
        btnOK.onClick.Add(new EventDelegate(delegate()
        {
            Destroy(this.gameObject);
        }));
	}

    void InitDlg(JsonData json) 
    {
        GameObject _orgItem=Resources.Load("Dlg/DlgActivityNews_Item") as GameObject;
        // Kept in a field because OnTapItem looks entries up again by index.
        news = json["news"];
        for (int i = 0; i < news.Count; i++) 
        {
            GameObject itemDlg = GameObject.Instantiate(_orgItem) as GameObject;
            itemDlg.transform.parent=list.transform;
            itemDlg.transform.localScale=Vector3.one;
            // Rows stack downward 64 units apart: row 0 at 0, row 2 at -128.
            itemDlg.transform.localPosition = new Vector3(0, -i * 64);
            itemDlg.transform.Find("labName").GetComponent<UILabel>().text=(string)news[i]["name"];
            itemDlg.transform.Find("labTime").GetComponent<UILabel>().text=(string)news[i]["time"];
            // The index stored as the object name is how OnTapItem finds the matching news entry.
            itemDlg.name=i.ToString();
            itemDlg.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapItem));
        }
        list.ResetPosition();
    }
    void OnTapItem() 
    {
        int bid = System.Convert.ToInt32(UIButton.current.name);
        DlgTips.Show((string)news[bid]["tips"]);
    }


	// Update is called once per frame
	void Update () {
	
	}
}
