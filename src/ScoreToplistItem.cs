/*
 * Fills one row of a score toplist and offers a popup menu for the player in it. SetData stores
 * the rank and score, and it picks a crown sprite only for the two arena lists. It then fills the
 * labels and draws the head icon from a cached role card. If the card is missing, it subscribes to
 * the RoleCard event, and OnRoleCard reruns SetData with the stored values once the matching card
 * arrives. Tapping the head icon builds the menu, except on the player's own row.
 */
using UnityEngine;
using System.Collections.Generic;


public class ScoreToplistItem : MonitorBase{
	public UILabel labRank;
	public UISprite sprRank;
	public UILabel labName;
	public UILabel labTime;
	public UILabel labScore;
	public UIPanel panelIcon;
	public UIButton btnHeadIcon;
	public UISprite sprHonor;
	public UISprite sprCrown;

	public DaldeDor.RoleScore myScore;			// 我的信息、昵称、分数、王冠维护的时间等
	public int myRank;							// 我的排名
	RoleLihuiInDlg headIcon;
	string tname = string.Empty;

	// Use this for initialization
	void Start () {
		btnHeadIcon.onClick.Add( new EventDelegate(this.OnTapHeadIcon));
	}
	void OnTapHeadIcon(){
		// The player's own row gets no menu at all.
		if( myScore.uid == DaldeDor.WorldProxy.instance.mainRoleSerial){
			return;
		}

		List<PopupMenuItem> menu = new List<PopupMenuItem>();
		PopupMenu.AddMenuItem( menu, "查看", this.OnViewRole, null);
		// Add-friend appears only when the uid is not already in the friend list.
		if( DaldeDor.WorldProxy.instance.mainRole.friendMgr.FindById( myScore.uid) == null){
			PopupMenu.AddMenuItem( menu, "加为好友", this.OnAddFriend, null);
		}
		PopupMenu.AddMenuItem( menu, "私聊", this.OnPopupMenuWhisper, null);
		PopupMenu.AddMenuItem( menu, "加入黑名单", this.OnAddBlacklist, null);
		PopupMenu.Show( this.gameObject, menu);
	}
	void OnViewRole( PopupMenuItem item){
		DlgUtil.DeltaPanelDepth( DlgRoleCard.Show( this.myScore.uid), 500);
	}
	void OnAddFriend( PopupMenuItem item){
		DaldeDor.WorldProxy.instance.SendDataToServer( "AddFriend", "roleid", this.myScore.uid);
		DlgTips.Show( "添加成功！");
	}
	void OnPopupMenuWhisper( PopupMenuItem item){
		DlgChat.cs.WhisperTo( this.myScore.uid);
	}
	void OnAddBlacklist( PopupMenuItem item){
		DaldeDor.WorldProxy.instance.mainRole.AddBlacklist( this.myScore.uid);
		DlgTips.Show( "添加成功！");
	}
	void OnRoleCard( DaldeDor.WorldEvent oneEvent){
		int roleSerial = oneEvent.GetJsonInt("roleid");
		// Events for other rows' roles are ignored. The subscription is dropped before SetData
		// runs, because SetData subscribes again if GetRoleCard still returns null.
		if( myScore.uid == roleSerial){
			CancelMonitorEvent("RoleCard");
			this.SetData( myRank, myScore, tname);
		}
	}
	public void SetData( int rank, DaldeDor.RoleScore score, string toplistName){
		tname = toplistName;
		if( tname == "Pvp1") {
			this.sprCrown.spriteName = DlgToplist.GetCrownOU( score.uid, score.score);
		} else if( tname == "Pvp2"){
			this.sprCrown.spriteName = DlgToplist.GetCrownAG( score.uid, score.score);
		} else {
			// 不是竞技场就没王冠
			this.sprCrown.spriteName = string.Empty;
		}
		this.myScore = score;
		this.myRank = rank;
		labRank.text = rank.ToString();
		labName.text = myScore.name;
		labTime.text = DaldeDor.Timer.ToDateTime(myScore.dt).ToString("MM-dd HH:mm:ss");
		labScore.text = myScore.val;

		// Only ranks 1 to 3 set a medal sprite, so rank 2 uses battle_rank_no2. Other ranks leave
		// the sprite as it already was.
		if( myRank <= 3){
			this.sprRank.spriteName = "battle_rank_no" + myRank.ToString();
		}
		// 头像
		DaldeDor.RoleCard roleCard = DaldeDor.WorldProxy.instance.GetRoleCard( myScore.uid);
		if( roleCard == null){
			MonitorEvent("RoleCard");
		} else {
			// The icon is created once, and later calls only update its lihui data.
			if( headIcon == null){
				headIcon = RoleLihuiInDlg.CreateHeadIcon( this.panelIcon.transform, roleCard.sex, roleCard.lihui, false);
			} else {
				headIcon.SetLihuiData( roleCard.lihui, true);
			}
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
