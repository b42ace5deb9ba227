/*
 * One row in the whisper list, for either a private chat with a role or a group channel. Create
 * places rows 136 units apart and hands each its WhisperData. Refresh draws the name, icon, last
 * message time and content, and a new-message marker; it waits on the RoleCard event when the
 * role's card is not cached. Dragging left slides the row to reveal the delete button. Deleting
 * slides the rows below up one slot, tells the server and destroys the row.
 */
using UnityEngine;

public class WhisperItem : MonitorBase {
	/// <summary>
	/// Indexed by the negated id of group rows: 0 is system, 1 guild, 2 team.
	/// </summary>
	public static string[] groupWhisperName = new string[]{ "系统", "公会", "队伍"};

	public UIButton btnDel;
	public UILabel labName;
	public GameObject goHeadIcon;
	public UILabel labLastTime;
	public UILabel labLastChat;
	public UISprite sprSys;
	public GameObject goNewChat;

	DaldeDor.WhisperData myData;
	RoleLihuiInDlg headIcon;
	// Use this for initialization
	void Start () {
		// 删除按钮按下后的作用
		btnDel.onClick.Add( new EventDelegate(this.OnBtnDel));
		// 点击的时候转换至该项头像所指向的角色名。
		GetComponent<UIButton>().onClick.Add( new EventDelegate(this.OnTap));
	}
	void OnDrag( Vector2 delta){
		// 如果是负的，就往左
		if( delta.x < 0){
			// Swipes move the row only between x 0 and x -120. A tween starts only when the row is
			// not already at or past that end.
			if( this.transform.localPosition.x > -120){
				TweenPosition.Begin( gameObject, 0.2f, new Vector3( -120, this.transform.localPosition.y));
			}
		} else if( delta.x > 0){
			if( this.transform.localPosition.x < 0){
				TweenPosition.Begin( gameObject, 0.2f, new Vector3( 0, this.transform.localPosition.y));
			}
		}
	}
	void OnTap(){
		DlgChat.cs.TurnToWhisperTarget( this.myData);
	}
	void OnBtnDel(){
		// Rows lower than this one move up by one 136-unit slot to close the gap.
		for( int i=0; i<transform.parent.childCount; i++){
			Transform child = transform.parent.GetChild(i);
			// 如果角色在自己的后面挪动起来
			if( child.localPosition.y < transform.localPosition.y){
				TweenPosition.Begin( child.gameObject, 0.2f, child.localPosition + new Vector3(0,136));
			}
		}
		this.myData.dt = DaldeDor.Timer.TimestampNow();
		DaldeDor.WorldProxy.instance.SendDataToServer( "DelWhisper",
			"roleid", this.myData.id);
		Destroy( this.gameObject);
	}
	void SetWhisperData( DaldeDor.WhisperData wd){
		this.myData = wd;
		Refresh();
	}
	void OnRoleCard( DaldeDor.WorldEvent oneEvent){
		if( oneEvent.GetJsonInt( "roleid") == this.myData.id){
			CancelMonitorEvent( "RoleCard");
			Refresh();
		}
	}
	void Refresh(){
		// 角色名等信息
		if( myData.id <= 0){
			sprSys.gameObject.SetActive(true);
			// Ids 0, -1 and -2 map to the three group names. -1 gets a guild icon sized to its
			// sprite, -2 a team icon, and 0 keeps the prefab's sprite.
			labName.text = DaldeDor.StrInfo.GetVal( groupWhisperName[-1*myData.id]);
			if( myData.id == -1){    // 公会私聊
				sprSys.spriteName = "battle_icon_league";
				sprSys.MakePixelPerfect();
			} else if( myData.id == -2){    // 队伍私聊
				sprSys.spriteName = "battle_icon_friend";
			}
		} else {
			sprSys.gameObject.SetActive(false);
			DaldeDor.RoleCard roleCard = DaldeDor.WorldProxy.instance.GetRoleCard(myData.id);
			if( roleCard == null){
				// The placeholder stays until OnRoleCard sees this id and refreshes.
				labName.text = DaldeDor.StrInfo.GetFormatVal( "加载中……");
				MonitorEvent( "RoleCard");
			} else {
				labName.text = roleCard.id.name;
				if( headIcon == null){
					headIcon = RoleLihuiInDlg.CreateHeadIcon( goHeadIcon.transform, roleCard.sex, roleCard.lihui, false);
				} else {
					headIcon.SetLihuiData( roleCard.lihui, true);
				}
			}
		}
		// The yyy pattern formats the year with at least three digits.
		labLastTime.text = DaldeDor.Timer.ToDateTime(myData.GetLastChatTime()).ToString("yyy-MM-dd HH:mm:ss");
		labLastChat.text = myData.GetLastChatContent();
		goNewChat.SetActive( myData.HasNewChat());
	}

	// Update is called once per frame
	void Update () {
		
	}
	static public void Create( UIScrollView list, DaldeDor.WhisperData wd){
		GameObject go = Instantiate( Resources.Load("Dlg/Prefab/WhisperItem")) as GameObject;
		go.name = "WhisperItem" + wd.id;
		go.transform.parent = list.transform;
		go.transform.localScale = Vector3.one;
		// The first row sits near the top of the panel. With height 600 and one child, y is 300 +
		// 68 - 136 = 232.
		go.transform.localPosition = new Vector3( 0, (list.panel.height / 2 + 68) - list.transform.childCount * 136);
		WhisperItem item = go.GetComponent<WhisperItem>();
		item.SetWhisperData( wd);
	}
}
