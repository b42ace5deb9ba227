/*
 * Searches for players to add as friends. The search button sends a "SearchRole" request tagged
 * "AddFriend", for which Start calls MonitorEvent. OnSearchRole then lists one DlgFriendItem per
 * returned role id, or shows a not-found label.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgFriendAdd : MonitorBase 
{
	//在此创建公共变量
	public UIButton btnBack;
	public UIButton btnSearch;
	public UIScrollView list;
	public UIInput input;
	public UILabel labRes;

	//在此进行初始化
	private void Start () 
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
		input.onChange.Add(new EventDelegate(OnInputChange));
		input.defaultText = StrInfo.GetVal("请输入名字或ID查找");
		MonitorEvent("SearchRole");
		labRes.gameObject.SetActive(false);
	}

	private void OnInputChange()
	{
		// Typing again hides the previous not-found notice.
		labRes.gameObject.SetActive(false);
	}

	//在此添加触发函数
	private void OnBtnBack()
	{
		Destroy(gameObject);
	}

	private void OnBtnSearch()
	{
		NGUITools.DestroyChildren(list.transform);

		// Trims the input and strips emoji; if nothing is left, a hint is shown instead of
		// sending.
		string keyWord = StrInfo.FilterEmoji(input.value.Trim());
		if(string.IsNullOrEmpty(keyWord))
		{
			DlgMsg.Show(StrInfo.GetVal("请输入名字或ID查找"), 3f, null);
			return;
		}
		JsonData json = new JsonData();
		json["key"] = keyWord;
		json["for"] = "AddFriend";
		json["t"] = Timer.TimestampNow();
		WorldProxy.instance.SendDataToServer("SearchRole", json);
		DlgMsg.Show(StrInfo.GetVal("请稍候……"), 3f, null);
	}

	private void OnSearchRole(WorldEvent oneEvent)
	{
		JsonData json = oneEvent.json;
		// Results tagged for anything other than "AddFriend" are ignored.
		if((string)json["for"] == "AddFriend")
		{
			NGUITools.DestroyChildren(list.transform);
			// "res" is read as a list of role ids, and an empty list shows the not-found notice.
			if(json["res"].Count == 0)
			{
				labRes.gameObject.SetActive(true);
				labRes.text = StrInfo.GetVal("没找到相关的玩家");
			}else{
				for (int i = 0; i < json["res"].Count; i++) 
				{
					DlgFriendItem go = DlgFriendItem.Create(list, (int)json["res"][i]);
				}
			}



		}
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	//在此添加静态函数
	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/DlgFriendAdd", true);
	}
}
