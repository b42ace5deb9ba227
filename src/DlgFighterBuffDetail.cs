/*
 * Pops up a box with a name and a description over the fight screen. Show spawns it under
 * FightMonitor and fills both labels, and the back button closes it with a sound.
 */
using UnityEngine;
using DaldeDor;

public class DlgFighterBuffDetail : MonoBehaviour 
{
	//在此创建公共变量
	public UILabel labBuffName;
	public UILabel labBuffIntro;
	public UIButton btnBack;

	//在此进行初始化
	private void Start () 
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
	}

	//在此添加触发函数
	private void OnBtnBack()
	{
		Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	private void SetContent(string buffName, string buffIntro)
	{
		labBuffName.text = buffName;
		// Turns literal backslash-n sequences in the text into real line breaks.
		labBuffIntro.text = buffIntro.Replace("\\n", "\n");
	}

	//在此添加静态函数
	public static void Show(string buffName, string buffIntro)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFighterBuffDetail", true);
		go.transform.parent = FightMonitor.cs.transform;
		DlgFighterBuffDetail dlg = go.GetComponent<DlgFighterBuffDetail>();
		dlg.SetContent(buffName, buffIntro);
	}

}
