/*
 * Shows a busy overlay with one shared instance tracked in a static field. Show creates the
 * overlay or updates its message, and Hide removes it by object name.
 */
using UnityEngine;

public class DlgBusy : MonoBehaviour 
{    
    static DlgBusy cs = null;
    public UILabel labMessage;

    // Use this for initialization
    void Start()
    {
        // Only the first instance registers; OnDestroy clears the field only when that same
        // instance goes.
        if (cs == null)
            cs = this;
    }

    // Update is called once per frame
    void Update() {

    }

    void OnDestroy()
    {
        if (cs == this) cs = null;
    }

    public static void Show(string msg = null) 
    {
        if (cs == null)
        {
            GameObject _busy = DlgUtil.ShowDlg("Dlg/DlgBusy", false);
           
            // The fixed name is what Hide passes to DlgUtil.HideDlg, so the two must match.
            _busy.name = "DlgBusy";
            if (!string.IsNullOrEmpty(msg))
            {
                _busy.GetComponent<DlgBusy>().labMessage.text = msg;
            }
        }
        else {
            // Unlike the creation path, this sets the text even when msg is null or empty.
            cs.labMessage.text = msg;
        }
    }

    public static void Hide() {
        DlgUtil.HideDlg("DlgBusy");
    } 
}
