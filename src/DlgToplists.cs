/*
 * Lists the available leaderboards and opens the one the player picks. Start asks the server for
 * LoadToplists, sending the platform and game version. The lists array taken in OnToplists feeds
 * RefreshList, which rebuilds the rows. Tapping a row sends ShowToplist with that board's name.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using DaldeDor;

public class DlgToplists : MonitorBase {
    public UIButton btnBack;
    public UIScrollView listView;

    // Use this for initialization
    void Start () {
        btnBack.onClick.Add(new EventDelegate(()=>{
            Destroy(gameObject);
        }));

        MonitorEvent("Toplists");

        JsonData json = new JsonData();
        json["os"] = ResMgr.cs.os;
        json["ver"] = ResMgr.ver_game;
        WorldProxy.instance.SendDataToServer("LoadToplists", json);
    }

    void OnToplists(WorldEvent oneEvent)
    {
        JsonData json = oneEvent.GetJsonData("lists");
        // A payload that isn't an array is ignored, which leaves the current rows in place.
        if (json.IsArray)
        {
            StartCoroutine(RefreshList(json));
        }
    }

    IEnumerator RefreshList(JsonData json)
    {
        NGUITools.DestroyChildren(listView.transform);
        // Waits one frame so the destroyed children are gone before childCount is used to position
        // the new rows.
        yield return null;
        for (int i = 0; i < json.Count; ++i)
        {
            JsonData jsonItem = json[i];
            Toplists_item itemCS = Toplists_item.Create(listView.transform, (string)jsonItem["tname"], (string)jsonItem["title"], (string)jsonItem["bg"]);
            itemCS.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
            // Each new row slides in over 0.2 s to y = 590 - 214 × childCount, where childCount
            // already includes the new row. The first row lands at 376 and the second at 162.
            TweenPosition.Begin(itemCS.gameObject, 0.2f, new Vector3(0, 590 - 214 * listView.transform.childCount));
            yield return null;
        }
    }

    void OnTap()
    {
        WorldProxy.instance.SendDataToServer("ShowToplist", "tname", UIButton.current.GetComponent<Toplists_item>().myToplist);
    }

    // Update is called once per frame
    void Update () {
		
	}

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/dlgtoplists");
    }
}
