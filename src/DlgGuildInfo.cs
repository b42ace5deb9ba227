/*
 * Shows one guild's details and its member list. InitDlg builds myGuild from the "guild" field,
 * fills the labels, and shows buttons based on whether the main role belongs to this guild and on
 * enable flags from the server. Members come either inline or through a LoadGuildMembers request.
 * Later GuildData, GuildMember and MemberData events refresh the header, rebuild the list, or
 * update a single row matched by uid. Every action button simply sends a Tap request carrying the
 * guild's gid.
 */
using DaldeDor;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class DlgGuildInfo : MonitorBase
{
	public UILabel labName;
	public GuildIcon icon;
	public UILabel labIntro;
	public UILabel labMbCnt;
	public UILabel labScore;

	public UIButton btnInfo;
	public UIButton btnAnnounce;
	public UIButton btnProcess;
	public UIButton btnQuit;
	public UIButton btnApply;
	public UIButton btnClose;

	public UIScrollView listView;

	public UILabel[] kvPairs;

	Guild myGuild;
	List<RoleGuild> listMember;

	void Start()
	{
		btnClose.onClick.Add(new EventDelegate(()=>{
			GameObject.Destroy(this.gameObject);
		}));
		btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
		btnAnnounce.onClick.Add(new EventDelegate(OnBtnAnnounce));
		btnProcess.onClick.Add(new EventDelegate(OnBtnProcess));
		btnQuit.onClick.Add(new EventDelegate(OnBtnQuit));
		btnApply.onClick.Add(new EventDelegate(OnBtnApply));

		MonitorEvent("GuildMember");
		MonitorEvent("MemberData");
		MonitorEvent("GuildData");
	}

	

	void OnGuildData(WorldEvent oneEvent)
	{
		Guild g = new Guild();
		g.FromJsonData(oneEvent.json);
		
		// myGuild is replaced only when the gid matches, yet Refresh still runs, taking the labels
		// from myGuild and the "info" texts from this event's json.
		if(myGuild.gid == g.gid)
		{
			myGuild = g;
		}

		Refresh(oneEvent.json);
	}
	 
	void OnMemberData(WorldEvent oneEvent)
	{
		RoleGuild g = new RoleGuild();
		g.FromJsonData(oneEvent.json);

		// Linear scan by uid; a member with no row on screen is ignored.
		for(int i=0;i<listView.transform.childCount;i++)
		{
			if(listView.transform.GetChild(i).GetComponent<GuildMemberItem>().rg.uid == g.uid)
			{
				listView.transform.GetChild(i).GetComponent<GuildMemberItem>().SetData(g);
				break;
			}
		}
	}

	void OnGuildMember(WorldEvent oneEvent)
	{
		// Member lists belonging to any other guild are ignored.
		if(myGuild.gid == oneEvent.GetJsonStr("gid"))
		{
			var members = oneEvent.GetJsonData("members");		
			RefreshMembers(members);
		}
	}
	
	void RefreshMembers(JsonData jsonMembers)
	{
		NGUITools.DestroyChildren(listView.transform);
		listMember = new List<RoleGuild>();
		
		// The count is the array length; the cap key is built from the level, so level 3 reads
		// "GuildMemMax3", falling back to 50.
		myGuild.mb = jsonMembers.Count;
		labMbCnt.text = StrInfo.Format("{0}/{1}",myGuild.mb, ConstVal.GetVal("GuildMemMax"+myGuild.lv.ToString(), 50));
		
		for (int i=0;i<jsonMembers.Count;i++)
		{
			RoleGuild one = new RoleGuild();
			one.FromJsonData(jsonMembers[i]);
			// Rank is the member's position in the server's array, counting from 1.
			one.rank = i+1;
			listMember.Add(one);
			GuildMemberItem.Create(listView.transform, one);
		}
		listView.ResetPosition();
	}
	void OnBtnInfo()
	{
		WorldProxy.instance.SendDataToServer("TapGuildSetting", "gid", myGuild.gid);
	}

	void OnBtnProcess()
	{
		WorldProxy.instance.SendDataToServer("TapGuildApplyProcess", "gid", myGuild.gid);
	}
	void OnBtnAnnounce()
	{
		WorldProxy.instance.SendDataToServer("TapGuildAnnounce", "gid", myGuild.gid);
	}
	void OnBtnQuit()
	{
		WorldProxy.instance.SendDataToServer("TapGuildQuit", "gid", myGuild.gid);
	}
	void OnBtnApply()
	{
		WorldProxy.instance.SendDataToServer("TapGuildApply", "gid", myGuild.gid);
	}


	void Update()
	{
	}

	void Refresh(JsonData json)
	{
		labName.text = myGuild.name;
		labIntro.text = myGuild.intro;
		icon.SetGuild(myGuild);		
		labMbCnt.text = StrInfo.Format("{0}/{1}",myGuild.mb, ConstVal.GetVal("GuildMemMax"+myGuild.lv.ToString(), 50));

		labScore.text = myGuild.score.ToString();
		// Each kvPairs label takes the entry of "info" at the same index, so "info" needs at least
		// as many entries as there are labels.
		if(json.Keys.Contains("info"))
		{
			for (int i=0;i<kvPairs.Length;i++)
			{
				kvPairs[i].text = StrInfo.GetVal((string)json["info"][i]);
			}
		}
	}

	void InitDlg(JsonData json)
	{
		
		myGuild = new Guild();
		myGuild.FromJsonData(json["guild"]);
		Refresh(json);

		// True only when the role has guild data and its gid equals this guild's.
		bool isMyGuild = WorldProxy.instance.mainRole.guildData != null && myGuild.gid == WorldProxy.instance.mainRole.guildData.gid;
		if(isMyGuild)
		{
			// Shares this Guild as mainRole.myGuild, the source that DlgGuildSetting copies from.
			WorldProxy.instance.mainRole.myGuild = myGuild;
		}
		
		// Apply appears when the role has no guild data or its gid is empty.
		btnApply.gameObject.SetActive(WorldProxy.instance.mainRole.guildData == null || string.IsNullOrEmpty(WorldProxy.instance.mainRole.guildData.gid));
		btnQuit.gameObject.SetActive(isMyGuild);
		// Announce, process and setting each need membership and a positive server flag.
		btnAnnounce.gameObject.SetActive(isMyGuild&&LuaJson.GetInt(json, "enableAnnounce")>0);
		btnProcess.gameObject.SetActive(isMyGuild&&LuaJson.GetInt(json, "enableProcess")>0);
		btnInfo.gameObject.SetActive(isMyGuild&&LuaJson.GetInt(json, "enableSetting")>0);

		if(json.Keys.Contains("members"))
		{
			RefreshMembers(json["members"]);
		}
		else
		{
			// Without inline members, they are requested; a GuildMember event later fills the
			// list.
			WorldProxy.instance.SendDataToServer("LoadGuildMembers", "gid",myGuild.gid);
		}
	}
}
