/*
 * One dialog serves both reading and writing a guild announcement, chosen by the mode in InitDlg's
 * JSON. In read mode, the fields are filled and locked by disabling their colliders, and the
 * announcement's dt is kept and sent with ReadGuildAnn on OK. In write mode, the send button is
 * shown, and it sends the typed title and content as SendGuildAnn. Each button then closes the
 * dialog.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgGuildAnnounce : MonoBehaviour {
	public UIInput inputTitle;
	public UIInput inputContent;
	public UIButton btnClose;
	public UIButton btnSend;
	public UIButton btnOK;					// 看公告时的确认按钮

	private string guildAnnId = string.Empty;
    private int dt_ann = 0;			// 公告的修改时间

	void Start () {
		btnClose.onClick.Add(new EventDelegate(()=> {
			Destroy(gameObject);
		}));
		btnSend.onClick.Add(new EventDelegate(OnBtnSend));
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
	}

	void OnBtnSend() {
		JsonData json = new JsonData();
		json["title"] = inputTitle.value;
		json["content"] = inputContent.value;
		WorldProxy.instance.SendDataToServer("SendGuildAnn", json);
		Destroy(gameObject);
	}

	void OnBtnOK() {
		WorldProxy.instance.SendDataToServer("ReadGuildAnn", "dt_ann", dt_ann);
		Destroy(gameObject);
	}

	void InitDlg(JsonData json) {
		int mode = LuaJson.GetInt(json, "mode");				// 0 - 看公告，1 - 发公告
		if (mode == 0) {
			btnSend.gameObject.SetActive(false);
			btnOK.gameObject.SetActive(true);
			inputTitle.GetComponent<BoxCollider2D>().enabled = false;
			inputContent.GetComponent<BoxCollider2D>().enabled = false;
			inputTitle.value = (string)json["title"];
			inputContent.value = (string)json["content"];
			dt_ann = (int)json["dt"];
		} else {
			btnSend.gameObject.SetActive(true);
			btnOK.gameObject.SetActive(false);
		}
	}

	void Update () {
	}
}
