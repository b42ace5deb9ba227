/*
 * Short-lived tip popup. Show creates it, fills the title and description, and destroys it after
 * three seconds unless the close button does so first.
 */
using SLua;
using UnityEngine;

public class DlgTips : MonoBehaviour {
    public UILabel labName;
    public UILabel labDesc;
    public UIButton btnClose;

	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
	}

    void OnBtnClose() {
        Destroy(this.gameObject);
    }
	
	// Update is called once per frame
	void Update () {
	}

    void SetTips(string name, string desc) {
        // The [ffff00] prefix is an NGUI color tag applied to the title only.
        labName.text = "[ffff00]"+DaldeDor.StrInfo.GetFormatVal(name);
        labDesc.text = DaldeDor.StrInfo.GetFormatVal(desc);
    }

    public static void Show(string name, string desc) {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgTips");
        go.GetComponent<DlgTips>().SetTips(name, desc);
        Object.Destroy(go, 3.0f);
    }

    public static void Show(string desc) {
        Show(string.Empty, desc);
    }
}
