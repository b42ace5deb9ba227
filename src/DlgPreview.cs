/*
 * Shows a cloth preview dialog: Show loads the dlgpreview prefab and passes a cloth id to its
 * DlgClothPreview, InitDlg takes that id from JSON, and the back button destroys the dialog.
 */
using System;
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgPreview : MonoBehaviour
{
	public UIButton btnBack;
	public DlgClothPreview dcp;

	// Use this for initialization
	void Start ()
	{
		if (btnBack != null)
			btnBack.onClick.Add(new EventDelegate(delegate() {
			Destroy (gameObject);
		}));
	}

	// Update is called once per frame
	void Update ()
	{

	}

	private void InitDlg (JsonData json)
	{
		int clothId = 0;
		// An explicit clothId wins; otherwise the itemId is mapped to a cloth through
		// DlgClothPreview.GetPreviewId.
		if (json.Keys.Contains ("clothId")) {
			clothId = (int)json ["clothId"];
		} else {
			clothId = DlgClothPreview.GetPreviewId ((int)json ["itemId"]);
		}
		dcp.Preview (clothId);
	}

	public static void Show (int clothId)
	{
		GameObject obj = DlgUtil.ShowDlg ("Dlg/dlgpreview", true);
		obj.GetComponent<DlgPreview> ().dcp.Preview (clothId);
	}
}
