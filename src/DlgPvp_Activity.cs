/*
 * Lists PvP activities. Start asks the server for the list and listens both for the reply and for
 * role activity updates. The reply rebuilds the scroll view with one entry per visible activity,
 * sorted by group and then by id, and takes the title image from the first entry. Role updates
 * send "Refresh" to every entry.
 */
using System;
using UnityEngine;
using DaldeDor;


public class DlgPvp_Activity : MonitorBase
{
	public UIScrollView list;
	public UITexture texTitle;
	public UILabel labNoActivity;

	int lastTapBtnInfo = 0;

	// Use this for initialization
	void Start ()
	{
		WorldProxy.instance.SendDataToServer ("PvpActivityList", "t", Timer.TimestampNow ());
		MonitorEvent ("PvpActivityList");
		MonitorEvent ("RoleActivityData");
	}

	void OnRoleActivityData (WorldEvent oneEvent)
	{
		for (int i=0; i<list.transform.childCount; i++) {
			Transform one = list.transform.GetChild (i);
			one.gameObject.SendMessage ("Refresh");
		}
	}

	void OnPvpActivityList (WorldEvent oneEvent)
	{
		NGUITools.DestroyChildren (list.transform);
		string firstRes = string.Empty;
		LitJson.JsonData arrActivity = oneEvent.GetJsonStr ("info");
		var infoObj = InfoMgr<PvpActivityInfo>.Parse ((string)arrActivity, false);
		var arr = PvpActivityInfo.GetAllVisible ();
		//排序
		arr.Sort ((left, right) => {
			if (left.group_id < right.group_id) {
				return -1;
			} else if (left.group_id > right.group_id) {
				return 1;
			}
			return left.id < right.id ? -1 : 1;
		});
		
		for (int i = 0; i < arr.Count; i++) {
			PvpActivityInfo info = arr [i];
			var pfb = PrefabPvpActivity.Create (list.transform, info);
			if (string.IsNullOrEmpty (firstRes)) {
				firstRes = info.res [0];
			}
			// The fallback name comes from the zero-padded id, so id 7 gives "007title.png". Once
			// firstRes is set, later activities leave it unchanged.
			if (string.IsNullOrEmpty (firstRes)) {
				firstRes = info.id.ToString ("D3") + "title.png";
			}
		}
		list.ResetPosition ();
		if (string.IsNullOrEmpty (firstRes)) {
			labNoActivity.gameObject.SetActive (true);
		} else {
			StartCoroutine (ResMgr.cs.SetActivityTexture (texTitle, firstRes));
			labNoActivity.gameObject.SetActive (false);
		}
	}

	void OnBtnInfo ()
	{
		// Allows at most one info request per timestamp unit. Because lastTapBtnInfo starts at 0,
		// the first tap sends.
		if (Timer.TimestampNow () - lastTapBtnInfo >= 1.0f) {
			lastTapBtnInfo = Timer.TimestampNow ();
			WorldProxy.instance.SendDataToServer ("PvpActivityBtnInfo", "t", Timer.TimestampNow ());
		}
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
