/*
 * Lets the player pick a frame or a picture for a guild's icon. Show stores the Guild and a
 * callback, and Start then draws the preview from that guild. Each tab rebuilds the grid, and
 * every cell's toggle writes its numeric GameObject name into guild.icon_frame or guild.icon
 * before the preview redraws. Closing destroys the dialog, and OnDestroy then invokes the callback
 * so the opener can redraw its own icon.
 */
using DaldeDor;
using System;
using UnityEngine;

public class DlgGuildIcon : MonoBehaviour
{
	public UIButton btnClose;
	public GuildIcon icon;
	public UIToggle[] tog;
	public UIScrollView listView;
	
	Guild guild;
	DelegateNoParam callbackFunc;
	
	void Start()
	{
		btnClose.onClick.Add(new EventDelegate(()=>{
			GameObject.Destroy(this.gameObject);
		}));
		
		icon.SetGuild(guild);
		
		tog[0].onChange.Add(new EventDelegate(OnTog));
		tog[0].name = "0";
		tog[1].onChange.Add(new EventDelegate(OnTog));
		tog[1].name = "1";
	}
	
	void OnTog()
	{
		if (UIToggle.current.value)
		{
			// The names "0" and "1" assigned in Start turn back into the tab index here.
			int curIndex = Convert.ToInt32(UIToggle.current.name.Substring(0,1));
			curTab = curIndex;
				RefreshList();
		}
	}
	
	void OnDestroy()
	{
		callbackFunc();
	}
	
	/// <summary>
	/// Starts at -1 so that the first tab chosen always triggers a refresh.
	/// </summary>
	int curTab = -1;//0表示头像框，1表示头像
	
	//点击框
	void OnBtnFrame()
	{
		if(curTab != 0)
		{
			curTab = 0;
			RefreshList();
		}
	}
	
	//点击头像
	void OnBtnIcon()
	{
		if(curTab != 1)
		{
			curTab = 1;
			RefreshList();
		}
	}
	
	
	
	void RefreshList()
	{
		NGUITools.DestroyChildren(listView.transform);
		
		GameObject prefabItem = Resources.Load("Dlg/prefab/dlgguildicon_item") as GameObject;
		if(curTab == 0)
		{
			// Frame ids are i+10*j, which runs from 11 to 105; for example, i=2 and j=3 gives 32,
			// placed at x -124, y -390.
			for(int i=1;i<=5;i++)
			{
				for(int j=1;j<=10;j++)
				{
					var goItem = GameObject.Instantiate(prefabItem, listView.transform) as GameObject;
					// The name carries the frame id that OnTapFrame later parses.
					goItem.gameObject.name = (i+10*j).ToString();
					goItem.GetComponent<DlgGuildIcon_Item>().iconFrame.SetData(i+10*j, 0);
					goItem.transform.localPosition = new Vector3((i-3)*124, -j*130, 0);
					goItem.GetComponent<DlgGuildIcon_Item>().tog.onChange.Add(new EventDelegate(OnTapFrame));
					goItem.GetComponent<DlgGuildIcon_Item>().sprPet.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			for(int i=0;i<5;i++)
			{
				// The number of icon rows comes from config, defaulting to 10.
				for(int j=0;j<ConstVal.GetVal("MaxGuildIconLines", 10);j++)
				{
					// For example, i=0 and j=0 give 100, and i=4 and j=1 give 1000; x=(i-2)*124
					// centers the five columns.
					int iconId = (1+i+5*j)*100;
					var goItem = GameObject.Instantiate(prefabItem, listView.transform) as GameObject;
					goItem.gameObject.name = iconId.ToString();
					goItem.GetComponent<DlgGuildIcon_Item>().iconFrame.gameObject.SetActive(false);
					goItem.transform.localPosition = new Vector3((i-2)*124, -j*130, 0);
					goItem.GetComponent<DlgGuildIcon_Item>().tog.onChange.Add(new EventDelegate(OnTapIcon));
					ResMgr.cs.SetPetHeadIcon(PetInfo.GetInfo(iconId),goItem.GetComponent<DlgGuildIcon_Item>().sprPet);
				}
			}        
		}

		listView.ResetPosition();
	}
	
	void OnTapFrame()
	{
		if(UIToggle.current.value)
		{
			// The entire name is parsed as the frame id.
			guild.icon_frame = Convert.ToInt32(UIToggle.current.name);
			icon.SetGuild(guild);
		}
	}
	
	void OnTapIcon()
	{
		if(UIToggle.current.value)
		{
			guild.icon = Convert.ToInt32(UIToggle.current.name);
			icon.SetGuild(guild);
		}
	}
	
	void Update() 
	{
	}
	
	
	
	public static void Show(Guild g, DelegateNoParam callback)
	{
		var vGo = DlgUtil.ShowDlg("Dlg/DlgGuildIcon",true);
		var vDlg = vGo.GetComponent<DlgGuildIcon>() as DlgGuildIcon;
		vDlg.guild = g;
		vDlg.callbackFunc = callback;
	}
}
