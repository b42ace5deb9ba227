/*
 * Shows a list of lines one at a time, advancing on each tap of the background. The arrow is
 * visible while more lines remain. A tap past the last line closes the dialog. Show must assign a
 * non-empty list before Start reads entry 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgClothShop_Talk : MonoBehaviour {
    public UILabel labTalkContent;
    public UIButton btnBg;

    public GameObject goArrow;

    int curIdx;
    List<string> listTalk;

    void Start() {
        btnBg.onClick.Add(new EventDelegate(OnTap));

        curIdx = 0;
        labTalkContent.text = listTalk[curIdx];
        goArrow.SetActive(curIdx < listTalk.Count - 1);
    }

    void OnTap() {
        curIdx++;
        if (curIdx >= listTalk.Count) {
            Destroy(gameObject);
            return;
        }

        labTalkContent.text = listTalk[curIdx];
        goArrow.SetActive(curIdx < listTalk.Count - 1);
    }

    void Update() {

    }

    public static void Show(List<string> talkContent) {
        GameObject dlgObj = DlgUtil.ShowDlg("Dlg/DlgClothShop_Talk");
        var dlg = dlgObj.GetComponent<DlgClothShop_Talk>();
        dlg.listTalk = talkContent;
    }
}
