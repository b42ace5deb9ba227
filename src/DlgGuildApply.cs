/*
 * Lists a guild's pending applications under a header. InitDlg takes the guild from its JSON or
 * falls back to the role's own guild. It then either builds rows from the supplied data or asks
 * the server with LoadGuildApply, whose GuildApply reply rebuilds the rows through RefreshApply.
 * The accept-all button shows only when EnableGuildApplyAll is above 0.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using System.Collections.Generic;
using LitJson;

public class DlgGuildApply : MonitorBase {
	public UIButton	btnClose;
	public UIButton	btnAccept;
	public UIButton btnRefuse;

	public UIScrollView	listView;
	public UILabel	labMbCnt;
	public GuildIcon	icon;
	public UILabel	labName;
	public UILabel	labIntro;
	public UILabel	labScore;

	private JsonData	jsonApply;
	private Guild		myGuild;
	private List<RoleGuild>		listMember;

	void Start () {
		btnClose.onClick.Add(new EventDelegate(()=> {
			Destroy(gameObject);
		}));
		btnAccept.onClick.Add(new EventDelegate(OnBtnAccept));
		btnRefuse.onClick.Add(new EventDelegate(OnBtnRefuse));
		btnAccept.gameObject.SetActive(ConstVal.GetVal("EnableGuildApplyAll", 0) > 0);
		MonitorEvent("GuildApply");
	}

	void OnGuildApply(WorldEvent oneEvent) {
		RefreshApply(oneEvent.GetJsonData("data"));
	}

	void RefreshApply(JsonData jsonMembers) {
		jsonApply = jsonMembers;
		NGUITools.DestroyChildren(listView.transform);
		listMember = new List<RoleGuild>();

		GameObject goItemProto = Resources.Load("Dlg/prefab/guildapplyitem") as GameObject;
		for (int i = 0; i < jsonMembers.Count; ++i) {

			GameObject goItem = Instantiate(goItemProto, listView.transform);
			goItem.GetComponent<GuildApplyItem>().SetData(jsonMembers[i]);
			goItem.transform.localPosition = new Vector3(0, -listView.transform.childCount * 90);
		}
		listView.ResetPosition();
	}

	void OnBtnAccept() {
		StartCoroutine(ProcessAll(1));
	}

	IEnumerator ProcessAll(int op) {
		yield return null;
		JsonData json = new JsonData();
		json["op"] = op;
		// Always takes the first remaining row. Destroy only takes effect at the end of the frame,
		// so the wait before the next pass is what lets the destroyed row leave the list. One JSON
		// object is reused: who and applyname are overwritten each pass, while op stays fixed at 1
		// to accept or 2 to refuse.
		while (listView.transform.childCount > 0) {
			GuildApplyItem item = listView.transform.GetChild(0).GetComponent<GuildApplyItem>();
			json["who"] = (int)item.myJson["uid"];
			json["applyname"] = (string)item.myJson["name"];
			WorldProxy.instance.SendDataToServer("ProcessGuildApply", json);
			Destroy(item.gameObject);
			yield return new WaitForSeconds(0.1f);
			listView.ResetPosition();
		}
	}

	void OnBtnRefuse() {
		StartCoroutine(ProcessAll(2));
	}

	void Update () {
	}

	void InitDlg(JsonData json) {
		if (json.Keys.Contains("guild")) {
			myGuild = new Guild();
			myGuild.FromJsonData(json["guild"]);
		} else {
			myGuild = WorldProxy.instance.mainRole.myGuild;
		}
		labName.text = myGuild.name;
		labIntro.text = myGuild.intro;
		icon.SetGuild(myGuild);
		// The member cap is looked up per level, so level 3 reads GuildMemMax3, falling back to 50
		// if unset.
		labMbCnt.text = StrInfo.Format("{0}/{1}", myGuild.mb, ConstVal.GetVal("GuildMemMax" + myGuild.lv, 50));
		labScore.text = myGuild.score.ToString();
		if (json.Keys.Contains("data")) {
			RefreshApply(json["data"]);
		} else {
			WorldProxy.instance.SendDataToServer("LoadGuildApply", "gid", myGuild.gid);
		}
	}
}
