/*
 * Controls the map overlay. On start it registers the static instance and hides its container; it
 * also hides the container on disconnect. It applies Time.timeScale values pushed by the server
 * and passes taps on the container to click-to-move. Alt+Z toggles all of it, and Ctrl+Enter opens
 * the command dialog in the editor. ChallengeNpc prompts for an NPC id and sends it to the server.
 */
using System;
using System.Runtime.CompilerServices;
using LitJson;
using DaldeDor;
using UnityEngine;

public class UIMap : MonitorBase
{
	private void Start()
	{
		base.transform.localScale = DlgUtil.dlgScale;
		UIMap.cs = this;
		// The overlay starts hidden until something calls Show(true).
		UIMap.Show(false);
		base.MonitorEvent("Disconnect");
		this.goContainer.GetComponent<UIButton>().onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnTapMapToMove)));
		base.MonitorEvent("SetTimeScale");
	}

	private void OnSetTimeScale(WorldEvent oneEvent)
	{
		// num is in hundredths, e.g. 50 gives a time scale of 0.5.
		float scale = oneEvent.GetJsonInt("num") / 100f;
		Time.timeScale = scale;
	}

	private void OnTapMapToMove()
	{
		if (GameSetting.clickMove && MainRoleCtrl.cs != null)
		{
			MainRoleCtrl.cs.Tap2Move();
		}
	}

	private void OnDisconnect(WorldEvent oneEvent)
	{
		UIMap.Show(false);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Z) && Input.GetKey(KeyCode.LeftAlt))
		{
			this.bHideAllUI = !this.bHideAllUI;
			UIMap.Show(!this.bHideAllUI);
		}
		if (Application.isEditor && Input.GetKeyDown(KeyCode.Return) && Input.GetKey(KeyCode.LeftControl))
		{
			DlgGmCmd.Show();
		}
	}

	private void ShowObjs(bool bShow)
	{
		this.goContainer.SetActive(bShow);
	}

	/// <summary>
	/// Does nothing until Start has set cs.
	/// </summary>
	public static void Show(bool bShow)
	{
		if (UIMap.cs != null)
		{
			UIMap.cs.ShowObjs(bShow);
		}
	}

	private void OnChallengeNpcIdSel(object param, string npcIdstring)
	{
		int npcId = Convert.ToInt32(npcIdstring);
		// Ids with no NpcFightInfo are logged and not sent.
		if (NpcFightInfo.GetInfo(npcId) == null)
		{
			Debug.Log("Npc " + npcId + " not exist.");
			return;
		}
		JsonData jsonData = new JsonData();
		jsonData["npc"] = npcId;
		WorldProxy.instance.SendDataToServer("ChallengeNpc", jsonData);
	}

	public void ChallengeNpc()
	{
		DlgInput.Show(StrInfo.GetVal("请输入要挑战的npc的ID"), new InputDlgCallback(this.OnChallengeNpcIdSel), null);
	}

	public static UIMap cs = null;

	public GameObject goContainer;
	public GameObject mainBall;
	public GameObject notice;
	public GameObject goMoveCtrl;
	public GameObject goNpcOperation;
	public GameObject goRightTop;
	private bool bHideAllUI;
}
