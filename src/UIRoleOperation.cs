/*
 * Popup of action buttons around a role's avatar, opened by ShowForRole. SetRole places the popup
 * at the role's screen position and sets up the buttons. For the main role, button 0 toggles
 * riding. For another role, the button's index is sent to the server as a "Role2Role" op together
 * with the target's id. Every tap closes the popup, and the instance stays registered with
 * KeyInputMgr until it is destroyed.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
using System;

// 弹出头像的小菜单，查看信息，组队，交易，聊天，好友
public class UIRoleOperation : MonoBehaviour {
	public UIButton [] btns;
	public UISprite [] sprCircle;
	public GameObject goContainer;
	public UIButton btnClose;
	RoleProxy owner;

	void Start () {
		KeyInputMgr.Push(this);
		btnClose.onClick.Add(new EventDelegate(OnBtnClose));
		foreach (UIButton btn in btns) {
			btn.onClick.Add(new EventDelegate(OnBtnTap));
		}
	}

	void OnBtnTap() {
		string name = UIButton.current.name;
		// The op comes from the button name's characters at index 3 onward; a name whose text from
		// index 3 is "2" gives op 2.
		int skill = Convert.ToInt32(name.Substring(3));
		UnityEngine.Debug.Log("Btn " + skill);
		if (owner.IsMainRole()) {
			// On the main role only op 0 does anything; every other tap just closes the popup.
			if (skill == 0 && owner.IsMainRole()) {	// 主角
				MainRoleCtrl.cs.ToggleRide();
			}
		} else {
			switch (skill) {
			case 0:
				UnityEngine.Debug.Log("请求查看 " + owner.id.name + " 的信息");
				break;
			case 1:
				UnityEngine.Debug.Log("请求和 " + owner.id.name + " 交流");
				break;
			case 2:
				UnityEngine.Debug.Log("请求和 " + owner.id.name + " 组队");
				break;
			case 3:
				UnityEngine.Debug.Log("请求加 " + owner.id.name + " 为好友");
				break;
			case 4:
				UnityEngine.Debug.Log("请求和 " + owner.id.name + " 交易");
				break;
			}
			// For other roles, every op is sent, including ones the switch does not log.
			JsonData op = new JsonData();
			op["to"] = owner.id.ToJsonData();
			op["op"] = skill;
			DaldeDor.WorldProxy.instance.SendDataToServer("Role2Role", op);
		}
		OnBtnClose();
	}
	void OnDestroy() {
		KeyInputMgr.Pop(this);
	}
	void OnBtnClose() {
		Destroy(gameObject);
	}
	void SetRole(RoleProxy role) {
		owner = role;
		foreach (UISprite spr in sprCircle) {
			if (owner.IsMainRole()) {
				spr.spriteName = "ui_choose-4";
			} else {
				spr.spriteName = "ui_choose_2-4";
			}
			spr.MakePixelPerfect();
		}
		// role.view must be a GameObject carrying a RoleMonitor, or this lookup fails.
		UnityEngine.GameObject go = role.view as UnityEngine.GameObject;
		RoleMonitor rm = go.GetComponent<RoleMonitor>();
		goContainer.transform.localPosition = rm.GetPosOnScreen();
		if (owner.IsMainRole()) {
			// Indexes 0 to 7 are used directly, so btns needs at least 8 entries. In both branches
			// only button 0 ends up visible.
			btns[0].GetComponentInChildren<UISprite>().spriteName = "231015";
			btns[0].gameObject.SetActive(true);
			btns[1].gameObject.SetActive(false);
			btns[2].gameObject.SetActive(false);
			btns[3].gameObject.SetActive(false);
			btns[4].gameObject.SetActive(false);
			btns[5].gameObject.SetActive(false);
			btns[6].gameObject.SetActive(false);
			btns[7].gameObject.SetActive(false);
		}else {
			btns[0].GetComponentInChildren<UISprite>().spriteName = "142034";
			btns[0].gameObject.SetActive(true);
			btns[1].gameObject.SetActive(false);
			btns[1].GetComponentInChildren<UISprite>().spriteName = "100002";
			btns[2].gameObject.SetActive(false);
			btns[2].GetComponentInChildren<UISprite>().spriteName = "100003";
			btns[3].gameObject.SetActive(false);
			btns[3].GetComponentInChildren<UISprite>().spriteName = "100004";
			btns[4].gameObject.SetActive(false);
			btns[4].GetComponentInChildren<UISprite>().spriteName = "142034";
			btns[5].gameObject.SetActive(false);
			btns[5].GetComponentInChildren<UISprite>().spriteName = "100001";
			btns[6].gameObject.SetActive(false);
			btns[6].GetComponentInChildren<UISprite>().spriteName = "100001";
			btns[7].gameObject.SetActive(false);
			btns[7].GetComponentInChildren<UISprite>().spriteName = "100001";
		}
	}
	// Update is called once per frame
	void Update () {
	}

	public static void ShowForRole(RoleProxy role) {
		GameObject objCanvas = DlgUtil.ShowDlg("Dlg/UIRoleOperation", true);
		UIRoleOperation uro = objCanvas.GetComponent<UIRoleOperation>();
		uro.SetRole(role);
	}
}
