/*
 * Chooses the tool sent with the "Fish" request. Start makes one button per consecutive item id
 * starting at 231003 and shows only those for ids the player owns. With none owned it shows a
 * message and closes; with exactly one it sends that id at once and closes; with several it waits
 * for a tap.
 */
using LitJson;
using System;
using UnityEngine;
using DaldeDor;

public class DlgSelectFishTool : MonoBehaviour
{
    public UIButton[] buttons;
    public UIButton btnClose;
    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        int cnt = 0;
        int id = 0;

        for (int i = 0; i < buttons.Length; ++i)
        {
            // Button i stands for item 231003 + i, so the order of buttons fixes the id mapping.
            int itmId = 231003 + i;
            if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(itmId) > 0)
            {
                // id keeps the last owned id, which is the one sent when exactly one is owned.
                id = itmId;
                buttons[i].gameObject.SetActive(true);
                ++cnt;
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
            // The id is stored in the object name; OnSelTool reads its first six characters back,
            // which matches these six-digit ids.
            buttons[i].gameObject.name = itmId.ToString() + "fish";
            buttons[i].GetComponentInChildren<UILabel>().text = ItemInfo.GetInfo(itmId).GetName();
            buttons[i].onClick.Add(new EventDelegate(OnSelTool));
        }

        if (cnt == 0)
        {
            DlgMsg.Show("需要钓竿！", 3);
            Destroy(gameObject);
        }
        else if (cnt == 1)
        {

            if (Application.isEditor)
            {
                Debug.Log("sel tool=" + id);
            }
            WorldProxy.instance.SendDataToServer("Fish", "tool", id);
            Destroy(gameObject);
        }
        else
        {

        }

    }

    void OnBtnClose()
    {
        Destroy(gameObject);
    }

    void OnSelTool()
    {
        int itmId = Convert.ToInt32(UIButton.current.name.Substring(0, 6));
        if (Application.isEditor)
        {
            Debug.Log("sel tool=" + itmId);
        }

        WorldProxy.instance.SendDataToServer("Fish", "tool", itmId);
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSelectFishTool");
    }
}
