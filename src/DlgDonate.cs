/*
 * Lists the purchasable items for the current platform and shows the player's D balance. BuildList
 * sorts the IapInfo table by idx and adds one item per frame. An entry is shown only if its value
 * for this platform is positive. The balance label is redrawn every second. Tapping an item calls
 * OnTapItem, which sends its id to the server as "OnTapIap". InitDlg can replace the table from
 * the "table" field of its JSON.
 */
using LitJson;
using DaldeDor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DlgDonate : MonoBehaviour {

    public UIButton btnBack;
    public UIScrollView list;
    public UILabel labD;
    JsonData myJson;
	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        StartCoroutine(BuildList());
        labD.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
        InvokeRepeating("RefreshD", 1,1);
    }

    void RefreshD(){
        labD.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
    }

    IEnumerator BuildList()
    {
        // Waiting one frame lets InitDlg's table parse, if any, land before the table is read.
        yield return null;
        GameObject prefab = Resources.Load("Dlg/Prefab/DonateItem") as GameObject;
        List<IapInfo> listIap = new List<IapInfo>(InfoMgr<IapInfo>.table.Values);
        // Subtracting idx values gives an ascending order by idx.
        listIap.Sort((left, right) => {
            return left.idx - right.idx;
        });

        // An unrecognised os leaves this at -1, and then every entry is listed. Otherwise v[osIdx]
        // must be positive.
        int osIdx = -1;

        if (ResMgr.cs.os == "and")
            osIdx = 0;
        else if (ResMgr.cs.os == "ios")
            osIdx = 1;
        else if (ResMgr.cs.os == "web")
            osIdx = 2;

        for (int i = 0; i < listIap.Count; ++i)
        {
            IapInfo info = listIap[i];
            if (osIdx < 0 || info.v[osIdx] > 0)
            {
                GameObject goItem = GameObject.Instantiate(prefab, list.transform);
                goItem.transform.localScale = Vector3.one;
                // With a panel height of 600, the first item lands at 300 + 50 - 100 = 250, and
                // each later one is 100 lower.
                goItem.transform.localPosition = new Vector3(0, list.panel.height / 2 + 50 - list.transform.childCount * 100);
                goItem.GetComponent<DonateItem>().SetItem(this, info);
                yield return null;
            }
        }
    }

    public void OnTapItem(IapInfo iapInfo)
    {
        WorldProxy.instance.SendDataToServer("OnTapIap", "iap", iapInfo.id);
    }

    // Update is called once per frame
    void Update () {
		
	}

    private void InitDlg(JsonData json)
    {
        myJson = json;
        if (myJson != null && myJson.Keys.Contains("table"))
        {
            Debug.Log((string)myJson["table"]);
            InfoMgr<IapInfo>.Parse((string)myJson["table"]);
        }

    }
}
