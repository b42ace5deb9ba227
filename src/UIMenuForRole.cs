/*
 * Popup menu for another role, created by Show from the "Dlg/MenuForRole" dialog and placed at the
 * last UI event position. Every button closes the menu by destroying it; whisper also opens a chat
 * whisper to the stored id's serial.
 */
using System;
using UnityEngine;
using LitJson;
using DaldeDor;

public class UIMenuForRole : MonoBehaviour {
	public UILabel who;
	public UIButton btnWhisper;
	public UIButton btnAddFriend;
	public UIButton btnIgnore;
	public UIButton btnBgClose;
	public GameObject goCont;
	EntityIdData ownerId;

	void Start() {
		btnBgClose.onClick.Add(new EventDelegate(OnBgClose));
		btnAddFriend.onClick.Add(new EventDelegate(OnBtnAddFriend));
		btnIgnore.onClick.Add(new EventDelegate(OnBtnIgnore));
		btnWhisper.onClick.Add(new EventDelegate(OnBtnWhisper));
	}
	// 关闭菜单
	void OnBgClose() {
		Destroy(gameObject);
	}

	void OnBtnWhisper() {
		UnityEngine.Debug.Log("Whisper");
		OnBgClose();
		// Destroy takes effect only at the end of the frame, so ownerId is still usable here.
		DlgChat.cs.WhisperTo(ownerId.serial);
	}
	void OnBtnAddFriend() {
		UnityEngine.Debug.Log("AddFriend");
		OnBgClose();
	}
	void OnBtnIgnore() {
		UnityEngine.Debug.Log("ignore");
		OnBgClose();
	}

	void ShowFor(EntityIdData id) {
		ownerId = id;
		who.text = id.name;
		goCont.transform.localPosition = MainRoleCtrl.World2UI(UICamera.lastEventPosition);
	}
	public static void Show(EntityIdData id) {
		// Any failure while loading or filling the menu is logged rather than thrown.
		try {
			UnityEngine.GameObject objCanvas = DlgUtil.ShowDlg("Dlg/MenuForRole", true);
			UIMenuForRole cs = objCanvas.GetComponent<UIMenuForRole>();
			cs.ShowFor(id);
		} catch(Exception error) {
			UnityEngine.Debug.Log(error.Message);
		}
	}
	void Update() {
	}
}
