/*
 * Builds a scrolling list of arenas for one of three modes, one item per frame, and scrolls to the
 * arena the player is in. Show sets the mode after creation. The coroutine started in Start picks
 * the player's arena for that mode, adds matching arena entries, and then shifts the list so the
 * current one is in view.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpRule : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView listView;
    /// <summary>
    /// Selects the mode's arena block and the matching player arena field. It can be 0, 1 or 2.
    /// </summary>
    int mode = 0;
    // Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(this, "OnBtnBack"));
        StartCoroutine(BuildList());
    }
    void OnBtnBack()
    {
        Destroy(gameObject);
    }
    IEnumerator BuildList()
    {
        GameObject prefab = Resources.Load("Dlg/DlgPvpRule_Item") as GameObject;
        ArenaInfo curArena = WorldProxy.instance.mainRole.pvpData.arenaInfo;
        if (mode == 1)
            curArena = WorldProxy.instance.mainRole.pvpData.arenaInfo1;
        else if (mode == 2)
            curArena = WorldProxy.instance.mainRole.pvpData.arenaInfo2;
        
        GameObject curItem = null;
        float curArenaY = 0;
        // Waits one frame before building the list.
        yield return null;
        foreach (ArenaInfo info in InfoMgr<ArenaInfo>.table.Values)
        {
            // Keeps ids strictly between mode*20 and mode*20+20. For example, mode 1 keeps ids 21
            // to 39.
            if (info.id > mode*20 && info.id < mode * 20 + 20)
            {
                GameObject item = Instantiate(prefab) as GameObject;
                item.transform.parent = listView.transform;
                item.transform.localScale = Vector3.one;
                // childCount already includes the new item. The first item sits at y = 200, the
                // second at -600, and so on.
                item.transform.localPosition = new Vector3(0, 1000 - listView.transform.childCount * 800);
                item.GetComponent<DlgPvpRule_Item>().SetArena(info, mode);
                // Compares by reference against the player's arena. If nothing matches, curArenaY
                // stays 0 and no scroll is applied.
                if (curArena == info)
                {
                    curArenaY = 1000 - listView.transform.childCount * 800;
                    curItem = item;
                }
                yield return null;
            }
        }
        // Moving the list by -curArenaY and the clip offset by +curArenaY together keep the
        // panel's visible area on the current arena's item.
        listView.transform.localPosition = new Vector3(0, -curArenaY);
        listView.panel.clipOffset = new Vector2(0, curArenaY);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Show(int mode)
    {
        GameObject o = DlgUtil.ShowDlg("Dlg/DlgPvpRule", true);
        o.GetComponent<DlgPvpRule>().mode = mode;
    }
}
