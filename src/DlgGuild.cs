/*
 * The main guild dialog: a header with name, level, score and online count, a guild chat list
 * whose input can embed pet and item links, and buttons that each send a tap message to the
 * server. Start fills the header, requests the chat history and polls the online count on a timer.
 * Server replies arrive as monitored events, each with a matching On-prefixed handler here. The
 * static cs points at the open instance until that instance is destroyed.
 */
using UnityEngine;
using DaldeDor;
using System.Collections.Generic;
using LitJson;

public class DlgGuild : MonitorBase {
	public UIButton	btnClose;
	public UIButton	btnBegPet;
	public UIButton btnDual;
	public UIButton btnGuildInfo;
	public UIButton btnToMap;
	public UILabel	labToMap;
	public GuildIcon	icon;
	public UILabel	labName;
	public UILabel	labOnline;
	public UILabel	labScore;

	public UIInput	chatInput;		// 聊天内容
	public UIButton btnSend;
	public UIButton btnAttachment;

	public UIButton	btnPetInBag;
	public UIButton btnPetInComputer;
	public UIButton	btnItems;
	public UIWidget	containerBot;

	public UIScrollView listView;

	private Guild	myGuild;
	public static DlgGuild	cs;		// 主要为了被第二次打开时找到自身

	void Start () {
		cs = this;
		btnClose.onClick.Add(new EventDelegate(()=> {
			Destroy(gameObject);
		}));
		btnSend.onClick.Add(new EventDelegate(OnBtnSend));
		btnAttachment.onClick.Add(new EventDelegate(OnBtnAttach));
		btnPetInBag.onClick.Add(new EventDelegate(OnBtnPetInBag));
		btnPetInComputer.onClick.Add(new EventDelegate(OnBtnPetInComputer));
		btnItems.onClick.Add(new EventDelegate(OnBtnItems));
		btnBegPet.onClick.Add(new EventDelegate(OnBtnBeg));
		btnDual.onClick.Add(new EventDelegate(OnBtnDual));
		btnGuildInfo.onClick.Add(new EventDelegate(OnBtnGuildInfo));
		btnToMap.onClick.Add(new EventDelegate(OnBtnGuildMap));
		// Both buttons stay hidden unless their ConstVal switch is configured above 0.
		btnBegPet.gameObject.SetActive(ConstVal.GetVal("EnGuildBegPet", 0) > 0);
		btnDual.gameObject.SetActive(ConstVal.GetVal("EnGuildDual", 0) > 0);

		MonitorEvent("GuildData");
		MonitorEvent("ChatInGuild");
		MonitorEvent("GuildChatHistory");
		MonitorEvent("MapSaveData");
		MonitorEvent("GuildAnn");
		MonitorEvent("FightStart");
		MonitorEvent("GuildOnline");
		MonitorEvent("CloseUI");
		// Called directly to fill the header at once; it also closes the dialog when the role has
		// no guild data.
		OnGuildData(null);
		// 公会聊天
		WorldProxy.instance.SendDataToServer("LoadGuildChat", "t", Timer.TimestampNow());
		OnMapSaveData(null);

		// The first poll runs after 2 seconds, then every RefreshGuildOnline seconds, or 60 if
		// that is unset. Each poll uses the gid stored by OnGuildData.
		InvokeRepeating("ReloadGuildOnline", 2.0f, ConstVal.GetVal("RefreshGuildOnline", 60));
	}

	public override void OnDestroy() {
		// Cleared only if cs still points at this instance, so destroying an older copy does not
		// drop a newer one.
		if (cs == this) {
			cs = null;
		}
		base.OnDestroy();
	}

	void OnCloseUI(WorldEvent oneEvent) {
		OnGuildData(null);
	}

	void OnGuildOnline(WorldEvent oneEvent) {
		labOnline.text = StrInfo.Format("{0}", oneEvent.GetJsonStr("online"));
	}

	void ReloadGuildOnline() {
		WorldProxy.instance.SendDataToServer("GuildOnline", "gid", myGuild.gid);
	}

	void OnFightStart(WorldEvent oneEvent) {
		Destroy(gameObject);
	}

	void OnGuildAnn(WorldEvent oneEvent) {
		WorldProxy.instance.SendDataToServer("LoadGuildAnn", "t", Timer.TimestampNow());
	}

	void OnMapSaveData(WorldEvent oneEvent) {
		// Uses integer division: any map id from 90100 to 90109 gives 9010 and shows the
		// leave-headquarters text; every other map shows the go-to-headquarters text.
		labToMap.text = StrInfo.GetVal(WorldProxy.instance.curMap.info.id / 10 == 9010 ? "离开总部" : "前往总部");
	}

	void OnGuildData(WorldEvent oneEvent) {
		if (WorldProxy.instance.mainRole.guildData == null) {
			Destroy(gameObject);
			return;
		}
		myGuild = WorldProxy.instance.mainRole.myGuild;
		labName.text = string.Format("{0} (Lv.{1})", myGuild.name, myGuild.lv);
		labOnline.text = string.Empty;
		icon.SetGuild(myGuild);
		labScore.text = myGuild.score.ToString();
	}

	void OnBtnGuildInfo() {
		WorldProxy.instance.SendDataToServer("TapBtnGuildInfo", "gid", myGuild.gid);
	}

	void OnBtnGuildMap() {
		WorldProxy.instance.SendDataToServer("TapBtnGuildMap", "t", Timer.TimestampNow());
	}

	void OnBtnBeg() {
		WorldProxy.instance.SendDataToServer("TapBtnGuildBeg", "t", Timer.TimestampNow());
	}

	void OnBtnDual() {
		WorldProxy.instance.SendDataToServer("TapBtnGuildDual", "t", Timer.TimestampNow());
	}

	void OnGuildChatHistory(WorldEvent oneEvent) {
		List<ProtocolChat> listRec = new List<ProtocolChat>();
		JsonData historys = oneEvent.GetJsonData("history");
		if (historys != null && historys.IsArray) {
			for (int i=0; i<historys.Count; ++i) {
				ProtocolChat prot = new ProtocolChat();
				// Each history entry carries the chat protocol as a JSON string, which is parsed
				// before use. Inserting at index 0 reverses the order, so entries [A, B, C] are
				// created as C, B, A, each capped by MaxGuildChatHis (100 if unset).
				string jsonStr = (string)historys[i]["prot"];
				prot.FromJsonData(JsonMapper.ToObject(jsonStr));
				AddDtToChat(prot);
				listRec.Insert(0, prot);
			}
		}
		for (int i = 0; i < listRec.Count; ++i) {
			ChatItem.Create(listView, listRec[i], true, DaldeDor.ConstVal.GetVal("MaxGuildChatHis", 100));
		}
	}

	///////////////////////////////////////////////////
	// --- 聊天相关 --- //
	///////////////////////////////////////////////////
	void OnBtnPetInBag() {
		DlgPetsInBag.ShowForChatAttach(OnPetSel, null).transform.parent = transform;
	}

	void OnPetSel(PetData pet, object param) {
		if (pet != null) {
			string strOld = chatInput.value;
			string str = strOld + "[url=" + pet.guid + "][" + pet.GetName() + "][/url]";
			chatInput.value = str;
			// If the input does not keep the extended text unchanged, the old text is restored
			// rather than left holding a cut link.
			if (chatInput.value != str) {
				chatInput.value = strOld;
			}
			OnBtnAttach();
		}
	}

	void OnBtnPetInComputer() {
		DlgPetMgr.ShowForChatAttach(OnPetSel, null).transform.parent = transform;
	}

	void OnBtnItems() {
		DlgItems.ShowForChatAttach(OnItemSel).transform.parent = transform;
	}

	void OnItemSel(int itemId) {
		ItemInfo info = ItemInfo.GetInfo(itemId);
		string strOld = chatInput.value;
		string str = strOld + "[url=" + DlgChat.ItemId2Str(itemId) + "][" + info.GetName() + "][/url]";
		chatInput.value = str;
		if (chatInput.value != str) {
			chatInput.value = strOld;
		}
		OnBtnAttach();
	}

	public void OnBtnSend() {
		DoSend(false);
	}

	void DoSend(bool bUseLaba) {
		string strCon = StrInfo.FilterEmoji(chatInput.value);
		if (string.IsNullOrEmpty(strCon)) {
			return;
		}
		// With chat colour off, bracket tags are stripped while url blocks are kept. When there is
		// no other '[' between a '[' and its next ']', the whole tag is removed, so "a[ff0000]b"
		// becomes "ab". Otherwise only the '[' is removed, so "x[y[z]" becomes "xy[z]" and then
		// "xy" on the next pass. A '[' with no ']' after it ends the scan.
		if (ConstVal.GetVal("EnableChatColor", 0) == 0) {
			int nPos = 0;
			int nCol = strCon.IndexOf('[', nPos);
			while (nCol >= 0) {
				string s = strCon.Length - nCol >= 5 ? strCon.Substring(nCol, 5) : string.Empty;
				if (s == "[url=") {
					// Jumps past the closing [/url], or past "[url=" when none follows.
					int nUrlClose = strCon.IndexOf("[/url]", nCol);
					nPos = nUrlClose < 0 ? nCol + 5 : nUrlClose + 6;
					nCol = strCon.IndexOf('[', nPos);
				} else {
					int nCol2 = strCon.IndexOf(']', nCol);
					if (nCol2 > 0) {
						// 检查彩色文字（中间没有[]的）
						if (strCon.LastIndexOf('[', nCol2) == nCol) {
							// 彩色文字
							strCon = strCon.Remove(nCol, nCol2 - nCol + 1);
						} else {
							// url中文字
							strCon = strCon.Remove(nCol, 1);
						}
						nCol = strCon.IndexOf('[', nPos);
					} else {
						break;
					}
				}
			}
		}
		ProtocolChat prot = new ProtocolChat();
		prot.channel = EChannel.Local;
		prot.sender = WorldProxy.instance.mainRole.id;
		prot.bubble = WorldProxy.instance.mainRole.visual.bubble;
		// --- 解析url --- //
		int nUrl = strCon.IndexOf("[url=");
		while (nUrl >=0) {
			int nUrlEnd = strCon.IndexOf("]", nUrl);
			if (nUrlEnd < 0) {
				break;
			}
			string url = strCon.Substring(nUrl + 5, nUrlEnd - nUrl - 5);
			int nUrlCon = strCon.IndexOf("[/url]", nUrlEnd);
			if (nUrlCon < 0) {
				break;
			}
			string con = strCon.Substring(nUrlEnd+1, nUrlCon - nUrlEnd -1);
			if (string.IsNullOrEmpty(con)) {
				// [url=xxxxxxx][/url]
				strCon = strCon.Remove(nUrlCon, 6);
				strCon = strCon.Remove(nUrl, nUrlEnd - nUrl + 1);
				nUrlCon = nUrl;
			} else {
				if (url.Length == 36) {
					// guid.
					if  (prot.attachments == null) {
						prot.attachments = new JsonData();
						prot.attachments.SetJsonType(JsonType.Array);
					}
					PetData pet = WorldProxy.instance.mainRole.petMgr.Find(url);
					if (pet != null) {
						prot.attachments.Add(pet.ToJsonData());
					}
				}
			}
			nUrl = strCon.IndexOf("[url=", nUrlCon);
		}
		prot.content = strCon;

		prot.dt = System.DateTime.Now;
		WorldProxy.instance.SendDataToServer("ChatInGuild", prot.ToJsonData());
		chatInput.value = string.Empty;
	}

	void OnBtnAttach() {
		chatInput.label.supportEncoding = true;
		// Toggles the bottom container over 0.2 seconds: from the lower position (below -521) it
		// slides to -520, and from anywhere else it slides to -640.
		TweenPosition.Begin(containerBot.gameObject, 0.2f, new Vector3(0, containerBot.transform.localPosition.y < -521 ? -520 : -640));
	}

	void AddDtToChat(ProtocolChat prot) {
		if (DaldeDor.ConstVal.GetVal("GuildChatAddDt", 1) > 0) {
			// Prefixes the message with its month, day, hour and minute when GuildChatAddDt is
			// above 0, which is the default.
			prot.content = prot.dt.ToString("MM-dd HH:mm ") + prot.content;
		}
	}

	void OnChatInGuild(WorldEvent oneEvent) {
		ProtocolChat prot = new ProtocolChat();
		prot.FromJsonData(oneEvent.json);
		AddDtToChat(prot);
		// Live messages get the same timestamp prefix and history cap as the loaded history.
		ChatItem.Create(listView, prot, true, ConstVal.GetVal("MaxGuildChatHis", 100));
	}

	void Update () {
	}
}
