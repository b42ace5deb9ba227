/*
 * DoEffect shows the transition dialog and destroys it after 2 s. 1.5 s after it starts, the
 * dialog opens the fight panel.
 */
using UnityEngine;

public class SE_BlackToFight : MonoBehaviour
{
    void Start()
    {
        Invoke("ShowFight", 1.5f);
    }

    void Update()
    {
    }

    void ShowFight()
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/PanelFight", true);
    }

    public static void DoEffect()
    {
        GameObject go = DlgUtil.ShowDlg("Se/SE_BlackToFight", true);
        Destroy(go, 2f);
    }
}
