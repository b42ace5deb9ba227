/*
 * Downloads every missing asset bundle and shows the progress. The coroutine first asks ResMgr
 * which files are needed, then prepares them one at a time, counting each one in down. Update
 * turns down/total into the bar value and the percentage text every frame. Close stops the
 * coroutine and removes the dialog. After completion the dialog closes itself after two seconds.
 */
using DaldeDor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DlgDownloadAllRes : MonoBehaviour
{
    public UIProgressBar bar;
    public UILabel labState;
    public UILabel labProg;
    public UILabel labCurFile;
    public UIButton btnClose;
    string tips = string.Empty;
    Coroutine coro;
    int down = 0;
    /// <summary>
    /// Starting at 1 counts the local check as one step, so the bar never divides by zero.
    /// </summary>
    int total = 1;
    // Start is called before the first frame update
    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        tips = StrInfo.GetVal("下载期间不要让手机黑屏、不要退出游戏、不要关闭界面。");
        coro = StartCoroutine(DownloadAllRes());
    }

    void OnBtnClose(){
        StopCoroutine(coro);
        Destroy(gameObject);
    }

    IEnumerator DownloadAllRes(){
        bar.value = 0;
        labState.text = StrInfo.GetFormatVal("正在检查本地文件");
        labProg.text = "0.0%";
        labCurFile.text = string.Empty;
        labCurFile.text = tips;
        yield return null;
        List<JsonFileInList> list = ResMgr.cs.AllResNeedDownload();
        // With three files, total becomes 4, and the down++ below marks the check as finished,
        // giving 25%.
        total += list.Count;
        down ++;
        yield return null;
        labState.text = StrInfo.GetFormatVal("正在下载……");
        foreach(JsonFileInList jf in list){
           // Each bundle is awaited before down is incremented, so the bar only advances on
           // finished files.
           yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(jf.name));
           down++;
        }
        labState.text =StrInfo.GetFormatVal("下载完成！");
        yield return new WaitForSeconds(2.0f);
        GameObject.Destroy(gameObject);

    }

    // Update is called once per frame
    void Update()
    {
        bar.value = down*1.0f/total;
        // bar.value 0.25 gives "25.00%".
        labProg.text = (bar.value*100).ToString("0.00") + "%";
        
    }
    public static void Show(){
        DlgUtil.ShowDlg("Dlg/DlgDownloadAllRes");
    }
}
