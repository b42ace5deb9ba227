/*
 * One row of a friend, stranger or friend-request list, bound to a single role id. Create
 * instantiates the row under a scroll view and stacks it by child count. SetRoleId stores the id,
 * and Refresh fills the name, online state and head icon from the cached role card. Tapping the
 * row opens a popup menu whose entries depend on inWhere. Each menu action updates the local
 * friend, request or blacklist data, sends the matching server message and removes the row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DaldeDor;

public class DlgFriendItem : MonoBehaviour {
	public UILabel	labName;
	public UILabel 	labLast;
	public GameObject	goLihuiParent;
	public UISprite sprOnline;
	public UISprite sprBg;
	public int inWhere = 0;				// 0 - 未知，1 - 好友, 2 - 申请

	private int	myRoleId = 0;
	private RoleLihuiInDlg	headIcon;

	void Start() {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	private void OnTap() {
		List<PopupMenuItem> listMenu = new List<PopupMenuItem>();
		PopupMenu.AddMenuItem(listMenu, "查看信息", OnViewCard);
		if (inWhere == 0) {
			PopupMenu.AddMenuItem(listMenu, "加为好友", OnAddFriend);
			PopupMenu.AddMenuItem(listMenu, "加入黑名单", OnAddBlacklist);
		} else if (inWhere == 1) {
			PopupMenu.AddMenuItem(listMenu, "私聊", OnChatPrivate);
			PopupMenu.AddMenuItem(listMenu, "删除好友", OnRemoveFriend);
			PopupMenu.AddMenuItem(listMenu, "删除并加入黑名单", OnMoveFriendToBlacklist);
		} else if (inWhere == 2) {
			PopupMenu.AddMenuItem(listMenu, "同意", OnAcceptReq);
			PopupMenu.AddMenuItem(listMenu, "拒绝", OnRemoveFriendReq);
			PopupMenu.AddMenuItem(listMenu, "拒绝并加入黑名单", OnMoveReqToBlacklist);
		}
		PopupMenu.Show(gameObject, listMenu);
	}

	private void OnViewCard(PopupMenuItem item) {
		DlgRoleCard.Show(myRoleId);
	}

	private void OnAddFriend(PopupMenuItem item) {
		WorldProxy.instance.SendDataToServer("AddFriend", "roleid", myRoleId);
		DestroyAndReposition();
	}

	private void OnAddBlacklist(PopupMenuItem item) {
		WorldProxy.instance.mainRole.AddBlacklist(myRoleId);
		DestroyAndReposition();
	}

	private void OnRemoveFriend(PopupMenuItem item) {
		Friend frnd = WorldProxy.instance.mainRole.friendMgr.FindById(myRoleId);
		// Nothing happens unless the role is still a friend and its card is loaded, because the
		// card's name goes into the confirmation text; the actual removal runs in
		// OnConfirmRemoveFriend.
		if (frnd != null) {
			RoleCard cardOther = WorldProxy.instance.GetRoleCard(myRoleId);
			if (cardOther != null) {
				DlgConfirm.Show(DaldeDor.StrInfo.Format("确定要删除好友 {0} 吗？", cardOther.id.name), OnConfirmRemoveFriend);
			}
		}
	}

	private void OnConfirmRemoveFriend(object obj) {
		WorldProxy.instance.mainRole.friendMgr.RemoveData(myRoleId);
		WorldProxy.instance.SendDataToServer("RemoveFriend", "roleid", myRoleId);
		DestroyAndReposition();
	}

	// 接受好友申请
	private void OnAcceptReq(PopupMenuItem item) {
		WorldProxy.instance.SendDataToServer("AddFriend", "roleid", myRoleId);		// 服务器操作以双方的申请做为确认，所以第二次可以省略服务器协议（会报错）
		OnRemoveFriendReq(item);
	}

	private void DestroyAndReposition() {
		// Slides each sibling lower than this row up by 100 units, the spacing Create uses, then
		// destroys this row. With rows at 250, 150 and 50, removing the 150 row moves only the 50
		// row.
		for (int i=0; i<transform.parent.childCount; ++i) {
			Transform tran = transform.parent.GetChild(i);
			if (tran.localPosition.y < transform.localPosition.y) {
				TweenPosition.Begin(tran.gameObject, 0.2f, tran.localPosition + new Vector3(0, 100));
			}
		}
		Destroy(gameObject);
	}

	// 移除好友申请
	private void OnRemoveFriendReq(PopupMenuItem item) {
		WorldProxy.instance.mainRole.friendReqMgr.RemoveData(myRoleId);
		WorldProxy.instance.SendDataToServer("RemoveFriendReq", "roleid", myRoleId);
		DestroyAndReposition();
	}

	// 移到黑名单
	private void OnMoveReqToBlacklist(PopupMenuItem item) {
		WorldProxy.instance.mainRole.AddBlacklist(myRoleId);
		OnRemoveFriendReq(item);
	}

	private void OnMoveFriendToBlacklist(PopupMenuItem item) {
		// The blacklist entry is added at once, before the confirmation that OnRemoveFriend shows
		// for the friend removal.
		WorldProxy.instance.mainRole.AddBlacklist(myRoleId);
		OnRemoveFriend(item);
	}

	// 私聊
	private void OnChatPrivate(PopupMenuItem item) {
		StartCoroutine(OpenChatAndWhisperTo(myRoleId));
	}

	IEnumerator OpenChatAndWhisperTo(int myRoleId) {
		DlgChat.Show();
		// Waits one frame after showing the chat dialog before DlgChat.cs is used to start the
		// whisper.
		yield return null;
		DlgChat.cs.WhisperTo(myRoleId);
	}

	public int GetRoleId() {
		return myRoleId;
	}

	public void SetRoleId(int uid) {
		myRoleId = uid;
		gameObject.name = "FriendItem" + myRoleId.ToString();
		Refresh();
	}

	public void Refresh() {
		RoleCard card = WorldProxy.instance.GetRoleCard(myRoleId);
		if (card == null) {
			labName.text = DaldeDor.StrInfo.GetVal("加载中……");
			labLast.text = string.Empty;
			sprOnline.gameObject.SetActive(false);
		} else {
			labName.text = card.id.name;
			// A positive channel counts as online. Otherwise the label uses the largest whole unit
			// of time since card.last. Minutes are shown plus one, so 30 seconds reads as 1 minute
			// and 59 minutes 30 seconds reads as 60.
			if (card.channel > 0) {
				sprOnline.gameObject.SetActive(true);
				labLast.text = string.Empty;
				sprBg.spriteName = "battle_rank_unit";
			} else {
				sprOnline.gameObject.SetActive(false);
				sprBg.spriteName = "battle_rank_unit 2";
				System.DateTime dt = Timer.ToDateTime(card.last);
				System.TimeSpan diff = System.DateTime.Now - dt;
				if (diff.Days >= 1) {
					labLast.text = string.Format(DaldeDor.StrInfo.GetVal("{0}天前"), diff.Days);
				} else if (diff.Hours >= 1) {
					labLast.text = string.Format(DaldeDor.StrInfo.GetVal("{0}小时前"), diff.Hours);
				} else {
					labLast.text = string.Format(DaldeDor.StrInfo.GetVal("{0}分钟前"), diff.Minutes+1);
				}
			}
			if (headIcon == null) {
				headIcon = RoleLihuiInDlg.CreateHeadIcon(goLihuiParent.transform, card.sex, card.lihui, false);
			} else {
				headIcon.SetLihuiData(card.lihui, true);
			}
		}
	}

	void Update() {
	}

	public static DlgFriendItem Create(UIScrollView list, Friend frnd) {
		return Create(list, frnd.id);
	}

	public static DlgFriendItem Create(UIScrollView list, int uid) {
		GameObject goItem = Instantiate(Resources.Load("Dlg/prefab/DlgFriendItem")) as GameObject;
		goItem.transform.parent = list.transform;
		goItem.transform.localScale = Vector3.one;
		// The parent is set first, so childCount already includes this row. With a panel height of
		// 600, the first row sits at 300 + 50 - 100 = 250 and the second at 150.
		goItem.transform.localPosition = new Vector3(0, list.panel.height / 2 + 50 - list.transform.childCount * 100);
		DlgFriendItem item = goItem.GetComponent<DlgFriendItem>();
		// The head-icon panel sits one depth above the list panel so the icon draws on top.
		// SetRoleId runs last so that Refresh finds these references already set.
		item.goLihuiParent.GetComponent<UIPanel>().depth = list.panel.depth + 1;
		item.SetRoleId(uid);
		return item;
	}
}
