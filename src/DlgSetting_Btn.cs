/*
 * One button in DlgSetting's option list. SetOpt stores the parent dialog, the option index and
 * the localized label, and a tap passes that index back to the parent's OnTapBtn.
 */
using UnityEngine;
using DaldeDor;

public class DlgSetting_Btn : MonoBehaviour {
	public UILabel labBtn;

	private DlgSetting dlgParent;
	private int myOpt;

	void Start () {
		GetComponent <UIButton>().onClick.Add(new EventDelegate(OnBtnTap));
	}

	void OnBtnTap() {
		dlgParent.OnTapBtn (myOpt);
	}
	
	void Update () {
	
	}

	public void SetOpt(DlgSetting dlg, int opt, string lab, Color cr) {
		dlgParent = dlg;
		myOpt = opt;
		labBtn.text = StrInfo.GetVal (lab);
	}
}
