/*
 * Shows a titled list of toggle options with OK and Cancel buttons and reports the choice. Show
 * builds the JSON from a title and option strings, calls InitDlg to create one toggle row per
 * option and stores the callback. Selecting a row records its index under sel. OK and Cancel add
 * resp 0 or 1 and pass the JSON to the callback, or to the server as DlgOptionsResp when no
 * callback was given, then close the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgOptions:MonoBehaviour
{
	// 通过面板编辑注入的对象
	public UIButton btnOK;
	public UIButton btnCancel;
	public UIScrollView listOpts;
	public UILabel labTitle;

	LitJson.JsonData myJson;

	DelegateObjParam callback=null;
	/// <summary>
	/// Stays -1 until a toggle is turned on; until then the JSON has no sel key.
	/// </summary>
	int curSel=-1;

	void Start()
	{
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
	}

	void OnBtnOK()
	{
		myJson["resp"]=0;
		if (callback == null) 
		{
			WorldProxy.instance.SendDataToServer ("DlgOptionsResp", myJson);	
		}
		else
		{
			callback (myJson);
		}
		Destroy (gameObject);
	}

	void OnBtnCancel()
	{
		myJson["resp"]=1;
		if (callback == null) 
		{
			WorldProxy.instance.SendDataToServer ("DlgOptionsResp", myJson);	
		}
		else
		{
			callback (myJson);
		}
		Destroy (gameObject);
	}

	void OnSelOpt()
	{
		if (UIToggle.current.value) 
		{
			// InitDlg names each row by its index, so the name converts back to the option index.
			curSel=Convert.ToInt32(UIToggle.current.name);
			myJson["sel"]=curSel;
			// optsinfo takes precedence and shows that option's text; only without it does
			// optsonsel forward the selection to the server.
			if (myJson.Keys.Contains ("optsinfo")) 
			{
				DlgMsg.Show ((string)myJson ["optsinfo"] [curSel], 10f);
			}
			else if (myJson.Keys.Contains ("optsonsel"))
			{
				WorldProxy.instance.SendDataToServer ("DlgOptionsOnSelOpt", myJson);
			}
		}
	}

	void Update()
	{
	}
		
	// 外部设置初始数据
	void InitDlg(LitJson.JsonData json)
	{
		this.myJson = json;
		labTitle.text = (string)myJson["title"];
		GameObject goTemplate = (GameObject)Resources.Load ("Dlg/Prefab/DlgOptions_Item");
		for (int i = 0; i < myJson["opts"].Count; ++i) 
		{
			GameObject goResultPiece = Instantiate(goTemplate,listOpts.transform) as GameObject;
			// childCount already includes the new row, so in an empty list the first option sits
			// at y -72 and the second at -144.
			goResultPiece.transform.localPosition = new Vector3(0,-listOpts.transform.childCount * 72);
			goResultPiece.name = i.ToString ();
			goResultPiece.GetComponentInChildren<UILabel> ().text = (string)myJson["opts"] [i];
			goResultPiece.GetComponent<UIToggle> ().onChange.Add (new EventDelegate (OnSelOpt));
		}
		listOpts.ResetPosition ();
	}

	public static void Show(string title,List<string> opts,DelegateObjParam callback)
	{
		LitJson.JsonData json = new LitJson.JsonData ();
		json ["title"] = title;
		LitJson.JsonData jsonOpts = new LitJson.JsonData ();
		jsonOpts.SetJsonType (LitJson.JsonType.Array);
		for (int i = 0; i < opts.Count; ++i) 
		{
			jsonOpts.Add (opts [i]);
		}
		json ["opts"] = jsonOpts;
		GameObject ui=DlgUtil.ShowDlg ("Dlg/DlgOptions",true);
		DlgOptions dlgScript = ui.GetComponent<DlgOptions> ();
		dlgScript.InitDlg (json);
		// The callback is read only on OK or Cancel, so assigning it after InitDlg is enough.
		dlgScript.callback = callback;
	}
}
