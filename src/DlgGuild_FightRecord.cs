/*
 * Shows a list of guild fight records from the JSON given to InitDlg, whose title, cnt, logType
 * and data keys are each optional. Each data entry becomes a GuildAttackLog, shown in a row 100
 * units below the previous one, using the logType read beforehand. The back button closes the
 * dialog.
 */
using UnityEngine;
using LitJson;

public class DlgGuild_FightRecord : MonoBehaviour {
	public UIButton	btnBack;
	public UILabel	labTitle;
	public UILabel	labCnt;
	public UIScrollView list;

	private int logType = 0;		// 0 - 进攻，1 - 防守

	void Start () {
		btnBack.onClick.Add(new EventDelegate(()=> {
			Destroy(gameObject);
		}));
	}

	void InitDlg(JsonData json) {
		if (json.Keys.Contains("title")) {
			labTitle.text = (string)json["title"];
		}
		if (json.Keys.Contains("cnt")) {
			labCnt.text = (string)json["cnt"];
		}
		if (json.Keys.Contains("logType")) {
			logType = (int)json["logType"];
		}
		if (json.Keys.Contains("data")) {
			GameObject goItemProto = Resources.Load("dlg/prefab/guild_fightrecord") as GameObject;
			for (int i=0; i<json["data"].Count; ++i) {
				GameObject goItem = Instantiate(goItemProto, list.transform);

				goItem.transform.localPosition = new Vector3(0, -list.transform.childCount * 100);
				DaldeDor.GuildAttackLog log = new DaldeDor.GuildAttackLog();
				log.FromJsonData(json["data"][i]);
				goItem.GetComponent<Guild_FightRecord>().SetAttackLog(log, logType);
			}
			list.ResetPosition();
		}
	}

	void Update () {
	}
}
