/*
 * Dialog for reordering sort priorities. Show hands it a list of option indices and their titles,
 * and each row is a DlgMarketSort_Item whose GameObject is named after its index. Up and Down swap
 * the selected row with its neighbour in listGo and animate both rows. OK rebuilds listInt from
 * the row names in listGo order, writing into the caller's list before invoking the callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DaldeDor;

public class DlgMarketSort : MonoBehaviour
{
    public UILabel labTitle;
    public UIScrollView listView;
    private string[] arr;

    public UIButton btnOK;
    public UIButton btnDefault;
    public UIButton btnUp;
    public UIButton btnDown;

    private List<GameObject> listGo = new List<GameObject>();
    private GameObject curItem = null;
    private List<int> listInt;

    void Start()
    {
        labTitle.text = "排序优先度";

        btnDefault.onClick.Add(new EventDelegate(OnBtnDefault));
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnUp.onClick.Add(new EventDelegate(OnBtnUp));
        btnDown.onClick.Add(new EventDelegate(OnBtnDown));
        RefreshList();
    }

    void RefreshList()
    {
        NGUITools.DestroyChildren(listView.transform);
        listGo.Clear();
        GameObject pfItem = Resources.Load("dlg/prefab/dlgmarketsort_item") as GameObject;
        for (int i = 0; i < listInt.Count; ++i)
        {
            int idx = listInt[i];
            GameObject item = Instantiate(pfItem, listView.transform) as GameObject; 
            // Rows are spaced 52 units apart, using the child count after instantiation. In an
            // empty container the first row lands at -52 and the second at -104.
            item.transform.localPosition = new Vector3(0f, -52 * listView.transform.childCount);
            item.GetComponent<DlgMarketSort_Item>().SetData(idx, arr[idx], OnTapItem);
            listGo.Add(item);
        }
        listView.ResetPosition();
    }
    
    void OnTapItem(object obj)
    {
        curItem = obj as GameObject;
    }

    void Update()
    {
    }

    void OnBtnUp()
    {
        if (curItem == null)
        {
            DlgMsg.Show("先选中一个排序项再调整优先级", 3f);
            return;
        }
        // The top row cannot move up, which also keeps i - 1 in range below.
        if (curItem == listGo[0]) return;
        for (int i = 0; i < listGo.Count; ++i)
        {
            if (listGo[i] == curItem)
            {
                GameObject go2 = listGo[i - 1];
                listGo[i - 1] = curItem;
                listGo[i] = go2;
                // Only the on-screen positions are tweened by one row height; OK reads the order
                // of listGo, not the positions.
                TweenPosition.Begin(go2, 0.1f, go2.transform.localPosition + new Vector3(0f, -52f));
                TweenPosition.Begin(curItem, 0.1f, curItem.transform.localPosition + new Vector3(0f, 52f));
                break;
            }
        }
    }

    void OnBtnDown()
    {
        if (curItem == null)
        {
            DlgMsg.Show("先选中一个排序项再调整优先级", 3f);
            return;
        }
        if (curItem == listGo[listGo.Count - 1]) return;
        for (int i = 0; i < listGo.Count; ++i)
        {
            if (listGo[i] == curItem)
            {
                GameObject go2 = listGo[i + 1];
                listGo[i + 1] = curItem;
                listGo[i] = go2;
                TweenPosition.Begin(go2, 0.1f, go2.transform.localPosition + new Vector3(0f, 52f));
                TweenPosition.Begin(curItem, 0.1f, curItem.transform.localPosition + new Vector3(0f, -52f));
                break;
            }
        }
    }

    void OnBtnDefault()
    {
        curItem = null;
        // Sorting ascending restores the indices to 0, 1, 2 order before the rows are rebuilt. The
        // selection is cleared because the old rows are destroyed.
        listInt.Sort(delegate(int left, int right)
        {
            return left - right;
        });
        RefreshList();
    }

    public delegate void CallbackFunc(List<int> list);
    CallbackFunc callback;
    void OnBtnOK()
    {
        for (int i = 0; i < listGo.Count; ++i)
        {
            // DlgMarketSort_Item.SetData set each row's name to its option index.
            int idx = Convert.ToInt32(listGo[i].name);
            // listInt is the same List that was passed to Show, so the caller's list is reordered
            // in place.
            listInt[i] = idx;
        }
        if (callback != null)
        {
            callback(listInt);
        }
        Destroy(gameObject);
    }

    public static void Show(List<int> listInt, string[] arr, CallbackFunc callback)
    {
        GameObject go = DlgUtil.ShowDlg("dlg/dlgmarketsort", true);
        DlgMarketSort msSort = go.GetComponent<DlgMarketSort>();
        msSort.listInt = listInt;
        msSort.arr = arr;
        msSort.callback = callback;
    }
}
