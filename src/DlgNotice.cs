/*
 * Shows a notice dialog: Show opens the prefab, then passes the text through SendMessage to
 * InitDlg, which fills the label; the close button destroys the dialog.
 */
using LitJson;
using UnityEngine;

public class DlgNotice : MonoBehaviour
{
    public UILabel labNotice;
    public UIButton btnClose;

    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
    }

    void OnBtnClose()
    {
        Destroy(gameObject);
    }

    private void Update()
    {
        
    }

    private void InitDlg(JsonData jsonParam)
    {
        labNotice.text = DaldeDor.StrInfo.GetFormatVal((string)jsonParam["param"]);
    }

    public static void Show(string content)
    {
        GameObject dlg = DlgUtil.ShowDlg("dlg/dlgnotice", true);
        JsonData jsonParam = new JsonData();
        jsonParam["param"] = content;
        // SendMessage finds the private InitDlg by name, so renaming that method silently stops
        // the text from arriving.
        dlg.SendMessage("InitDlg", jsonParam);
    }
}
