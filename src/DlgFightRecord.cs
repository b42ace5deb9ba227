/*
 * Shows one fight record in a dialog. Show spawns the prefab and stores the record on it, and
 * Start later builds a single FightRecordItem from it whose view callback closes the dialog.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgFightRecord : MonoBehaviour 
{
	//在此创建公共变量
	public UIButton btnClose;
	public GameObject itemParent;

	private FightRecord fr;

	//在此进行初始化
	private void Start () 
	{
		btnClose.onClick.Add(new EventDelegate( ()=>{Destroy(gameObject);} ));
		if(fr != null)
		{
			FightRecordItem.Create(itemParent.transform, Vector3.zero, fr).callbackOnView = (()=>{
				Destroy(gameObject);
			});
		}
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	void InitDlg(JsonData json)
	{
		if(json.Keys.Contains("fr"))
		{
			fr = new FightRecord();
			fr.FromJsonData(json["fr"]);
		}
	}

	//在此添加静态函数
	public static void Show(FightRecord fr)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgFightRecord", true);
		// This is assigned right after spawning, and Start runs before the dialog's first frame,
		// so it sees this record.
		go.GetComponent<DlgFightRecord>().fr = fr;
	}
}
