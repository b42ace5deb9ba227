/*
 * Fills a scroll view with one button per item sub-type, labelled from the string table and
 * stacked 100 units apart. Each button's name holds its index, which OnTap parses back to look up
 * and log the sub-type.
 */
using DaldeDor;
using UnityEngine;

public class DlgItemMarketTypes : MonoBehaviour
{
    public UIScrollView listView;
    public UIButton btnSearch;

    void Start()
    {
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
        GameObject prefab = Resources.Load("dlg/prefab/DlgItemMarketTypesItem") as GameObject;
        for (int i = 0; i < ItemInfo.subTypes.Count; i++)
        {
            GameObject go = GameObject.Instantiate(prefab, listView.transform) as GameObject;
            go.transform.localPosition = new Vector3(0, -100 * listView.transform.childCount);
            go.GetComponentInChildren<UILabel>().text = StrInfo.GetVal(ItemInfo.subTypes[i]);
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
            // OnTap reads this index back through UIButton.current.
            go.name = i.ToString();
        }
        listView.ResetPosition();
    }

    void OnTap()
    {
        int idx = System.Convert.ToInt32(UIButton.current.name);
        Debug.Log("Tap:" + ItemInfo.subTypes[idx]);
    }

    void OnBtnSearch()
    {
    }

	void Update()
	{
	}
}
