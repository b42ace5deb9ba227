/*
 * One row of the guild list: SetData stores the Guild and fills in the name, score, member count
 * over the level's cap, icon and level. Tapping the row sends TapBtnGuildInfo carrying that
 * guild's gid.
 */
using DaldeDor;
using UnityEngine;

public class DlgGuildList_Item : MonoBehaviour
{
	public UILabel labName;
	public GuildIcon icon;
	public UILabel labMemberCnt;
	public UILabel labScore;
	public UILabel labLv;
	Guild myGuild;
	void Start() 
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}
	
	void OnTap()
	{
		// Reads myGuild, so SetData must already have run.
		WorldProxy.instance.SendDataToServer("TapBtnGuildInfo", "gid", myGuild.gid);
	}

	
	void Update() 
	{
	}
	
	public void SetData(Guild guild)
	{
		myGuild = guild;
		labName.text = guild.name;
		labScore.text = guild.score.ToString();
		// The cap key is built from the level, for example "GuildMemMax2" for level 2, falling
		// back to 50.
		labMemberCnt.text = StrInfo.Format("{0}/{1}",guild.mb, ConstVal.GetVal("GuildMemMax"+guild.lv.ToString(), 50));
		
		icon.SetGuild(guild);
		labLv.text = string.Format("Lv.{0}", myGuild.lv);
	}
}
