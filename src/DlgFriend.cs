/*
 * Shows either the friend list or the received friend requests, switched by curPage (0 or 1), and
 * rebuilds the scroll list in Refresh. Start registers four world events, draws the page, and asks
 * the server for the friend and request lists if the main role does not have them yet. The list
 * handlers redraw only when their list is on the current page, and role-card events refresh just
 * the matching item.
 */
using UnityEngine;
using DaldeDor;
using LitJson;


public class DlgFriend : MonitorBase 
{
	//在此创建自定义变量
	string[] titles = new string[]{"好友数", "好友请求"};
	string[] btnLabs = new string[]{"添加好友", "全部接受"};
	string[] btnPages = new string[]{"收到的请求", "好友列表"};

	//在此创建公共变量
	public UIButton btnBack;
	public UIButton btnAdd;
	public UILabel labBtnAdd;
	public UIButton btnPage;
	public UILabel labBtnPage;
	public UILabel labTitle;
	public UILabel labCnt;
	public UIScrollView list;

	private int curPage;

	//在此进行初始化
	private void Start () 
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnAdd.onClick.Add(new EventDelegate(OnBtnAdd));
		btnPage.onClick.Add(new EventDelegate(OnBtnPage));

		MonitorEvent("Friend");
		MonitorEvent("FriendMgr");
		MonitorEvent("FriendReqMgr");
		MonitorEvent("RoleCard");

		Refresh();

		if(WorldProxy.instance.mainRole.friendMgr == null)
		{
			WorldProxy.instance.SendDataToServer("FriendMgr", "ts", Timer.TimestampNow());
		}
		if(WorldProxy.instance.mainRole.friendReqMgr == null)
		{
			WorldProxy.instance.SendDataToServer("FriendReqMgr", "ts", Timer.TimestampNow());			
		}

	}

	private void OnFriendMgr(WorldEvent oneEvent)
	{
		if(curPage == 0)
		{
			Refresh();
		}
		
	}

	private void OnFriendReqMgr(WorldEvent oneEvent)
	{
		if(curPage == 1)
		{
			Refresh();
		}
	}

	private void OnFriend(WorldEvent oneEvent)
	{
		if(curPage == 0)
		{
			Refresh();
		}
	}

	private void OnRoleCard(WorldEvent oneEvent)
	{
		// Finds the item by GameObject name, so role 1234 gives "FriendItem1234". If nothing
		// handles the message, it is ignored.
		int roleId = oneEvent.GetJsonInt("roleid");
		GameObject go = GameObject.Find("FriendItem" + roleId.ToString());
		if(go != null)
		{
			go.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	//在此添加触发函数
	private void OnBtnBack()
	{
		Destroy(gameObject);
	}

	private void OnBtnAdd()
	{
		if(curPage == 0)
		{
			DlgFriendAdd.Show();
		}else{
			// Accept all: sends an add and a request removal for each pending request, then clears
			// the local request list and redraws right away.
			if(WorldProxy.instance.mainRole.friendReqMgr != null)
			{
				WorldProxy.instance.mainRole.friendReqMgr.DoEach(delegate(FriendReq frnd) {
					WorldProxy.instance.SendDataToServer("AddFriend", "roleid", frnd.id);
					WorldProxy.instance.SendDataToServer("RemoveFriendReq", "roleid", frnd.id);
				});
				WorldProxy.instance.mainRole.friendReqMgr.Clear();
				Refresh();
			}
		}
	}

	private void OnBtnPage()
	{
		// Toggles between page 0 and page 1.
		curPage = 1 - curPage;
		Refresh();
	}

	private void Refresh()
	{
		NGUITools.DestroyChildren(list.transform);

		labTitle.text = StrInfo.GetVal(titles[curPage]);
		labBtnAdd.text = StrInfo.GetVal(btnLabs[curPage]);
		labBtnPage.text = StrInfo.GetVal(btnPages[curPage]);

		NGUITools.DestroyChildren(list.transform);

		if(curPage == 0)
		{
			int friendCnt = WorldProxy.instance.mainRole.friendMgr != null ? WorldProxy.instance.mainRole.friendMgr.table.Count : 0;
			// Shows the count over the limit; for example, 12 friends with the default limit of
			// 200 gives "12/200". With no friend list loaded yet, the count is 0.
			labCnt.text = friendCnt.ToString() + "/" + ConstVal.GetVal("max_friend", 200).ToString();
			if(WorldProxy.instance.mainRole.friendMgr == null)
			{
			}else{
				WorldProxy.instance.mainRole.friendMgr.DoEach(delegate(Friend frnd) {
					DlgFriendItem go = DlgFriendItem.Create(list, frnd);
					go.inWhere = 1;
				});
			}

		}else{
			labCnt.text = string.Empty;
			if(WorldProxy.instance.mainRole.friendReqMgr != null)
			{
				WorldProxy.instance.mainRole.friendReqMgr.DoEach(delegate(FriendReq req) {
					DlgFriendItem go = DlgFriendItem.Create(list, req.id);
					go.inWhere = 2;
				});
			}
		}
		// Moves the scroll view back to its start after the rebuild.
		list.ResetPosition();
	}





	//在此添加静态函数
	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/DlgFriend", true);
	}
}
