using UnityEngine;
using DaldeDor;

public class DlgFightLose : MonoBehaviour 
{
	//在此创建公共变量
	public UILabel labMsg;

	//在此进行初始化
	private void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	//在此添加静态函数
	public static void Show(string msg)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/dlgfightLose", false);
		go.GetComponent<DlgFightLose>().labMsg.text = msg;
		// Not parented to the fight. It removes itself after 4 seconds.
		Destroy(go, 4f);
	}
}
