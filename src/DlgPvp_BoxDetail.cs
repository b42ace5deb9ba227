/*
 * Shows a detail popup for one PvP box slot and lets the player start unlocking it or pay to open
 * it at once. Show stores the absolute slot index. Start then reads that slot from the main role's
 * PvP data to fill the labels and choose which buttons appear. Each action sends a request to the
 * server and closes the popup.
 */
using LitJson;
using DaldeDor;
using UnityEngine;


public class DlgPvp_BoxDetail : MonoBehaviour
{
	public UIButton btnBg;
	public UIButton btnUnlock;
	public UIButton btnOpenNow;
	public UISprite sprArrow;
	public UISprite sprBox;
	public UILabel labBoxName;
	public UILabel labBoxColor;
	public UILabel labBpCnt;
	public UILabel labTieZhiCnt;
	public UILabel labXiYouTieZhiCnt;
	public UILabel labTimeRemain;
	public UILabel labGemOpen;
	public UILabel labUnlockTime;
	public UILabel labAnotherUnlocking;
	public GameObject goAtLast;

	/// <summary>
	/// Absolute index into pvpData.slots; the caller has already applied the mode offset.
	/// </summary>
	int mySlot;
	RolePvpData pvpData;

	// Use this for initialization
	void Start ()
	{
		btnBg.onClick.Add(new EventDelegate(OnTapBg));
		btnUnlock.onClick.Add(new EventDelegate(OnBtnUnlock));
		btnOpenNow.onClick.Add(new EventDelegate(OnBtnOpenNow));
		pvpData = WorldProxy.instance.mainRole.pvpData;
		PvpBoxInfo inf = PvpBoxInfo.GetInfo(pvpData.slots[mySlot].box);
		// goAtLast is hidden when tz[0] and tz[2] are both zero; these are the same pair that is
		// summed for labXiYouTieZhiCnt.
		if(inf.tz[0]==0 && inf.tz[2] ==0)
		{
			goAtLast.SetActive(false);
		}
		labBoxName.text = inf.GetName();
		labBoxColor.text = string.Empty;
		// Slots 0 to 3 put the arrow at x -240, -80, 80 and 240.
		sprArrow.transform.localPosition = new Vector3(-240 + mySlot*160, -191f);
		sprBox.spriteName = "chest" + inf.color;
		sprBox.MakePixelPerfect();
		sprBox.transform.localScale = 0.5f * Vector3.one;
		labBpCnt.text = inf.bp.ToString();
		if(inf.bp_max>0) labBpCnt.text += "~" + inf.bp_max.ToString();
		labTieZhiCnt.text = "x" + inf.tz_total.ToString();
		labXiYouTieZhiCnt.text = "x" + (inf.tz[0]+inf.tz[2]).ToString();
		labUnlockTime.text = inf.h.ToString() + "小时";
		
		labAnotherUnlocking.gameObject.SetActive(false);
		// A t_open of 0 means unlocking has not started. If another box in this mode is unlocking,
		// only paying to open is offered; otherwise the unlock button is shown.
		if(pvpData.slots[mySlot].t_open == 0)
		{
			if(pvpData.BoxIdxUnlocking(DlgPvp_PageFight.curMode)>=0)
			{
				labAnotherUnlocking.gameObject.SetActive(true);
				btnOpenNow.transform.parent.gameObject.SetActive(true);
				btnUnlock.transform.parent.gameObject.SetActive(false);
				labGemOpen.text = pvpData.slots[mySlot].OpenCost().ToString();
				labTimeRemain.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				btnOpenNow.transform.parent.gameObject.SetActive(false);
				btnUnlock.transform.parent.gameObject.SetActive(true);
				labUnlockTime.gameObject.SetActive(true);
			}
		}
		else
		{
			btnOpenNow.transform.parent.gameObject.SetActive(true);
			btnUnlock.transform.parent.gameObject.SetActive(false);
			labGemOpen.text = pvpData.slots[mySlot].OpenCost().ToString();
			labTimeRemain.text = Timer.Seconds2String(pvpData.slots[mySlot].SecondsToOpen(),2);
			labTimeRemain.transform.parent.gameObject.SetActive(true);
		}
	}

	void OnTapBg()
	{
		Destroy(gameObject);
	}

	void OnBtnUnlock()
	{
		WorldProxy.instance.SendDataToServer("UnlockBox","slot",mySlot);
		Destroy(gameObject);
	}

	void OnBtnOpenNow()
	{
		DlgConfirm.Show(string.Format(StrInfo.GetFormatVal("确定要花费{0}{1}直接打开宝箱吗？"),ItemInfo.GetInfo(990001).GetName(),pvpData.slots[mySlot].OpenCost()),new OnDlgConfirmReturn(OnConfirm),null);
	}

	/// <summary>
	/// Only resp 0 acts. If itemMgr.P is below OpenCost, a message appears and the popup stays
	/// open; otherwise OpenBox is sent with gem 1.
	/// </summary>
	void OnConfirm(object param,int resp)
	{
		if(resp == 0)
		{
			if(WorldProxy.instance.mainRole.itemMgr.P< pvpData.slots[mySlot].OpenCost())
			{
				DlgMsg.Show(StrInfo.GetFormatVal("零花钱不足！"),5f,null);
				return;
			}
			JsonData jd = new JsonData();
			jd["slot"] = mySlot;
			jd["gem"] = 1;
			WorldProxy.instance.SendDataToServer("OpenBox",jd);
			Destroy(gameObject);
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// mySlot is set after ShowDlg returns, which is in time because Unity runs Start later, before
	/// the first Update.
	/// </summary>
	public static void Show(int slot)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvp_BoxDetail", true);
		go.GetComponent<DlgPvp_BoxDetail>().mySlot = slot;
	}
}
