/*
 * Lists the current fight's text reports in a scroll view, adding only lines not shown yet. Start
 * wires the back button, shows the reports once, and then polls ShowReport every second starting
 * after 0.5 s. ShowContent creates one line prefab per report, stacks it 40 units below the
 * previous line, and keeps the view at its scrolled end.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;
using LitJson;
using Object = UnityEngine.Object;

public class FightReportBoard : MonoBehaviour
{
	public UIScrollView list;
	public UIButton btnBack;
	List<GameObject> listItems = new List<GameObject>();
	
	void Start ()
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		ShowReport();
		InvokeRepeating("ShowReport",0.5f,1.0f);
	}
	
	void OnBtnBack()
	{
		Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}
	void Update ()
	{	
	}
	
	public void ShowReport()
	{
		if(FightMonitor.cs.fight!=null)
		{
			// listItems.Count doubles as the number of reports already shown. With 3 shown and 5
			// reports, only indexes 3 and 4 are added.
			for(int i = listItems.Count;i < FightMonitor.cs.fight.fightreports.Count;i++)
			{
				ShowContent(FightMonitor.cs.fight.fightreports[i],0);
			}
		}
	}
	
	public void ShowContent(string content,float durationSeconds)
	{
		Object go = Resources.Load("prefab/fightreportline");
		GameObject goItem = Object.Instantiate(go) as GameObject;
		goItem.transform.parent = list.transform;
		goItem.transform.localScale = Vector3.one;
		// Each line sits 40 units lower: the first at y=74, the second at 34, the third at -6.
		goItem.transform.localPosition = new Vector3(0,74-listItems.Count*40,0);
		goItem.GetComponent<FightReportLine>().SetContent(content);
		listItems.Add(goItem);
		list.ResetPosition();
		if(list.shouldMoveVertically)
		{
			// Applied only when the content overflows, so the newest line stays in view.
			list.verticalScrollBar.value = 1f;
			list.UpdatePosition();
		}
	}
	
	
	public static void Show()
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFightReport",true);
		go.transform.parent = FightMonitor.cs.transform;
	}
}
