/*
 * Blacklist dialog. It fills a scroll list from the main role's blacklist table, one entry per
 * frame. It also refreshes a count label every second until the dialog is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DaldeDor;

public class DlgBlacklist : MonoBehaviour
{
    public UIScrollView list;
    public UIButton btnBack;
    public UILabel labCnt;

    // Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        StartCoroutine(BuildList());
        // InvokeRepeating calls by method name, so renaming RefreshCnt breaks the counter. The
        // first update comes 0.1 s after Start.
        InvokeRepeating("RefreshCnt", 0.1f, 1f);
    }

    private void RefreshCnt() {
        // Shows entries as a fraction of the ConstVal "max_blacklist" value, e.g. "12/200".
        labCnt.text = WorldProxy.instance.mainRole.blacklist.table.Count.ToString() + "/" + ConstVal.GetVal("max_blacklist", 200);
    }

    IEnumerator BuildList() {
        // The first frame passes before any items are created. Each later entry adds one frame,
        // spreading the cost of long lists.
        yield return null;

        foreach (BlackList one in WorldProxy.instance.mainRole.blacklist.table.Values) {
            BlacklistItem.Create(list, one);
            yield return null;
        }
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgBlacklist");
    }
}
