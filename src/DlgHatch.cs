/*
 * Runs the breeding dialog for one nest: the player picks a father and a mother from pets that are
 * allowed to hatch, and the server judges the pair. Each change of parent clears the egg preview
 * and, once both parents are set, sends a CheckHatch request; OnCheckHatch takes the reply and
 * either fills in the egg preview or shows the no-match label. The egg field is only set after a
 * matching reply, and the hatch button refuses to go on without it. Confirming sends a Hatch
 * request for the nest position given in InitDlg and closes the dialog.
 */
using System;
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgHatch : MonitorBase
{
	public UIButton btnBack;
	public UIButton btnFather;
	public UIButton btnMother;
	public UIButton btnHatch;

	public GameObject goFather;
	public GameObject goMother;
	public GameObject goEgg;

	public UILabel labName;
	public UISprite sprShiny;
	public UISprite sprBind;
	public UILabel[] labPv;
	public UILabel labTx;
	public UILabel labGx;
	public UIButton btnTx;
	public UIButton btnGx;
	public PetSkillsMini skills;
	public GameObject labNoMatch;
	public UILabel labWaiting;

	/// <summary>
	/// Current parent choices; both must be set before a CheckHatch request goes out.
	/// </summary>
	PetData petFather;
	PetData petMother;
	/// <summary>
	/// Preview of the expected child; null while waiting for the server or when the pair cannot
	/// breed.
	/// </summary>
	PetEgg egg;
	/// <summary>
	/// Nest position parsed in InitDlg and sent with the final Hatch request.
	/// </summary>
	int myPos;

	void Start () {
		goFather.SetActive(false);
		goMother.SetActive (false);
		goEgg.SetActive (false);
		labNoMatch.SetActive (false);
		labWaiting.gameObject.SetActive (false);
		btnBack.onClick.Add (new EventDelegate (delegate() {
			Destroy(gameObject);
		}));
		btnFather.onClick.Add (new EventDelegate (this.OnBtnFather));
		btnMother.onClick.Add (new EventDelegate (this.OnBtnMother));
		btnHatch.onClick.Add (new EventDelegate (this.OnBtnHatch));
		btnGx.onClick.Add(new EventDelegate(this.OnBtnXg));
		btnTx.onClick.Add(new EventDelegate(this.OnBtnTx));
		// Subscribes to the CheckHatch event that answers the request sent by RefreshEgg.
		MonitorEvent ("CheckHatch");
	}

	void OnBtnSelSkill()
	{
		WorldProxy.instance.SendDataToServer ("OnBtnSelEggSkill", "pos", myPos);
	}

	void OnCheckHatch(WorldEvent oneEvent)
	{
		string p0 = oneEvent.GetJsonStr ("p0");
		string p1 = oneEvent.GetJsonStr ("p1");
		string res = oneEvent.GetJsonStr ("res");
		// Replies that do not match the current pair are ignored, so an old answer that arrives
		// after a parent was swapped cannot overwrite the preview.
		if (petMother != null && petFather != null && p0 == petMother.guid && p1 == petFather.guid) {
			// 是前面请求检查的亲代们对下来的信息,显示
			labWaiting.gameObject.SetActive(false);
			if (res == "OK") {
				JsonData jsonEgg = oneEvent.GetJsonData ("egg");
				DoRefreshEgg (jsonEgg);
			} else {
				labNoMatch.SetActive (true);
			}
		}
	}

	void OnBtnFather()
	{
		// At least three pets must be in box 0 before a parent can be chosen.
		if (WorldProxy.instance.mainRole.petMgr.PetCountInBox(0) < 3) {
			DlgMsg.Show("同行精灵少于3只，不能孵蛋", 3, null);
			return;
		}
		DlgPetsInBag.ChoosePet (OnChooseFather, null, (int) PetQueryType.CanHatch);
	}

	void OnChooseFather(PetData petData, object param)
	{
		if (petData == null) {
			return;
		}
		// Stops the same pet from being both parents; OnChooseMother makes the same check the
		// other way round.
		if (petMother != null && petData.guid == petMother.guid) {
			DlgMsg.Show ("不能选择同一只", 3, null);
			return;
		}
		petFather = petData;
		goFather.SetActive (true);
		goFather.GetComponent<PetInDlgHatch>().SetPet(petFather);
		// Changing a parent always throws away the old preview and asks the server again.
		RefreshEgg ();
	}

	void OnBtnMother()
	{
		if (WorldProxy.instance.mainRole.petMgr.PetCountInBox(0) < 3) {
			DlgMsg.Show("同行精灵少于3只，不能孵蛋", 3, null);
			return;
		}
		DlgPetsInBag.ChoosePet (OnChooseMother, null, (int) PetQueryType.CanHatch);
	}
	
	void OnChooseMother(PetData petData, object param)
	{
		if (petData == null) {
			return;
		}
		if (petFather != null && petData.guid == petFather.guid) {
			DlgMsg.Show ("不能选择同一只", 3, null);
			return;
		}
		petMother = petData;
		goMother.SetActive (true);
		goMother.GetComponent<PetInDlgHatch>().SetPet(petMother);
		RefreshEgg ();
	}

	bool CheckParents()
	{
		if (petFather == null) {
			return false;
		}
		if (petMother == null) {
			return false;
		}
		return true;
	}

	void RefreshEgg()
	{
		labWaiting.gameObject.SetActive (false);
		labNoMatch.SetActive(false);
		goEgg.SetActive (false);
		// The egg is cleared first, so OnBtnHatch refuses until a fresh matching reply arrives.
		egg = null;

		if (petFather != null && petMother != null) {
			labWaiting.gameObject.SetActive (true);
			JsonData jsonData = new JsonData ();
			jsonData ["p1"] = petFather.guid;
			jsonData ["p0"] = petMother.guid;
			WorldProxy.instance.SendDataToServer ("CheckHatch", jsonData);
		}
	}

	void DoRefreshEgg(JsonData jsonEgg)
	{
		goEgg.SetActive (true);
		egg = new PetEgg ();

		// Server egg data is used when present; otherwise the egg is built locally from the two
		// parents, and if SetParents rejects them the no-match label is shown.
		if (jsonEgg != null) {
			// 如果有显示$jsonEgg中的内容
			egg.FromJsonData (jsonEgg);
		} else if (egg.SetParents (petFather, petMother)) {
			// 否则创建自己显示.
			egg.DoCreateChild ();
		} else {
			egg = null;
		}

		if (egg != null) {
			sprShiny.gameObject.SetActive (egg.sg > 0);
			sprBind.gameObject.SetActive (egg.child.bind > 0);
			labName.text = egg.child.info.GetName ();
			// With more than one possible species, the first two are shown joined by "/".
			if (egg.idPool.Count > 1) {
				labName.text = PetInfo.GetInfo(egg.idPool[0]).GetName()
					+ "/" + PetInfo.GetInfo(egg.idPool[1]).GetName();
			}

			// 个体值
			for (int i = 0; i < 6; ++i) {
				int min = egg.pvMin[i];
				int max = egg.pvMax[i];
				if (min == max) {
					labPv[i].text = min.ToString();
					if (min == 31) {
						labPv[i].text = "[00ffff]" + min.ToString();
					}
				} else {
					labPv[i].text = min.ToString () + "-" + max.ToString ();
				}
			}

			// 性格
			if (egg.xgPool.Count == 1) {
				labGx.text = NatureInfo.GetInfo(egg.xgPool[0]).GetName();
			}else {
				labGx.text = "???";
			}

			// 特性
			if (egg.txPool.Count == 1 && egg.idPool.Count <= 1) {
				labTx.text = (egg.txPool [0] == 2 ? "[ffff00]" : string.Empty)
					+ SpecAttrInfo.GetInfo (egg.child.info.spec_attr_i [egg.txPool [0]]).GetName ();
			} else {
				labTx.text = "???";
			}

			skills.SetSkills(egg.skills);
		} else {
			egg = null;
			labNoMatch.SetActive(true);
		}
	}

	void OnBtnTx()
	{
		if (egg != null && egg.txPool.Count == 1) {
			SpecAttrInfo txInfo = SpecAttrInfo.GetInfo (egg.child.info.spec_attr_i [egg.txPool [0]]);
			string txName = txInfo.GetName();
			if (egg.txPool [0] == 2) {
				txName += "[-](隐藏特性)";
			}
			DlgTips.Show (txName, txInfo.GetDesc());
		}else{
			DlgMsg.Show("特性在生蛋后才能确定", 3, null);
		}
	}

	void OnBtnXg()
	{
		if (egg != null && egg.xgPool.Count == 1) {
			NatureInfo xInfo = NatureInfo.GetInfo (egg.xgPool [0]);
			DlgTips.Show (xInfo.GetName(), xInfo.GetDesc());
		}else{
			DlgMsg.Show("性格在生蛋后才能确定", 3, null);
		}
	}

	void OnBtnHatch()
	{
		if (egg == null) {
			DlgMsg.Show("请选择合适的亲代精灵后生蛋", 3, null);
			return;
		}
		DlgConfirm.Show ("开始生蛋后，两只亲代精灵，以及它们携带的道具，都会消失。确定要开始生蛋吗？",
		                OnConfirmHatch, null);
	}

	void OnConfirmHatch(object param, int resp)
	{
		// A response of 0 is taken as confirmation, as in the other confirm callbacks.
		if (resp == 0) {
			JsonData jsonData = new JsonData ();
			jsonData ["p0"] = petFather.guid;
			jsonData ["p1"] = petMother.guid;
			jsonData ["pos"] = myPos;
			WorldProxy.instance.SendDataToServer("Hatch", jsonData);
			Destroy(gameObject);
		}
	}

	void Update () {
	}

	void InitDlg(JsonData jsonParam)
	{
		// The dialog parameter arrives as a string and holds the nest position.
		myPos = Convert.ToInt32 ((string)jsonParam ["param"]);
		// If this nest already holds an egg, breeding is skipped and the egg dialog opens in its
		// place.
		if (WorldProxy.instance.mainRole.eggMgr.GetEggAtPos (myPos) != null) {
			// 这个窝已经有蛋了，直接打开Egg窗口
			Destroy (gameObject);
			DlgEgg.Show (myPos);
		}
	}
}
