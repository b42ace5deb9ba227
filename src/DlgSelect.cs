/*
 * Single-choice picker. Show creates it, and SetData builds one row per option, each reporting its
 * index to OnTapOpt, which records the current choice and shows its text. OK closes and passes the
 * current index to the callback; Cancel closes without calling it.
 */
using System;
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgSelect : MonoBehaviour
{
    public UILabel labTitle;
    public UIScrollView listView;
    public UIButton btnOK;
    public UIButton btnCancel;
    public UILabel labCur;

    int curId;

    DelegateIntParam callback;

    string[] myOpts;

    // Use this for initialization
    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(() =>
        {
            Destroy(gameObject);
        }));

        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
    }

    void OnBtnOK()
    {
        // Destroy takes effect at the end of the frame, so the callback still runs on this object.
        Destroy(gameObject);
        callback(curId);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTapOpt(int opt)
    {
        curId = opt;
        labCur.text = myOpts[curId];
    }

    void SetData(String title, String[] opts, DelegateIntParam func, int defSel)
    {
        labTitle.text = title;
        myOpts = opts;
        callback = func;
        GameObject itemPrefab = Resources.Load("dlg/prefab/dlgselect_item") as GameObject;
        for (int i = 0; i < opts.Length; ++i)
        {
            GameObject go = Instantiate(itemPrefab, listView.transform);
            // Rows stack 52 units apart; starting from an empty list the first row lands at -52.
            go.transform.localPosition = new Vector3(0, -52 * listView.transform.childCount);
            go.GetComponent<DlgSelect_Item>().SetData(i, myOpts[i], OnTapOpt);

        }
        listView.ResetPosition();

        // The default is applied as if it were tapped; defSel has to be a valid index into opts,
        // since it indexes the array.
        OnTapOpt(defSel);
    }

    public static void Show(string title, string[] opts, DelegateIntParam func, int defSel = 0)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgSelect");
        go.GetComponent<DlgSelect>().SetData(title, opts, func, defSel);

    }


}
