/*
 * Shows the bundled license text and reports the player's answer to a caller-supplied callback, 1
 * for accept and 0 for cancel, after which the dialog destroys itself.
 */
using UnityEngine;

public class DlgLicense : MonoBehaviour
{
    public UIButton btnAccept;
    public UIButton btnCancel;
    public UILabel labContent;

    private DaldeDor.DelegateIntParam callback;

    // Use this for initialization
    void Start()
    {
        labContent.text = Resources.Load<TextAsset>("license").text;

        btnAccept.onClick.Add(new EventDelegate(OnBtnAccept));
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
    }

    void OnBtnAccept()
    {
        this.callback(1);
        Destroy(this.gameObject);
    }

    void OnBtnCancel()
    {
        this.callback(0);
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Both button handlers call the stored callback directly, so it must be set before either
    /// button is tapped.
    /// </summary>
    public static void Show(DaldeDor.DelegateIntParam callback)
    {
        GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgLicense", true);
        DlgLicense cs = goDlg.GetComponent<DlgLicense>();
        cs.callback = callback;
    }

}
