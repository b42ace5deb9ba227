/*
 * Lets the player page through a list of items and pick one to use in a fight. Show spawns the
 * dialog and hands it the list, callback, starting item and pet through SetData. SetItemInfo
 * redraws the item at curBall, the arrow buttons move curBall with wrap-around, and Use passes the
 * chosen item to the callback and closes.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;
using LitJson;

public class DlgFight_UseItem : MonoBehaviour 
{
	//在此创建公共变量
	public UIButton btnUse;
	public UIButton btnBack;
	public UIButton btnLeft;
	public UIButton btnRight;
	public UILabel labItemName;
	public UILabel labItemCnt;
	public UILabel labItemDesc;
	public UISprite sprItem;
	public UILabel labTitle;
	public UISprite sprTitle;
	//在此创建私有变量
	private int curBall;
	private List<ItemData> balls;
	private DelegateOnSetUseItemParam myCallback;
	private PetData myPet;

	//在此进行初始化
	private static string[] titleName = new string[]{"HP/PP回复", "状态治愈", "精灵球", "战斗道具"};
	private static string[] titleSpr = new string[]{"bag_title_recover", "bag_title_tree", "bag_title_learning", "bag_title_thing"};
	private void Start () 
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnUse.onClick.Add(new EventDelegate(OnBtnUse));
		btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
		btnRight.onClick.Add(new EventDelegate(OnBtnRight));
	}

	//在此添加触发函数
	private void OnBtnBack()
	{
		Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}

	/// <summary>
	/// titleIdx picks from the two four-entry title arrays, so it must be 0 to 3. curItem is
	/// matched by reference, and if it is not in the list, curBall keeps its previous value.
	/// </summary>
	private void SetData(int titleIdx, List<ItemData> listItems, DelegateOnSetUseItemParam callback, ItemData curItem, PetData pet)
	{
		labTitle.text = titleName[titleIdx];
		sprTitle.spriteName = titleSpr[titleIdx];
		myCallback = callback;
		myPet = pet;
		balls = listItems;
		if(curItem == null)
		{
			curBall = 0;
		}
		else
		{
			for (int i = 0; i < balls.Count; i++) 
			{
				if(balls[i] == curItem)
				{
					curBall = i;
					break;
				}
			}
		}

		SetItemInfo();
	}

	private void SetItemInfo()
	{
		// The arrows appear only when there is more than one item. The list must not be empty,
		// since balls[curBall] is read.
		btnLeft.gameObject.SetActive(balls.Count > 1);
		btnRight.gameObject.SetActive(balls.Count > 1);
		ItemData item = balls[curBall];
		labItemName.text = item.info.GetName();
		labItemCnt.text = "x" + item.cnt.ToString();
		labItemDesc.text = item.info.GetDesc();
		sprItem.spriteName = item.info.icon;
		if(item.info.atlas > 0)
		{
			sprItem.atlas = ResMgr.atlasItem1;
		}
	}

	private void OnBtnUse()
	{
		myCallback(myPet, balls[curBall], null);
		OnBtnBack();
	}

	private void OnBtnLeft()
	{
		curBall--;
		// Wraps around: with three items, pressing left at index 0 selects index 2.
		if(curBall < 0)
		{
			curBall = balls.Count - 1;
		}
		SetItemInfo();
	}

	private void OnBtnRight()
	{
		curBall++;
		if(curBall >= balls.Count)
		{
			curBall = 0;
		}
		SetItemInfo();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	//在此添加静态函数
	public static void Show(int titleIdx, List<ItemData> listItems, DelegateOnSetUseItemParam callback, ItemData curItem, PetData pet)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_UseItem", true);
		go.transform.parent = FightMonitor.cs.transform;
		go.GetComponent<DlgFight_UseItem>().SetData(titleIdx, listItems, callback, curItem, pet);
	}

}
