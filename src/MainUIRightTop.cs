/*
 * Drives the top-right corner of the main screen: map name, clock, day-time button, tracked quests
 * and shortcut buttons for quests, mail, phone, guild, rankings and news. Start wires the buttons
 * and starts a repeating refresh. In the editor it calls RefreshMapPos every 0.3 s, which ends by
 * calling RefreshQuest. In builds it calls RefreshQuest every second and hides the position label.
 * RefreshQuest fills the quest labels from the role's current quests and stores each shown quest
 * in monitorQuest at the same index. A tapped label finds its quest through the two-digit prefix
 * of its object name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DaldeDor;

public class MainUIRightTop : MonitorBase
{
	public UILabel labMapName;
	public UILabel labMapPos;
	public UIButton btnMonsterInMap;
	public UIButton btnSun;

	public UILabel labCurTime;
	public UILabel[] labCurQuest;
	public UIButton btnQuest;

	public UISprite sprPhone;
	public UIButton btnPhone;

	public UIButton btnToplists;
	public UIButton btnGuild;
	public UIButton btnMail;
	public UIButton btnNews;

	public UISprite sprGuildRedPoint;

	public UIScrollView listBtns;

	/// <summary>
	/// Parallel to labCurQuest: entry i holds the quest written to label i by RefreshQuest. It is
	/// created lazily in Start or RefreshQuest, whichever runs first.
	/// </summary>
	Quest[] monitorQuest = null;
	/// <summary>
	/// Set in Start to the instance that started most recently.
	/// </summary>
	public static MainUIRightTop cs = null;

	// Use this for initialization
	void Start ()
	{
		cs = this;
		if (Application.isEditor)
		{
			InvokeRepeating("RefreshMapPos",0.3f,0.3f);
		}
		else
		{
			// 打包版不显示位置数据
			labMapPos.gameObject.SetActive(false);
			InvokeRepeating("RefreshQuest",1.0f,1.0f);
		}
		btnQuest.onClick.Add(new EventDelegate(OnBtnQuest));
		btnSun.onClick.Add(new EventDelegate(OnBtnSun));
		btnMonsterInMap.onClick.Add(new EventDelegate(OnBtnMonsterInMap));
		if (monitorQuest == null)
			monitorQuest = new Quest[ labCurQuest.Length ];
		for (int i = 0; i < labCurQuest.Length ;i++ )
		{
			// Names become "00labQ", "01labQ" and so on; OnTapQuest parses the first two
			// characters back into the monitorQuest index.
			labCurQuest[i].gameObject.name = i.ToString("D2")+"labQ";
			labCurQuest[i].gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate ( OnTapQuest ));
		}
		btnPhone.onClick.Add(new EventDelegate ( OnBtnPhone ));
		btnMail.onClick.Add(new EventDelegate ( OnBtnMail ));
		btnToplists.onClick.Add(new EventDelegate ( OnBtnToplists ));
		btnGuild.onClick.Add(new EventDelegate ( OnBtnGuild ));
		btnNews.onClick.Add(new EventDelegate ( OnBtnActivityNews ));

		MonitorEvent("ChatInGuild");
	}

	void OnBtnActivityNews()
	{
		WorldProxy.instance.SendDataToServer("TapBtnActivityNews","t",Timer.TimestampNow() );
	}

	void OnChatInGuild( WorldEvent oneEvent )
	{
		// The red point is raised only while the guild dialog is not open; OnBtnGuild clears it.
		if (DlgGuild.cs == null)
			sprGuildRedPoint.gameObject.SetActive(true);
	}

	void OnBtnGuild()
	{
		WorldProxy.instance.SendDataToServer("TapBtnGuild","t",Timer.TimestampNow());
		sprGuildRedPoint.gameObject.SetActive(false);
	}

	void OnBtnToplists()
	{
		DlgToplists.Show();
	}

	int	timeLastCallDoctor = 0;
	/// <summary>
	/// A tap is sent only when the current timestamp is at least 1 greater than the last accepted
	/// one. For example, with the last tap at 1000, a tap at 1000 is dropped and a tap at 1001 is
	/// sent.
	/// </summary>
	void OnBtnPhone()
	{
		// 2015/11/16 避免多次点击发送协议
		if (Timer.TimestampNow() - timeLastCallDoctor >= 1)
		{
			timeLastCallDoctor = Timer.TimestampNow();
			WorldProxy.instance.SendDataToServer("CallDoctor","t",timeLastCallDoctor);
		}
	}

	int	timeLastTapMail = 0;
	/// <summary>
	/// Uses the same timestamp throttle as OnBtnPhone, with its own timeLastTapMail.
	/// </summary>
	void OnBtnMail()
	{
		// 2015/11/16 避免多次点击发送协议
		if (Timer.TimestampNow() - timeLastTapMail >= 1)
		{
			timeLastTapMail = Timer.TimestampNow();
			WorldProxy.instance.SendDataToServer("TapMail","t",timeLastTapMail);
		}
	}

	void OnTapQuest()
	{
		int idx = -1;
		// The sender's name starts with the two-digit index set in Start, so "03labQ" gives 3.
		if ( int.TryParse(UIButton.current.name.Substring(0,2),out idx) )
		{
			DlgLog.Show( monitorQuest[idx] );
		}
	}

	void OnBtnQuest()
	{
		// The quest log does not open while lockByScript on the role is above zero.
		if (WorldProxy.instance.mainRole.lockByScript > 0)
			return;
		DlgLog.Show();
	}

	void OnEnable()
	{
		// Each enable redraws the map name and, through RefreshMapPos, the quest list too.
		RefreshMapPos();
	}

	void OnBtnSun()
	{
		WorldProxy.instance.SendDataToServer("OnBtnSun","ts",Timer.TimestampNow());
	}

	void OnBtnMonsterInMap()
	{
		WorldProxy.instance.SendDataToServer("OnBtnMonsterInMap","ts",Timer.TimestampNow());
	}

	public void RefreshMapPos()
	{
		if (WorldProxy.instance == null || WorldProxy.instance.curMap == null)
			return;
		labMapName.text = "[F5E836FF]"+WorldProxy.instance.curMap.GetName();
		labMapName.AssumeNaturalSize();
		// The button width follows the name label with a minimum of 160. For example, a 120-wide
		// name gives 80+120 = 200, and a 50-wide name gives 160.
		btnMonsterInMap.GetComponent<UIWidget>().width = Mathf.Max(160,80+labMapName.width);
		// The map id and grid position text are written only in the editor.
		if ( Application.isEditor && WorldProxy.instance.mainRole != null )
		{
			labMapPos.text = "[ffffff]"+
				WorldProxy.instance.curMap.saveData.mapId.ToString()+
				"("+
				WorldProxy.instance.mainRole.pos.grid.ToString()+
				")";
		}
		if (WorldProxy.instance.mainRole != null)
		{
			// 2015/12/29 打电话功能
			sprPhone.spriteName = "unknow";
		}
		RefreshQuest();
	}

	public void RefreshQuest()
	{
		if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null)
			return;
		// 展示邮件按钮
		btnMail.transform.parent.gameObject.SetActive
			(
				WorldProxy.instance.mainRole.mailMgr.HasNewMail()
			 );
		// 展示电话按钮
		btnPhone.transform.parent.gameObject.SetActive
			(
				GameSetting.showPhone
			);
		// 自动还原位置
		listBtns.ResetPosition();
		if (monitorQuest == null)
			monitorQuest = new Quest[ labCurQuest.Length ];
		// Tracks the widest quest label plus 4, which becomes the quest button's width.
		int realY = 0;

		labCurTime.text = System.DateTime.Now.ToString("HH:mm");
		btnSun.normalSprite = "daytime" + Timer.GetCurDayTimeSection();
		List<Quest> quests = WorldProxy.instance.mainRole.questMgr.GetCurQuests();
		int	queIdx = 0;
		// Skips quests with no info, hidden quests and quests whose Monitor prop is not above
		// zero. It fills labels in list order and stops once every label is used.
		foreach (Quest  que in quests)
		{
			if (que.info == null)
				continue;
			if (que.info.hide > 0)
				continue;
			if ( que.propMgr.GetPropInt( "Monitor" ) > 0 )
			{
				labCurQuest[queIdx].gameObject.SetActive( true );
				monitorQuest[queIdx] =que;
				string progDesc = que.propMgr.GetProp( "Prog" );
				if (string.IsNullOrEmpty(progDesc))
				{
					labCurQuest[queIdx].text = que.info.GetName();
				}
				else
				{
					// Progress text, when present, is appended in parentheses, so name "Hunt" with
					// prog "2/5" gives "Hunt(2/5)".
					labCurQuest[queIdx].text = que.info.GetName()+"("+progDesc+")";
				}
				labCurQuest[queIdx].AssumeNaturalSize();
				// Adds 12 of padding to the natural width and fixes the height at 24 for a uniform
				// row.
				labCurQuest[queIdx].width+=12;
				labCurQuest[queIdx].height = 24;
				realY = Mathf.Max( realY, labCurQuest[queIdx].width+4 ); 
				queIdx++;
				if ( queIdx >= labCurQuest.Length )
					break;
			}
		}
		// 隐藏其他的
		if (queIdx < labCurQuest.Length)
		{
			for (int i = queIdx;i < labCurQuest.Length; i++ )
				labCurQuest[i].gameObject.SetActive(false);
		}
		// The quest panel is shown only when at least one quest label was filled.
		labCurQuest[0].transform.parent.gameObject.SetActive(queIdx>0);
		btnQuest.GetComponent<UIWidget>().width = realY;
		// The height is 50 plus 30 per shown quest, so three quests give 140.
		btnQuest.GetComponent<UIWidget>().height = 50+queIdx*30;
	}
}
