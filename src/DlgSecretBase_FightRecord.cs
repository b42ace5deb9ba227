/*
 * Lists attack log entries from a JSON payload. InitDlg fills the title and count labels and
 * remembers the log type. For each element of "data" it creates a row, parses the element into a
 * SecretBaseAttackLog and hands the row both the log and the type. The back button closes the
 * dialog.
 */
using System;
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgSecretBase_FightRecord : MonoBehaviour
{
    public UIButton btnBack;
    public UILabel labTitle;
    public UILabel labCnt;
    public UIScrollView list;

    private int logType;

    // Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate( () =>
        {
            Destroy(gameObject);
        }));

    }

    void InitDlg(JsonData json)
    {
        if (json.Keys.Contains("title"))
        {
            labTitle.text = (String)json["title"];
        }
        if (json.Keys.Contains("cnt"))
        {
            labCnt.text = (String)json["cnt"];
        }
        if (json.Keys.Contains("logType"))
        {
            // The log type is read before the rows are built because each row receives it; without
            // the key it stays 0.
            logType = (int)json["logType"];
        }

        if(json.Keys.Contains("data"))
        {
            // 日志数据
            GameObject prefab = Resources.Load("dlg/prefab/secretbase_fightrecord") as GameObject;
            for(int i=0; i<json["data"].Count; ++i)
            {
                JsonData jsonSBAttackLog = json["data"][i];
                GameObject go = Instantiate(prefab, list.transform);
                // childCount already includes the new row, so starting from an empty list the
                // first row sits at -100 and the second at -200.
                go.transform.localPosition = new Vector3(0, -list.transform.childCount * 100);
                SecretBaseAttackLog sbAttackLog = new SecretBaseAttackLog();
                sbAttackLog.FromJsonData(jsonSBAttackLog);
                go.GetComponent<SecretBase_FightRecord>().SetAttackLog(sbAttackLog, logType);

            }
            // Resetting once after all rows are added makes the scroll view fit the new content.
            list.ResetPosition();
        }

    }
    

    // Update is called once per frame
    void Update()
    {

    }
}
