/*
 * Shows a notice line for a limited time. Text comes from "Notice" world events through OnNotice,
 * or from the static ShowNotice, which keeps it for 15 seconds. Update counts lifeSeconds down and
 * clears the label when it reaches zero. The static methods rely on cs, which is set in Awake.
 */
using DaldeDor;
using UnityEngine;
using LitJson;

[SLua.CustomLuaClass]
public class UINotice : MonoBehaviour {
	public static UINotice cs;
	public UIButton btnChat;
	public UISprite sprBg;
	public UILabel labNotice;
	public GameObject goNewChat;
	float lifeSeconds = 0;

	void Awake() {
		cs = this;
		btnChat.onClick.Add(new EventDelegate(OnBtnChat));
		goNewChat.SetActive(false);
	}

	void OnBtnChat() {
		DlgChat.Show();
	}
	void Start () {
		Debug.Log("uinotice width = " + sprBg.width);
		labNotice.text = string.Empty;
		WorldHost.cs.MonitorEvent("Notice", gameObject);
	}

	// value = {type=0(聊天)/1(live8), content="哈哈"，life=时间}
	void OnNotice(WorldEvent oneEvent) {
		int type = (int)oneEvent.json["type"];
		string content = (string)oneEvent.json["content"];
		int life = (int)oneEvent.json["life"];
		// Only type 0 is shown, and only when chat is enabled in the game settings.
		if (type == 0 && GameSetting.enableChat) {	// 聊天
			ShowContent(content, life);
		}
	}

	void Update () {
		if (lifeSeconds > 0) {
			lifeSeconds -= Time.deltaTime;
			if (lifeSeconds <= 0) {
				labNotice.text = string.Empty;
			}
		}
	}
	void ShowContent(string text, float lifeTime) {
		labNotice.text = text;
		lifeSeconds = lifeTime;
	}
	/////////////////////////////////////////////
	public static void ShowNotice(string text) {
		cs.ShowContent(text, 15f);
	}

	public static void RefreshNewChatSign() {
		cs.goNewChat.SetActive(WorldProxy.HasNewChat());
	}
}
