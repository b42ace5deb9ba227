/*
 * A simple title-and-text popup, filled either through Show or through InitDlg's JSON. Text goes
 * through StrInfo.GetFormatVal before display.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Linq;

public class DlgIntro : MonoBehaviour
{
	public UILabel labTitle;
	public UILabel labIntro;
	public UIButton btnClose;

	void Start()
	{
		btnClose.onClick.Add(new EventDelegate(() =>
		{
			Destroy(gameObject);
		}));
	}

	void Update()
	{
	}

	void InitDlg (JsonData json)
	{
		// Only keys that are present overwrite the labels; any other label keeps its prefab text.
		if (json.Keys.Contains("title"))
			labTitle.text = StrInfo.GetFormatVal((string)json["title"]);
		if (json.Keys.Contains("intro"))
			labIntro.text = StrInfo.GetFormatVal((string)json["intro"]);
	}

	public static void Show(string title, string intro)
	{
		GameObject go = DlgUtil.ShowDlg("dlg/dlgintro", true);
		DlgIntro p = go.GetComponent<DlgIntro>();
		p.labTitle.text = StrInfo.GetFormatVal(title);
		p.labIntro.text = StrInfo.GetFormatVal(intro);
	}
}
