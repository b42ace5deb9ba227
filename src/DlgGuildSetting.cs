/*
 * Edits the main role's current guild. Start builds guildNew from mainRole.myGuild's JSON, so
 * edits land on a separate object until saved. The controls mirror DlgGuildCreate, with the same
 * type range of 0 to 2 and the same badge cap. Save sends UpdateGuildSetting and closes at once,
 * without waiting for a reply.
 */
using DaldeDor;
using UnityEngine;

public class DlgGuildSetting : MonoBehaviour
{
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
	public UIButton btnSave;
	public UIButton btnClose;
	
	Guild guildNew;
	
	void Start()
	{
		guildNew = new Guild();
		// Going through ToJsonData and FromJsonData fills a new Guild, so canceling leaves
		// mainRole.myGuild unchanged.
		guildNew.FromJsonData(WorldProxy.instance.mainRole.myGuild.ToJsonData());
		
		btnSetIcon.onClick.Add(new EventDelegate(OnSetIcon));

		icon.SetGuild(guildNew);
		labType.text = StrInfo.GetVal(DlgGuildCreate.guild_type_str[guildNew.tp]);
		labBadge.text = guildNew.badge.ToString();
		guildName.value = guildNew.name;
		guildIntro.value = guildNew.intro;
		btnTypeLeft.onClick.Add(new EventDelegate(OnBtnTypeLeft));
		btnTypeRight.onClick.Add(new EventDelegate(OnBtnTypeRight));
		btnBadgeLeft.onClick.Add(new EventDelegate(OnBtnBadgeLeft));
		btnBadgeRight.onClick.Add(new EventDelegate(OnBtnBadgeRight));
		btnSave.onClick.Add(new EventDelegate(OnBtnSave));
		btnClose.onClick.Add(new EventDelegate(()=>{
			GameObject.Destroy(this.gameObject);
		}));

		guildName.characterLimit = ConstVal.GetVal("GuildNameMaxLen", 3);
		// The name field takes taps only when EnableSetGuildName is above 0; with the default of
		// 0, the name stays locked.
		guildName.GetComponent<BoxCollider2D>().enabled = ConstVal.GetVal("EnableSetGuildName", 0)>0;
	}

	void OnBtnSave()
	{
		// Unlike the create dialog, the name is not trimmed here.
		guildNew.name = guildName.value;
		guildNew.intro = guildIntro.value;
		WorldProxy.instance.SendDataToServer("UpdateGuildSetting", guildNew.ToJsonData());
		GameObject.Destroy(this.gameObject);
	}
	
	void OnSetIcon()
	{
		DlgGuildIcon.Show(guildNew, OnIconSet);
	}
	
	void OnIconSet()
	{
		icon.SetGuild(guildNew);
	}
	
	
	void OnBtnTypeLeft()
	{
		if(guildNew.tp > 0)
		{
			guildNew.tp--;
			labType.text = StrInfo.GetVal(DlgGuildCreate.guild_type_str[guildNew.tp]);
		}
	}
	
	void OnBtnTypeRight()
	{
		if(guildNew.tp < 2)
		{
			guildNew.tp++;
			labType.text = StrInfo.GetVal(DlgGuildCreate.guild_type_str[guildNew.tp]);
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
		if(guildNew.badge < ConstVal.GetVal("MaxGuildNeedBadge", 16))
		{
			guildNew.badge++;
			labBadge.text = guildNew.badge.ToString();
		}
	}


	void Update()
	{
	}

	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/DlgGuildSetting",true);
	}
}
