/*
 * Shows one score leaderboard as a scrolling list and lets the local player wear or take off an
 * honor icon earned by a top-three place. InitDlg parses the board's JSON into toplist, tname, bg
 * and honorId, and it has to run before Start, because Start builds one row per score entry from
 * toplist. Tapping a top-three row opens a confirmation, and confirming sends a WantSetHonor
 * request. Boards named Pvp1 and Pvp2 are also kept in static fields, so the crown helpers can
 * check top-three membership after the dialog is closed.
 */
using UnityEngine;
using System;
using LitJson;
using DaldeDor;

public class DlgToplist : MonoBehaviour {
    public UIButton btnClose;
    public UIScrollView list;
    public Toplists_item title;
    private string tname = string.Empty;
    private string bg = string.Empty;
    private ScoreToplist toplist;
    private int honorId = 0;  // 前3名的荣誉图标 name：h + honorId,连续的3个资源

    /// <summary>
    /// These hold the last loaded Pvp1 and Pvp2 boards. Each stays null until a dialog with that
    /// tname has been initialized, and each later load of the same board overwrites it.
    /// </summary>
    public static ScoreToplist toplistPvp1;
    public static ScoreToplist toplistPvp2;

    // Use this for initialization
    void Start () {
        btnClose.onClick.Add(new EventDelegate(() => {
            Destroy(gameObject);
        }));
        title.SetData(tname, toplist.toplistName, bg);

        GameObject itemprefab = Resources.Load("dlg/scoretoplistitem") as GameObject;
        // Rows stack downward from y 0. The first two rows step 120 units and later rows step 100,
        // so rows 1 to 4 sit at 0, -120, -240 and -340.
        int x = 0;
        for (int i = 0; i < toplist.listScore.Count; ++i) {
            GameObject item = Instantiate(itemprefab, list.transform);
            item.transform.localPosition = new Vector3(0, x);
            if (i < 2)
            {
                x -= 120;
            }
            else
            {
                x -= 100;
            }
            ScoreToplistItem cs = item.GetComponent<ScoreToplistItem>();
            cs.SetData(i+1, toplist.listScore[i], tname);
            // The icon is shown for ranks 1 to 3 even when honorId is 0. Only a positive honorId
            // assigns the sprite and makes the row tappable; for example, honorId 5 gives h5, h6
            // and h7.
            cs.sprHonor.enabled = i < 3;
            if (i < 3 && honorId > 0)
            {
                cs.sprHonor.atlas = ResMgr.atlasNameTag;
                cs.sprHonor.spriteName = "h" + (honorId + i).ToString();
                cs.sprHonor.MakePixelPerfect();
                cs.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapItem));
            }
        }
        list.ResetPosition();
    }

    void OnTapItem()
    {
        ScoreToplistItem item = UIButton.current.GetComponent<ScoreToplistItem>();
        // Only the player's own row in the top three reacts to a tap. myRank is 1-based because
        // Start passes i+1.
        if (item.myRank <=3 && WorldProxy.instance.mainRole.id.serial == item.myScore.uid && honorId > 0)
        {
            string confirmmsg = StrInfo.GetVal("想要佩戴此荣誉吗？");
            // If the currently worn Honor equals this row's icon id (honorId + rank - 1), the
            // prompt offers removal instead of wearing.
            if (WorldProxy.instance.mainRole.propMgr.GetPropInt("Honor") == honorId + item.myRank - 1)
            {
                confirmmsg = StrInfo.GetVal("想要取消佩戴此荣誉吗？");
            }
            DlgConfirm.Show(confirmmsg, OnConfirmSetHonor, item);
        }
    }

    void OnConfirmSetHonor(object obj, int resp)
    {
        // A resp of 0 is treated as the confirming answer. The server gets the rank, the board
        // name and the base honorId, not the computed icon id.
        if (resp == 0)
        {
            ScoreToplistItem item = obj as ScoreToplistItem;
            JsonData json = new JsonData();
            json["myRank"] = item.myRank;
            json["tname"] = tname;
            json["honor"] = honorId;
            WorldProxy.instance.SendDataToServer("WantSetHonor", json);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    void InitDlg(JsonData json)
    {
        toplist = new ScoreToplist();
        toplist.FromJsonData(json);
        
        if (json.Keys.Contains("tname"))
        {
            tname = (string)json["tname"];
        }
        if (json.Keys.Contains("bg"))
        {
            bg = (string)json["bg"];
        }
        if (json.Keys.Contains("honor"))
        {
            honorId = (int)json["honor"];
        }
        if (tname == "Pvp1")
        {
            toplistPvp1 = toplist;
        }
        if (tname == "Pvp2")
        {
            toplistPvp2 = toplist;
        }
    }

    public static bool RoleInPvp1Top3(int roleId)
    {
        if (toplistPvp1 != null)
        {
            // The loop scans at most the first three entries, so a board with fewer than three
            // entries is handled. A null board returns false.
            for (int i = 0; i < 3 && i < toplistPvp1.listScore.Count; ++i)
            {
                if (toplistPvp1.listScore[i].uid == roleId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool RoleInPvp2Top3(int roleId)
    {
        if (toplistPvp2 != null)
        {
            for (int i = 0; i < 3 && i < toplistPvp2.listScore.Count; ++i)
            {
                if (toplistPvp2.listScore[i].uid == roleId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static string GetCrownOU(int uid, int cup)
    {
        string res = string.Empty;
        int maxLevel = PvpCrownInfo.GetOu(cup);
        // The crown level from PvpCrownInfo is capped at 19 and zero-padded to two digits, so 7
        // becomes ou07 and 25 becomes ou19. A level of zero or less returns an empty string.
        if (maxLevel > 19)
        {
            maxLevel = 19;
        }
        if (maxLevel > 0)
        {
            res = "ou" + maxLevel.ToString("D2");
        }
        if (maxLevel == 19 && RoleInPvp1Top3(uid))
        {
            res = "ou19";
        }
        return res;
    }

    /// <summary>
    /// Works like GetCrownOU, but uses PvpCrownInfo.GetAg, the ag prefix and the Pvp2 board.
    /// </summary>
    public static string GetCrownAG(int uid, int cup)
    {
        string res = string.Empty;
        int maxLevel = PvpCrownInfo.GetAg(cup);
        if (maxLevel > 19)
        {
            maxLevel = 19;
        }
        if (maxLevel > 0)
        {
            res = "ag" + maxLevel.ToString("D2");
        }
        if (maxLevel == 19 && RoleInPvp2Top3(uid))
        {
            res = "ag19";
        }
        return res;
    }
}
