/*
 * Builds a grid of the role's cookie entries, five per row, adding one row per frame. Entries
 * whose id or dt is 0 are skipped. The count label then shows how many were placed against the
 * size of the full cookie table. A static reference ensures that a second instance destroys itself
 * in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgCookies : MonoBehaviour
{
    public UILabel			labCnt;
	public UIButton			btnClose;
    public UIScrollView		listView;

    /// <summary>
    /// Registered instance; OnBtnClose clears it when this instance is the registered one.
    /// </summary>
    static DlgCookies		cs;
	int						cntPerLine = 5;

	void Start() {
        if (cs != null) {
            Destroy(gameObject);
            return;
        }
		cs = this;

		btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        labCnt.text = string.Empty;
        StartCoroutine(BuildList());
	}

    void OnBtnClose() {
        if (cs == this) {
            cs = null;
        }
        Destroy(gameObject);
    }

    IEnumerator BuildList() {
        int idx = 0;
		var it = WorldProxy.instance.mainRole.cookieMgr.table.Values.GetEnumerator();
		while (it.MoveNext()) {
			var one = it.Current;
            if (one.id == 0 || one.dt == 0) {
                continue;
            }

            var item = DlgCookiesItem.Create(listView.transform, one.id, one.dt);
            // Column is idx mod 5 and row is idx / 5. For idx 7 that is column 2 and row 1, so x
            // is -270+260 = -10 and y is 450-160 = 290.
            item.transform.localPosition = new Vector3(-270 + 130 * (idx % cntPerLine), 450 - 160 * (idx / cntPerLine), 0);
            ++idx;
            // Yields after every fifth placed item, so each frame adds at most one full row.
            if (idx % cntPerLine == 0) {
                yield return null;
            }
		}

        labCnt.text = StrInfo.Format("{0}/{1}", idx, InfoMgr<CookieInfo>.table.Count);
        listView.ResetPosition();
    }

    void Update() {
    }
}
