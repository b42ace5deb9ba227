/*
 * Asks the player to confirm giving up the fight. The confirm button sends a fight action with
 * code 4 and an empty "s" field through UIFight, then closes; the other button only closes.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgFightSurrender : MonoBehaviour 
{
	//在此创建公共变量
	public UILabel labSurrender;
	public UIButton btnSurrender;
	public UIButton btnNo;

	//在此进行初始化
	private void Start () 
	{
		btnSurrender.onClick.Add(new EventDelegate(OnBtnSurrender));
		btnNo.onClick.Add(new EventDelegate(OnBtnNo));
		labSurrender.text = StrInfo.GetFormatVal("要放弃对战，\n直接投降吗？");
	}

	//在此添加触发函数
	private void OnBtnSurrender()
	{
		FightAction fa = new FightAction();
		fa.action = 4;
		fa.json["s"] = string.Empty;
		UIFight.cs.SendFightAction(fa);
		Destroy(gameObject);
	}

	private void OnBtnNo()
	{
		Destroy(gameObject);
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	//在此添加静态函数
	public static void Show()
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_Surrender", true);
		// Parented under FightMonitor's transform, like the other fight dialogs.
		go.transform.parent = FightMonitor.cs.transform;
	}

}
