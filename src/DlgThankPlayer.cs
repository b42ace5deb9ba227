/*
 * Asks the server for the thank list with the current timestamp and watches for the "ThankList"
 * event. OnThankList then builds the list from the event's "list" field, one row per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;


public class DlgThankPlayer : MonitorBase {
    public UIScrollView listPlayer;
    public UILabel labThankList;
    public UIButton btnBack;

	void Start() {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        WorldProxy.instance.SendDataToServer("ThankList", "t", Timer.TimestampNow());

        MonitorEvent("ThankList");
    }

    void OnThankList(WorldEvent oneEvent) {
        StartCoroutine(BuildList(oneEvent.GetJsonData("list")));
    }

    /// <summary>
    /// A string is split on CR and LF with empty lines dropped, so "a\r\nb" yields two rows. A
    /// non-string value produces no rows.
    /// </summary>
    IEnumerator BuildList(LitJson.JsonData json) {
        string[] names = null;
        if (json.IsString) {
            names = ((string)json).Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
        yield return null;

        for (int i = 0; names != null && i < names.Length; i++) {
            ThankPlayerItem.Create(listPlayer.transform, names[i]);
            yield return null;
        }
    }

    void OnBtnBack() {
        Object.Destroy(gameObject);
    }

    void Update() {
    }

    public static void Show() {
        DlgUtil.ShowDlg("Dlg/DlgThankPlayer");
    }
}
