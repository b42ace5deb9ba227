/*
 * One student row. Create instantiates it under the list, places it below the existing rows and
 * calls SetRoleId. SetRoleId renames the object so DlgStudents can find it, then draws the row
 * from the cached role card. Tapping opens a popup to view the card, add a friend or whisper.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using System.Collections.Generic;

public class DlgStudentsItem : MonoBehaviour {

    public UILabel labName;
    public UILabel labLast;
    public UILabel labBadge;
    public GameObject goLihuiParent;
    public UISprite sprOnline;
    int myRoleId;
    /// <summary>
    /// Created on the first Refresh that finds a card; later refreshes only update it.
    /// </summary>
    RoleLihuiInDlg headIcon;
	// Use this for initialization
	void Start () {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

    void OnTap()
    {
        List<PopupMenuItem> popsitem = new List<PopupMenuItem>();
        PopupMenu.AddMenuItem(popsitem, "查看信息", OnViewCard);
        // The add-friend entry appears only when the role is not already in the friend list.
        if (WorldProxy.instance.mainRole.friendMgr.FindById(myRoleId) == null)
        {
            PopupMenu.AddMenuItem(popsitem, "加为好友", OnAddFriend);
        }
        PopupMenu.AddMenuItem(popsitem, "私聊", OnChatPrivate);

        PopupMenu.Show(gameObject, popsitem);
    }

    void OnViewCard(PopupMenuItem item)
    {
        DlgRoleCard.Show(myRoleId);
    }

    void OnAddFriend(PopupMenuItem item)
    {
        WorldProxy.instance.SendDataToServer("AddFriend", "roleid", myRoleId);
    }

    void OnChatPrivate(PopupMenuItem item)
    {
        StartCoroutine(OpenChatAndWhisperTo(myRoleId));
    }  
  
    /// <summary>
    /// Opens chat, then waits one frame before whispering through DlgChat.cs, which gives the new
    /// chat dialog time to set itself up.
    /// </summary>
    IEnumerator OpenChatAndWhisperTo(int myRoleId)
    {
        DlgChat.Show();
        yield return null;
        DlgChat.cs.WhisperTo(myRoleId);
    }

    public int GetRoleId()
    {
        return myRoleId;
    }
    public void SetRoleId(int uid)
    {
        myRoleId = uid;
        // DlgStudents looks up this name when a RoleCard event arrives.
        gameObject.name = "FriendItem" + myRoleId;
        Refresh();
    }  
    public void Refresh()
    {
        RoleCard roleCard = WorldProxy.instance.GetRoleCard(myRoleId);
        // With no card cached yet, placeholder text stays until a RoleCard event triggers another
        // Refresh.
        if (roleCard == null)
        {
            labName.text = StrInfo.GetVal("加载中……");
            labLast.text = string.Empty;
            sprOnline.gameObject.SetActive(false);
            labBadge.text = string.Empty;
        }
        else
        {
            labName.text = roleCard.id.name;
            // A positive channel counts as online. Otherwise the time since the last visit is
            // shown.
            if (roleCard.channel > 0)
            {
                sprOnline.gameObject.SetActive(true);
                labLast.text = string.Empty;
            }
            else
            {
                sprOnline.gameObject.SetActive(false);
                System.DateTime dt = Timer.ToDateTime(roleCard.last);
                System.TimeSpan sp = System.DateTime.Now - dt;
                // The largest whole unit wins: 1 day 5 hours shows 1 day and 2 hours 30 minutes
                // shows 2 hours. Under an hour the minutes get 1 added, so 40 seconds shows 1
                // minute.
                if (sp.Days >= 1)
                {
                    labLast.text = string.Format(StrInfo.GetVal("{0}天前"), sp.Days);
                }
                else if (sp.Hours >= 1)
                {
                    labLast.text = string.Format(StrInfo.GetVal("{0}小时前"), sp.Hours);
                }
                else
                {
                    labLast.text = string.Format(StrInfo.GetVal("{0}分钟前"), sp.Minutes + 1);
                }
            }
            
            labBadge.text = StrInfo.Format("徽章:{0}", roleCard.badge);

            if (headIcon == null)
            {
                headIcon = RoleLihuiInDlg.CreateHeadIcon(goLihuiParent.transform, roleCard.sex, roleCard.lihui);
            }
            else
            {
                headIcon.SetLihuiData(roleCard.lihui, true);
            }
        }
    }
	// Update is called once per frme
	void Update () {
	
	}

    public static DlgStudentsItem Create(UIScrollView list, Friend frnd)
    {
        return Create(list, frnd.id);
    }

    public static DlgStudentsItem Create(UIScrollView list, int uid)
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Dlg/prefab/DlgStudentsItem"));
        go.transform.parent = list.transform;
        go.transform.localScale = Vector3.one;
        // Placed after parenting, so the child count includes this row. The first row sits at
        // panel height / 2 - 50 and each later row 100 lower.
        go.transform.localPosition = new Vector3(0, list.panel.height / 2 + 50 - list.transform.childCount * 100);
        DlgStudentsItem cs = go.GetComponent<DlgStudentsItem>();
        // The portrait panel sits one depth above the list panel so that it draws over it.
        cs.goLihuiParent.GetComponent<UIPanel>().depth = list.panel.depth + 1;
        cs.SetRoleId(uid);
        return cs;
    }
}
