/*
 * Lets the player pick a berry to plant. Show collects inventory items with a positive count that
 * are berries. If there are none, it shows a message. If there is exactly one, it sends PlantAt
 * right away with no dialog. If there are several, it opens this dialog with one option per berry.
 * Choosing an option sends PlantAt with that item id and closes the dialog, and tapping the
 * background just closes it.
 */
using UnityEngine;
using DaldeDor;
using System.Collections.Generic;

public class DlgPlant : MonoBehaviour {

    public UIScrollView listView;

    public UIButton btnBg;

	// Use this for initialization
	void Start () {
        // Paired with the Pop in OnDestroy, so the entry lasts exactly as long as the dialog.
        KeyInputMgr.Push(this);

        btnBg.onClick.Add(new EventDelegate(this.OnBtnBg));
    }
	
    private void OnDestroy()
    {
        KeyInputMgr.Pop(this);
    }

    // Update is called once per frame
    void Update () {
	
	}

    void OnBtnBg()
    {
        GameObject.Destroy(gameObject);
    }

    void OnTapOpt(TalkOption opt)
    {
        WorldProxy.instance.SendDataToServer("PlantAt", "what", opt.opt_id);
        GameObject.Destroy(gameObject);
    }

    void ShowOptions(List<ItemData> listItems)
    {
        GameObject goOptPrefab = Resources.Load("prefab/NpcTalkOpt") as GameObject;

        // Width starts at a floor of 120 and grows to the widest option. The second loop applies
        // it to every option so they all match.
        int maxWidth = 120;

        List<GameObject> optList = new List<GameObject>();

        foreach(var itemData in listItems)
        {
            GameObject goOpt = GameObject.Instantiate(goOptPrefab);
            goOpt.transform.parent = listView.transform;
            goOpt.transform.localScale = Vector3.one;
            // Each option is placed 70 units above the one before it.
            goOpt.transform.localPosition = new Vector3(0, optList.Count * 70, 0);
            TalkOption opt = new TalkOption();
            // opt_id carries the item id back to OnTapOpt, which sends it to the server.
            opt.opt_id = itemData.id;
            opt.icon = itemData.id.ToString();
            opt.label = itemData.info.GetName();
            int w = goOpt.GetComponent<NpcTalkOpt>().SetOpt(opt, OnTapOpt);
            if (w > maxWidth)
            {
                maxWidth = w;
            }
            optList.Add(goOpt);
        }

        foreach (var go in optList)
        {
            go.GetComponent<NpcTalkOpt>().SetWidth(maxWidth);
        }
        listView.ResetPosition();
    }

    public static void Show()
    {
        List<ItemData> listBerry = new List<ItemData>();
        ItemMgr mgr = WorldProxy.instance.mainRole.itemMgr;
        foreach (var itemData in mgr.table.Values)
        {
            if (itemData.cnt > 0 && itemData.info.IsBerry())
            {
                listBerry.Add(itemData);
            }
        }
        if (listBerry.Count == 0)
        {
            DlgMsg.Show(StrInfo.GetVal("没有可以用于种植的树果。"), 5);
        }
        else
        {
            if (listBerry.Count == 1)
            {
                WorldProxy.instance.SendDataToServer("PlantAt", "what", listBerry[0].id);
            }
            else
            {
                //弹出小对话框，退出按钮、树果图标。
                GameObject obj = DlgUtil.ShowDlg("Dlg/DlgPlant", true);
                obj.GetComponent<DlgPlant>().ShowOptions(listBerry);
            }
        }
    }
}
