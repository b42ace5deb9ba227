/*
 * Shows one PvP activity as a tappable card in a vertical list and sends taps either to the server
 * or to an activity dialog. Create stacks a new card under the parent's last card and calls
 * SetActivity, which stores the activity definition and runs Refresh. Refresh reloads the role's
 * record for that activity and sets the cost, progress, done and lock widgets from it.
 * CanGetFinalAward is used by both Refresh and OnTap, so the chest shown and the tap action agree.
 * OnTap reads the record that Refresh loads, so Refresh must have run first.
 */
using UnityEngine;
using DaldeDor;

public class PrefabPvpActivity : MonoBehaviour
{
	public UITexture texBg;
	public UILabel labTitle;
	public UILabel labDesc;
	public UILabel labTime;
	public GameObject goCost;
	public UILabel lab1free;
	public UILabel labNeed;
	public GameObject goDone;
	public GameObject goProg;
	public UILabel labWinTimes;
    public GameObject[] sprX;

    public UIButton btnRule;

    public UIButton btnTv;
	void Start ()
	{
		GetComponent <UIButton> ().onClick.Add (new EventDelegate (OnTap));
		btnRule.onClick.Add (new EventDelegate (OnTapRule));
		btnTv.onClick.Add (new EventDelegate (OnBtnTv));
	}

    void OnBtnTv()
    {
        DlgPvp_TV.Show(myInfo.id);
    }

	void OnTapRule()
	{
		if (Timer.TimestampNow () - lastTapRule > 0) {
			WorldProxy.instance.SendDataToServer ("PvpActivityRule", "activity", myInfo.id);
		}
	}

	public UISprite sprFinalAward;
	/// <summary>
	/// True only when dt is above 0, the final award is unclaimed and awardGet has reached the win
	/// count. Then any one of three cases qualifies: the current time is inside the window of
	/// extHours hours after tsEnd (extHours 2 gives 7200 seconds), three or more losses, or
	/// reaching max_win.
	/// </summary>
	bool CanGetFinalAward()
	{
		bool bCan = false;
		if (myData.dt > 0 && myData.finalAward == 0 && myData.awardGet >= myData.win) {
			if (Timer.TimestampNow () > myData.info.tsEnd && Timer.TimestampNow () < myData.info.tsEnd + 3600 * myData.info.extHours) {
				bCan = true;
			} else if (myData.lose >= 3) {
				bCan = true;
			} else if (myData.win >= myData.info.max_win) {
				bCan = true;
			}
		}
		return bCan;
	}
	void OnTap()
	{
		if (CanGetFinalAward ()) {
			LitJson.JsonData jd = new LitJson.JsonData ();
			jd ["act"] = myInfo.id;
			WorldProxy.instance.SendDataToServer ("ActivityGetFinalAward", jd);
		} else {
			// Before the start, after the end, with dt at 0, or at three losses on a paid
			// activity, the info dialog opens; otherwise the progress dialog opens.
			if (myData.info.tsBegin > Timer.TimestampNow () || myData.info.tsEnd < Timer.TimestampNow () || myData.dt == 0 ||
                (myData.lose >= 3 && myInfo.cost > 0)) {
				DlgPvp_ActivityInfo.Show(myInfo.id);
			} else {
				DlgPvp_ActivityProg.Show(myInfo.id);
			}
		}
	}
		
	// Update is called once per frame
	void Update () {
		
	}

	PvpActivityInfo myInfo;
	RoleActivityData myData;

	public UILabel labSubTitle;

    public UISprite sprArrow;

    public UISprite sprLock;

    public UISprite sprIdx;


	public void SetActivity(PvpActivityInfo info)
	{
		myInfo = info;
		Refresh ();
	}

	int lastTapRule = 0;
	public void Refresh()
	{
		// Reloaded on every call so each redraw uses the role's current record.
		myData = WorldProxy.instance.mainRole.GetActivityData (myInfo.id);

		if (Application.isEditor) {
			Debug.Log ("myData.Activity" + myInfo.id.ToString () + ":" + myData.ToJsonData ().ToJson ());
		}
		// res[1] names the background texture; when it is empty a name is built from the id padded
		// to three digits, so id 7 gives 007bg.png.
		string bg = myInfo.res [1];
		if (string.IsNullOrEmpty (bg)) {
			bg = myInfo.id.ToString ("D3") + "bg.png";
		}
		StartCoroutine (ResMgr.cs.SetActivityTexture (texBg, bg));

		labTitle.text = myInfo.GetName ();
		labSubTitle.text = StrInfo.GetVal (myInfo.sub_title);
		labDesc.text = myInfo.GetDesc ();
		sprFinalAward.spriteName = string.Empty;
		// Picks the chest by integer division, with max_win / max_award wins per box and the index
		// capped at max_award, so boxs needs max_award + 1 entries. With max_win 12 and max_award
		// 3 there are 4 wins per box, so 9 wins gives index 2 and 12 wins gives index 3.
		PvpBoxInfo boxInfo = PvpBoxInfo.GetInfo (myInfo.boxs [Mathf.Min (myData.win / (myInfo.max_win / myInfo.max_award), myInfo.max_award)]);
		if (boxInfo != null) {
			sprFinalAward.spriteName = "chest" + boxInfo.color;
		}
		sprFinalAward.gameObject.SetActive (CanGetFinalAward ());
		if (myData.info.tsBegin > Timer.TimestampNow ()) {
			
			labTime.text = StrInfo.GetFormatVal ("离开始还有：") + myData.Time2Begin ();
			goCost.SetActive (false);
			goDone.SetActive (false);
			goProg.SetActive (false);

		} else if (myData.info.tsEnd < Timer.TimestampNow ()) {
			labTime.text = StrInfo.GetFormatVal ("已经结束");
			goProg.SetActive (false);
			goDone.SetActive (myData.AllDone());
			goCost.SetActive (false);
			lab1free.enabled = myData.resetTimes == 0;

		} else {
			goDone.SetActive (myData.AllDone());
			labTime.text = StrInfo.GetFormatVal ("离结束还有：") + myData.Time2End ();

			// With dt at 0 the cost panel replaces progress, which matches OnTap sending such taps
			// to the info dialog.
			if (myData.dt == 0) {
				goProg.SetActive (false);
				goCost.SetActive (true);
			} else {
				goProg.SetActive (true);
				goCost.SetActive (false);
				if (CanGetFinalAward ()) {
					goProg.SetActive (false);
					goCost.SetActive (false);
				} else if (myData.AllDone()) {
					goProg.SetActive (false);
					if (myData.awardGet < myInfo.max_win) {
						goCost.SetActive (true);
						goDone.SetActive (false);
					}
				}
			}
			lab1free.enabled = myData.resetTimes == 0;
			labWinTimes.text = myData.win.ToString ();
			// A free activity narrows the progress sprite to 160, centers the win count and hides
			// the whole loss-mark row, which is the parent of sprX[0].
			if (myInfo.cost == 0) {
				goProg.GetComponent <UISprite> ().width = 160;
				labWinTimes.transform.localPosition = new Vector3 (0, 12);
				sprX [0].transform.parent.gameObject.SetActive (false);
			} else {
				labWinTimes.transform.localPosition = new Vector3 (-80,12);
			}
			// After a reset or three losses the price is shown and the free-first-time label is
			// hidden.
			if (myData.resetTimes > 0 || myData.lose >= 3) {
				labNeed.gameObject.SetActive (true);
				labNeed.text = myInfo.cost.ToString ();
				lab1free.enabled = false;
			} else {
				labNeed.gameObject.SetActive (false);
			}

            // One mark per loss: with lose at 2 the first two marks are lit.
            for (int i = 0; i < sprX.Length; i++)
            {
                sprX[i].gameObject.SetActive(i < myData.lose);
            }
		}
		// Runs after the phase logic so the lock overrides whatever that logic set: until the
		// previous activity's final award is claimed, every panel is hidden and the description
		// names the required activity.
		if (myInfo.prev_id > 0) {
			PvpActivityInfo prev_info = PvpActivityInfo.GetInfo (myInfo.prev_id);
			RoleActivityData prevData = WorldProxy.instance.mainRole.GetActivityData (myInfo.prev_id);
			if (prevData.finalAward == 0) {
				sprLock.gameObject.SetActive (true);
				goCost.SetActive (false);
				goDone.SetActive (false);
				goProg.SetActive (false);
                labDesc.text = StrInfo.Format ("解锁需完成：{0}", StrInfo.GetVal (prev_info.sub_title));
            
			} else {
				sprLock.gameObject.SetActive (false);
			}

		}
	}

	/// <summary>
	/// Reads the parent's last child before instantiating, because the new card becomes the last
	/// child afterwards. The first card sits at y 240. Each later card sits 380 below the previous
	/// one, or 280 below when both share a positive group_id; in that case the new card's title row
	/// is hidden and an arrow is shown.
	/// </summary>
	public static PrefabPvpActivity Create(Transform tParent, PvpActivityInfo info)
	{
		PrefabPvpActivity prevActivity = null;
		if (tParent.childCount > 0) {
			prevActivity = tParent.GetChild (tParent.childCount - 1).GetComponent <PrefabPvpActivity> ();
		}
		GameObject go = Instantiate (Resources.Load ("dlg/prefab/prefabpvpactivity"), tParent) as GameObject;
		go.transform.localScale = Vector3.one;
		PrefabPvpActivity pa = go.GetComponent<PrefabPvpActivity> ();
		Vector3 position = new Vector3 (0, 240);
		if (prevActivity != null) {
            
			position = prevActivity.transform.localPosition - new Vector3 (0, 380);
			if (prevActivity.myInfo.group_id == info.group_id && info.group_id > 0) {
				position = prevActivity.transform.localPosition - new Vector3 (0, 280);
				pa.labTitle.transform.parent.gameObject.SetActive (false);
                 pa.sprArrow.gameObject.SetActive(true);
            } else {
				
			}

		}
        if (info.sub_idx > 0)
        {
            pa.sprIdx.gameObject.SetActive(true);
            pa.sprIdx.spriteName = "battle_sports4_" + info.sub_idx;
        }
		go.transform.localPosition = position;
		pa.SetActivity (info);
		return pa;
	}
}
