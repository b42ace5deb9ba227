/*
 * Shows the PvP rules text in a closable dialog.
 */
using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpRuleInfo : MonoBehaviour
{
    public UILabel labRule;
    public UIButton btnClose;
    // Use this for initialization
    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(this, "OnBtnClose"));
        // The text is the localized value under the "pvp_rule" key.
        labRule.text = StrInfo.GetVal("pvp_rule");
    }
    void OnBtnClose()
    {
        Destroy(gameObject);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgPvpRuleInfo", true);
    }
}
