/*
 * Shows the detail dialog for one arena: its name, battle points, a score for each reward box and
 * a grid of the cookies it unlocks. Show creates the dialog and hands it the arena. Start then
 * fills every widget from that arena, so the arena must be set before Start runs.
 */
using System.IO;

using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpArenaDetail : MonoBehaviour
{
    public UILabel labName;
    public UILabel[] labCnt;
    public UILabel labBp;
    public GameObject box7;
    public UIButton btnClose;
    public UIScrollView listView;
    public GameObject goUnlock;
    /// <summary>
    /// Assigned only by Show, right after the dialog is created. Start reads it without a null
    /// check.
    /// </summary>
    ArenaInfo myArena;
    // Use this for initialization
    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(this, "OnBtnClose"));
        // box7 appears only for arena 5. goUnlock appears only for arenas below 5, so arena 5
        // shows the box and hides the unlock section.
        box7.SetActive(myArena.arena == 5);
        labName.text = myArena.GetName();
        goUnlock.SetActive(myArena.arena < 5);
        labBp.text = myArena.bp.ToString();
        for (int i = 0; i < labCnt.Length; i++)
        {
            // A boxId of 0 or less marks an empty slot, and its label is cleared. boxId needs at
            // least as many entries as labCnt.
            if (myArena.boxId[i] > 0)
            {
                PvpBoxInfo box = PvpBoxInfo.GetInfo(myArena.boxId[i]);
                labCnt[i].text = box.bp.ToString();
            }
            else
                labCnt[i].text = string.Empty;
        }
        GameObject prefab = Resources.Load(string.Empty) as GameObject;
        for (int i = 0; i < myArena.unlockCookies.Count; i++)
        {
            CookieInfo ci = myArena.unlockCookies[i];
            TieZhiInBox item = TieZhiInBox.Create(listView.transform, ci.id, 0);
            // Lays icons out in 6 columns spaced 100 apart. For example, i = 7 gives column 1 and
            // row 1, so the icon sits at (-150, 0).
            item.transform.localPosition = new Vector3(-250 + 100 * (i % 6), 100 - 100 * (i / 6));
            item.sprFrame.width = 100;
            item.sprFrame.height = 100;
            item.sprTieZhi.width = 80;
            item.sprTieZhi.height = 80;
        }
    }
    void OnBtnClose()
    {
        Destroy(gameObject);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Show(ArenaInfo arenaInfo)
    {
        GameObject o = DlgUtil.ShowDlg("Dlg/DlgPvpArenaDetail", true);
        o.GetComponent<DlgPvpArenaDetail>().myArena = arenaInfo;
    }
}
