/*
 * A summary tile of handbook progress, either for the whole handbook (SetGlobal) or for one region
 * (SetRegion). It shows the obtained and met counts from the main role's petHistoryMgr. A crown
 * appears once the obtained count reaches the total.
 */
using UnityEngine;
using DaldeDor;

public class HandbookGenItem : MonoBehaviour
{
	public UILabel labGetCnt;
	public UILabel labUngetCnt;
	public UISprite sprBg;
	public UISprite sprCrown;
	public UILabel labTitle;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void SetGlobal()
	{
		labTitle.text = StrInfo.GetVal("hb_global");
		int cnt1 = WorldProxy.instance.mainRole.petHistoryMgr.CountMeet;
		int cnt2 = WorldProxy.instance.mainRole.petHistoryMgr.CountGet;
		// labGetCnt shows CountGet, and labUngetCnt shows CountMeet.
		labGetCnt.text = cnt2.ToString();
		labUngetCnt.text = cnt1.ToString();
		sprCrown.gameObject.SetActive(cnt2 >= DaldeDor.PetInfo.handbookGlobal.Count);
	}

	public void SetRegion(RegionInfo info)
	{
		// The tile object is renamed to the region id.
		gameObject.name = info.id.ToString();

		labTitle.text = info.GetName() + StrInfo.GetVal("hb_suffix");
		// Regions with open > 0 show live counts and can be tapped. Closed regions are greyed,
		// show zeros and disable the button, without querying any counts.
		if (info.open > 0)
		{
			sprBg.color = Color.white;
			GetComponent<UIButton>().enabled = true;

			int cnt1 = WorldProxy.instance.mainRole.petHistoryMgr.CountGetInRegion(info);
			labGetCnt.text = cnt1.ToString();
			labUngetCnt.text = WorldProxy.instance.mainRole.petHistoryMgr.CountMeetInRegion(info).ToString();
			// The crown shows once the obtained count reaches info.total.
			sprCrown.gameObject.SetActive(cnt1 >= info.total);
		}
		else
		{
			sprBg.color = Color.gray;
			sprCrown.gameObject.SetActive(false);
			labGetCnt.text = "0";
			labUngetCnt.text = "0";
			GetComponent<UIButton>().enabled = false;
		}
	}
}
