/*
 * Shows a single map-loading progress bar that callers advance through static methods, and offers
 * a repair button if progress stalls. The static cs points at the live instance. Show replaces any
 * old instance, and OnDestroy clears the pointer.
 */
using DaldeDor;
using UnityEngine;

public class DlgLoadingMap : MonoBehaviour
{
    public UILabel labTips;
    public UIProgressBar bar;
    public UIButton btnException;

    static DlgLoadingMap cs;

    float prog = 0;

    // Use this for initialization
    void Start()
    {
        cs = this;
        btnException.onClick.Add(new EventDelegate(OnBtnException));
        btnException.gameObject.SetActive(false);

        // Checks run every 5 seconds, starting 5 seconds in.
        InvokeRepeating("CheckProgress", 5f, 5f);
    }

    void CheckProgress()
    {
        // A rise of at most 0.005 since the last sample (for example 0.40 to 0.404) counts as
        // stalled; the button is shown once and checking stops.
        if (Mathf.Abs(prog - bar.value) <= 0.005f)
        {
            btnException.gameObject.SetActive(true);
            CancelInvoke("CheckProgress");
        }
        prog = bar.value;
    }

    void OnBtnException()
    {
        DlgConfirm.Show("加载地图卡住了？\n点【确定】尝试资源修复并重新登录，【取消】则继续等待", OnConfirmClean);
    }

    void OnConfirmClean(object param, int resp)
    {
        // Only a response of 0 acts: both local version markers are reset, the connection is shut
        // down and the dialog is removed.
        if (resp == 0)
        {
            ResMgr.cs.SetVerResLocal("00000000");
            ResMgr.cs.SetVerDataLocal("00000000");
            WorldProxy.instance.tcpConn.Shutdown();
            Destroy(this.gameObject);

            // 显示logo
            if (MapMonitor.cs != null && MapMonitor.cs.goLogo != null)
                MapMonitor.cs.goLogo.SetActive(true);
        }
    }

    void OnDestroy()
    {
        if (cs == this)
            cs = null;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void Step(int step)
    {
        if (cs != null)
        {
            // Step is given in percent: Step(25) adds 0.25 to the bar.
            cs.bar.value += step / 100f;
        }
    }

    public static void Hide()
    {
        if (cs != null)
            Object.Destroy(cs.gameObject);
    }

    public static DlgLoadingMap Show(string tips)
    {
        Hide();
        GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgLoadingMap", true);
        DlgLoadingMap cs = goDlg.GetComponent<DlgLoadingMap>();
        DlgLoadingMap.cs = cs;
        cs.bar.value = 0;
        cs.labTips.text = tips;
        return cs;
    }
}
