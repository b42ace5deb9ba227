/*
 * Shows gym badges on sliding pages, one page per badge box (the number comes from the badge_box
 * constant, default 2), with details of the selected badge. Each BadgeBox reports clicks through
 * OnSelBadge, which starts a coroutine. The coroutine fills the badge sprite, name, description
 * and gym master, then loads that master's picture from an asset bundle, preparing the bundle
 * first if needed.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgHuiZhang : MonoBehaviour
{
	public UIButton btnBack;
	public UISprite sprCurHuiZhang;
	public UIButton btnLeft;
	public UIButton btnRight;
	public UISprite[] sprHuizhang;
	public UILabel labName;
	public UILabel labMaster;
	public UILabel labDesc;
	public UITexture texNpc;
	public GameObject boxParent;

	int curBadge;
	/// <summary>
	/// Index of the page now on screen, between 0 and the badge_box constant minus one.
	/// </summary>
	int curBox;
	List<BadgeBox> boxes = new List<BadgeBox>();

	void Start () {
		btnBack.onClick.Add (new EventDelegate (this.OnBtnBack));
		btnLeft.onClick.Add (new EventDelegate (this.OnBtnLeft));
		btnRight.onClick.Add (new EventDelegate (this.OnBtnRight));

		CreateBadgeBoxes ();
		RefreshArrowBtns ();
	}

	void OnSelBadge(int badge)
	{
		curBadge = badge;
		StartCoroutine (RefreshCurBadge ());
	}

	void OnBtnBack() {
		Destroy (gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}

	void OnBtnLeft() {
		if (curBox > 0) {
			// Paging left slides the current page off to x = 720 and brings the previous one in to
			// 0. OnBtnRight does the same with -720.
			TweenPosition.Begin(boxes[curBox].gameObject, 0.2f, new Vector3(720, 0, 0));
			--curBox;
			TweenPosition.Begin(boxes[curBox].gameObject, 0.2f, new Vector3(0, 0, 0));
		}
		RefreshArrowBtns ();
	}

	void RefreshArrowBtns()
	{
		btnLeft.gameObject.SetActive (curBox > 0);
		// Each arrow is hidden at its end of the pages, so an arrow is only visible when its move
		// is possible.
		btnRight.gameObject.SetActive (curBox < ConstVal.GetVal ("badge_box", 2) - 1);
	}

	void OnBtnRight() {
		if (curBox < ConstVal.GetVal ("badge_box", 2) - 1) {
			TweenPosition.Begin(boxes[curBox].gameObject, 0.2f, new Vector3(-720, 0, 0));
			++curBox;
			TweenPosition.Begin(boxes[curBox].gameObject, 0.2f, new Vector3(0, 0, 0));
		}
		RefreshArrowBtns ();
	}

	IEnumerator RefreshCurBadge()
	{
		sprCurHuiZhang.spriteName = curBadge.ToString();
		sprCurHuiZhang.MakePixelPerfect ();
		BadgeInfo info = BadgeInfo.GetInfo (curBadge);
		labName.text = info.GetName ();
		labDesc.text = StrInfo.GetFormatVal (info.GetDesc ());
		labMaster.text = string.Format (StrInfo.GetVal ("馆主：{0}"), info.npc_name);

		string abName = "npc_whole/" + info.npc_res;
		if (ResMgr.cs.AssetBundleNeedPrepare (abName)) {
			// Waits for bundle preparation before loading. If the bundle cannot be loaded, the
			// picture is cleared.
			yield return StartCoroutine (ResMgr.cs.PrepareAssetBundle (abName));
		}
		AssetBundle ab = ResMgr.cs.LoadAssetBundle (abName, true);
		if (ab != null) {
			texNpc.mainTexture = ab.LoadAsset<Texture2D>(info.npc_res);
			texNpc.MakePixelPerfect();
			texNpc.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		} else {
			texNpc.mainTexture = null;
		}
	}

	void CreateBadgeBoxes()
	{
		// Boxes are numbered from 1 and kept in the boxes list from index 0, which curBox indexes.
		for (int i = 1; i <= ConstVal.GetVal("badge_box", 2); ++i) {
			boxes.Add(BadgeBox.Create(boxParent.transform, i, OnSelBadge));
		}
		// With no badge selected yet, badge 101 is shown by default.
		if (curBadge == 0) {
			curBadge = 101;
		}
		StartCoroutine (RefreshCurBadge ());
	}

	void Update () {
	}

	public static void Show() {
		DlgUtil.ShowDlg ("Dlg/DlgHuiZhang", true);
	}
}
