/*
 * Drives a guild dialog with a list tab and a create tab. The create side fills one Guild from the
 * name, intro, join type, badge and icon controls and sends it as CreateGuild. The list side shows
 * guilds from WorldProxy's cache or from a SearchGuild reply, building every row from the same
 * prefab and stacking rows 120 units apart. The icon picker edits guildNew and calls back so the
 * preview redraws. The create button stays hidden after a send until a reply whose res is not 1
 * brings it back.
 */
using DaldeDor;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class DlgGuildCreate : MonitorBase
{
	public UIButton btnBack;
	/// <summary>
	/// Join-type labels, indexed by Guild.tp from 0 to 2 and passed through StrInfo.GetVal for
	/// display; DlgGuildSetting reads this same array, so both dialogs must keep tp inside these
	/// bounds.
	/// </summary>
	public static string[] guild_type_str = { "允许任何人加入","需要审批", "不可加入"};
	
	public UIToggle[] tabs;
	public GameObject[] goTab;

	public UIInput guildName;
	
	public GuildIcon icon;
	public UIButton btnSetIcon;
	
	public UILabel labType;
	public UIButton btnTypeLeft;
	public UIButton btnTypeRight;

	public UILabel labBadge;
	public UIButton btnBadgeLeft;
	public UIButton btnBadgeRight;

	public UIInput guildIntro;
	public UIButton btnCreate;
	public UILabel labelCost;

	public UIInput searchKey;
	public UIButton btnSearch;
	public UIScrollView listGuild;

	int tLastLoadGuilds;
	
	/// <summary>
	/// The guild being built; the type and badge buttons, the icon picker and OnBtnCreate all write
	/// into this one object, so whatever it holds at the moment of sending is what the server gets.
	/// </summary>
	Guild guildNew = new Guild();
	
	void Start()
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		
		for (int i=0;i<tabs.Length;i++)
		{
			// OnTab recovers the tab index from the first character of this name, so only indices
			// 0 to 9 map back correctly.
			tabs[i].name = string.Format("{0}_guildTab",i);
			tabs[i].onChange.Add(new EventDelegate(OnTab));
		}
		
		btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
		// Registers the search reply with MonitorBase; OnSearchGuildRes is the handler here with
		// the matching name.
		MonitorEvent("SearchGuildRes");
		
		
		btnSetIcon.onClick.Add(new EventDelegate(OnSetIcon));
	
		
		// The displayed cost comes from config, falling back to 5000000 when "CreateGuildCost" has
		// no value.
		labelCost.text = string.Format("{0}",ConstVal.GetVal("CreateGuildCost", 5000000));

		labType.text = StrInfo.GetVal(guild_type_str[guildNew.tp]);
		labBadge.text = guildNew.badge.ToString();


		btnTypeLeft.onClick.Add(new EventDelegate(OnBtnTypeLeft));
		btnTypeRight.onClick.Add(new EventDelegate(OnBtnTypeRight));
		btnBadgeLeft.onClick.Add(new EventDelegate(OnBtnBadgeLeft));
		btnBadgeRight.onClick.Add(new EventDelegate(OnBtnBadgeRight));
	
		btnCreate.onClick.Add(new EventDelegate(OnBtnCreate));
		MonitorEvent("CreateGuildRes");


		MonitorEvent("Guilds");
		// Name length cap comes from config, with 3 as the fallback.
		guildName.characterLimit = ConstVal.GetVal("GuildNameMaxLen", 3);
	}
	
	void OnSetIcon()
	{
		DlgGuildIcon.Show(guildNew, OnIconSet);
	}
	
	void OnIconSet()
	{
		icon.SetGuild(guildNew);
	}
	
	void OnBtnCreate()
	{
		// The name is trimmed of surrounding spaces, but the intro is sent exactly as typed.
		guildNew.name = guildName.value.Trim();
		guildNew.intro = guildIntro.value;
		WorldProxy.instance.SendDataToServer("CreateGuild",guildNew.ToJsonData());
		// Hiding the button blocks a second send while waiting; OnCreateGuildRes shows it again
		// only when res is not 1.
		btnCreate.gameObject.SetActive(false);
	}
	
	void OnCreateGuildRes(WorldEvent oneEvent)
	{
		if(oneEvent.GetJsonInt("res")==1)
		{
			
		}
		else
		{
			btnCreate.gameObject.SetActive(true);
		}
	}
	
	void OnBtnTypeLeft()
	{
		if(guildNew.tp > 0)
		{
			guildNew.tp--;
			labType.text = StrInfo.GetVal(guild_type_str[guildNew.tp]);
		}
	}

	void OnBtnTypeRight()
	{
		// Keeps tp within 0 to 2, the index range of guild_type_str; at 2 a further right click
		// does nothing.
		if(guildNew.tp < 2)
		{
			guildNew.tp++;
			labType.text = StrInfo.GetVal(guild_type_str[guildNew.tp]);
		}
	}

	void OnBtnBadgeLeft()
	{
		if(guildNew.badge > 0)
		{
			guildNew.badge--;
			labBadge.text = guildNew.badge.ToString();
		}
	}

	void OnBtnBadgeRight()
	{
		// The upper bound is read from config on every click, default 16; with the default, a
		// badge of 16 stops here.
		if(guildNew.badge < ConstVal.GetVal("MaxGuildNeedBadge", 16))
		{
			guildNew.badge++;
			labBadge.text = guildNew.badge.ToString();
		}
	}

	void OnGuilds(WorldEvent oneEvent)
	{
		NGUITools.DestroyChildren(listGuild.transform);
		
		// The cached guilds are copied into a list, so row order follows the dictionary's value
		// order.
		List<Guild> guilds = new List<Guild>(WorldProxy.instance.guilds.Values);

		GameObject prefabGuildItem = Resources.Load("dlg/prefab/dlgguildlist_item") as GameObject;
		for (int i=0;i<guilds.Count;i++)
		{
			Guild oneGuild = guilds[i];
			
			GameObject goGuildItem = GameObject.Instantiate(prefabGuildItem, listGuild.transform) as GameObject;
			// The new item is already a child, so childCount includes it: the first row lands at y
			// -120, the second at -240.
			goGuildItem.transform.localPosition = new Vector3(0, -listGuild.transform.childCount *120);
			
			goGuildItem.GetComponent<DlgGuildList_Item>().SetData(oneGuild);
			
		}
		
		listGuild.ResetPosition();
	}
	
	void OnBtnSearch()
	{
		var skey = searchKey.value.Trim();
		if(string.IsNullOrEmpty(skey))
		{
			DlgMsg.Show("请输入搜索关键字",3.0f);
			return;
		}
		JsonData js = new JsonData();
		js["key"] = skey;
		WorldProxy.instance.SendDataToServer("SearchGuild",js);
	}
	
	void OnSearchGuildRes(WorldEvent oneEvent)
	{
		NGUITools.DestroyChildren(listGuild.transform);
		var msg = oneEvent.GetJsonStr("msg");
		if(!string.IsNullOrEmpty(msg))
		{
			DlgMsg.Show(msg,3.0f);
		}
		JsonData res = oneEvent.GetJsonData("res");
		// When res is not an array, the list stays empty after the clear and only the message, if
		// any, is shown.
		if (res.IsArray)
		{
			GameObject prefabGuildItem = Resources.Load("dlg/prefab/dlgguildlist_item") as GameObject;
			for (int i=0;i<res.Count;i++)
			{
				var oneData = res[i];
				Guild oneGuild = new Guild();
				oneGuild.FromJsonData(oneData);
				GameObject goGuildItem = GameObject.Instantiate(prefabGuildItem, listGuild.transform) as GameObject;
				goGuildItem.transform.localPosition = new Vector3(0, -listGuild.transform.childCount *120);
				goGuildItem.GetComponent<DlgGuildList_Item>().SetData(oneGuild);
			}
			listGuild.ResetPosition();
		}
	}

	void OnBtnBack()
	{
		Destroy(gameObject);
	}

	void OnTab()
	{
		// A name of "2_guildTab" yields index 2.
		int tabIndex = Convert.ToInt32(UIToggle.current.name.Substring(0,1));
		if(UIToggle.current.value)
		{
			UIToggle.current.GetComponentInChildren<UILabel>().color = Color.black;
			// The chosen tab's panel moves to the origin, and unchosen panels are pushed off to x
			// 1024.
			goTab[tabIndex].transform.localPosition = Vector3.zero;
			if(tabIndex == 0)
			{
				// Only tab 0 asks the server for the guild list, stamped with the current time.
				WorldProxy.instance.SendDataToServer("LoadGuilds","t", Timer.TimestampNow());
			}
		}
		else
		{
			UIToggle.current.GetComponentInChildren<UILabel>().color = Color.white;
			goTab[tabIndex].transform.localPosition = new Vector3(1024,0,0);
		}
	}
	
	void Update()
	{
	}
}
