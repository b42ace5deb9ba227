/*
 * Opens the handbook's region list: one button for each region whose total is positive, plus a
 * global button. Tapping a region parses the button's GameObject name as the region id and opens
 * DlgHandbookArea for it.
 */
using System;
using DaldeDor;
using UnityEngine;

public class DlgHandbook : MonoBehaviour
{
	public UIButton btnBack;
	
	public UIButton btnGlobal;
	public UIScrollView listArea;

	void Start()
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnGlobal.onClick.Add(new EventDelegate(OnBtnGlobal));
		btnGlobal.GetComponent<HandbookGenItem>().SetGlobal();

		GameObject prefabItem = Resources.Load("Dlg/Prefab/HandbookGenItem") as GameObject;
		int index=0;
		foreach(RegionInfo ri in InfoMgr<RegionInfo>.table.Values)
		{
			// Regions with a total of 0 or less get no row and use up no index.
			if(ri.total <= 0)
				continue;

			GameObject goItem = GameObject.Instantiate(prefabItem) as GameObject;
			goItem.transform.parent = listArea.transform;
			goItem.transform.localScale = Vector3.one;
			// Rows step down 86 units from y 256, so index 0 sits at 256 and index 1 at 170.
			goItem.transform.localPosition = new Vector3(0, 256-index*86, 0);
			index++;
			
			goItem.GetComponent<HandbookGenItem>().SetRegion(ri);
			goItem.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapArea));
		}
	}

	void OnBtnBack()
	{
		GameObject.Destroy(this.gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}

	void OnBtnGlobal()
	{
		DlgHandbookGlobal.Show();
	}

	void OnTapArea()
	{
		var strAreaId = UIButton.current.name;
		// Relies on the button's name holding a numeric region id.
		var areaId = Convert.ToInt32(strAreaId);
		DlgHandbookArea.Show(areaId);
	}

	void Update()
	{
	}

	
	public static void Show()
	{
		// Gated on quest 25 being done; otherwise a message shows for 5 seconds and no dialog
		// opens.
		if(!WorldProxy.instance.mainRole.questMgr.QuestDone(25))
		{
			DlgMsg.Show(StrInfo.GetFormatVal("我还没有获得图鉴，所以现在还没有办法查看"), 5,null);
			return;
		}
		
		DlgUtil.ShowDlg("Dlg/DlgHandbook",true);
	}
}
