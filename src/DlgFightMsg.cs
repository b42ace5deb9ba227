/*
 * Shows a short fight message that removes itself after a countdown, with at most one on screen at
 * a time. Show destroys the message shown before it, spawns a new dialog and passes the text and
 * duration to ShowMsg. Update then counts the remaining life down each frame.
 */
using UnityEngine;

public class DlgFightMsg : MonoBehaviour 
{
	//在此创建公共变量
	public UILabel labMsg;
	public UIButton btnBg;

	private static GameObject lastObj = null;
	private float lifeDuration = 1.5f;

	//在此进行初始化
	private void Start () 
	{
		btnBg.onClick.Add(new EventDelegate(OnBtnBg));
		// The collider is disabled, so the background button takes no touches while the message is
		// up.
		btnBg.GetComponent<Collider2D>().enabled = false;
	}

	//在此添加触发函数
	private void OnBtnBg()
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
		if(lifeDuration > 0f)
		{
			lifeDuration -= Time.deltaTime;
			if(lifeDuration <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}

	void OnDestroy()
	{
		if(lastObj == this)
		{
			lastObj = null;
		}
	}

	private void ShowMsg(string msg, float duration)
	{
		if(duration <= 0f)
		{
			// A duration of zero or less falls back to 1.5 seconds.
			lifeDuration = 1.5f;
		}else{
			lifeDuration = duration;
		}

		labMsg.text = msg.Replace("\\n", "\n");
	}

	//在此添加静态函数
	public static GameObject Show(string msg, float duration)
	{
		if(lastObj != null)
		{
			Destroy(lastObj);
		}
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFightMsg", false);
		lastObj = go;
		go.GetComponent<DlgFightMsg>().ShowMsg(msg, duration);
		return go;
	}

}
