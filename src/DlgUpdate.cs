/*
 * Compares the client and resource versions with the server list and downloads changed resources
 * before static data loads. Start builds a Downloader and a DownMgr that point at the update URL
 * for the resource version and platform, then polls both every 0.1 s while DoCheck decides what to
 * do. A game-version mismatch only shows a message. A resource-version mismatch starts the
 * download, and a successful download writes ver.txt and opens DlgLoadStaticData. When the
 * versions match, the dialog goes straight to DlgLoadStaticData.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using System.IO;
using System;

public class DlgUpdate : MonoBehaviour {
    public UIProgressBar bar;
    public UILabel labState;
    public UILabel labProg;
    public UILabel labCurFile;
    public Downloader loader;
    public DownMgr downMgr;

    public static bool forceDownloadAll = false;

    // Use this for initialization
    void Start () {
        bar.gameObject.SetActive(false);
        labState.text = StrInfo.GetVal("lab_check_update");
        StartCoroutine(DoCheck());
        loader = new Downloader();
        downMgr = new DownMgr("filelist.json.zip");
        loader.remotePath = ServerListMgr.instance.update_url + ServerListMgr.instance.res_ver + "/" + ResMgr.cs.os + "/";
        loader.localPath = Application.persistentDataPath; // 不能放在Streaming文件夹下，否则更新文件夹断点续传时下载出错
        // Adds a trailing slash if needed, so file names can be appended directly.
        if (loader.localPath.Substring(loader.localPath.Length - 1, 1) != "/")
        {
            loader.localPath += "/";
        }
        if (Application.isEditor)
        {
            Debug.Log("localDataPath=" + loader.localPath);
        }
		// Resets the local file list to an empty JSON object before checking. The flag clears
		// itself, so this happens only once per request.
		if (forceDownloadAll) {
			forceDownloadAll = false;
			File.WriteAllText (loader.localPath + "localfilelist.json", "{}");
		}
        InvokeRepeating("ProcessDownloadTask", 0.1f, 0.1f);
    }

    void ProcessDownloadTask()
    {
        this.loader.ProcessTasks();
        this.downMgr.Update();
    }

    IEnumerator DoCheck()
    {
        // Waits one frame so Start can finish creating loader and downMgr, which the code below
        // uses.
        yield return null;

        // check game version
        int verCheckRes = string.Compare(ServerListMgr.instance.game_ver, ResMgr.ver_game);
        // string.Compare is used only to test equality, so any difference, newer or older, shows
        // the new-client message.
        if (verCheckRes != 0)
        {
            labState.text = StrInfo.GetVal("lab_need_new_client");
        }
        else
        {
            if (ServerListMgr.instance.res_ver != ResMgr.ver_res)
            {
                bar.gameObject.SetActive(true);
                labState.text = StrInfo.GetVal("lab_update");
                downMgr.Begin(loader.remotePath, loader.localPath, OnDownFail, OnDownOK);
            }
            else
            {
                labState.text = StrInfo.GetVal("lab_no_update");
                Destroy(gameObject);
                DlgLoadStaticData.Show();
            }
            if (ServerListMgr.instance.data_ver != ResMgr.ver_data)
            {
                // xml data update
            }
        }
    }

    /// <summary>
    /// A failed download is only logged, and the dialog stays open.
    /// </summary>
    void OnDownFail(string fileName)
    {
        Debug.Log("Download file fail. " + fileName + "," + DateTime.Now);
    }

    void OnDownOK()
    {
        File.WriteAllText(loader.localPath + "ver.txt", ServerListMgr.instance.game_ver);
        Destroy(gameObject);

        DlgLoadStaticData.Show();
    }

    // Update is called once per frame
    void Update () {
        // progress is read as a value from 0 to 1 and shown with two decimals; for example, 0.4567
        // is shown as 45.67%.
        bar.value = downMgr.progress;
        labCurFile.text = downMgr.curDownloadingFile;
        labProg.text = (downMgr.progress * 100).ToString("0.00") + "%";
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgUpdate");
    }
}
