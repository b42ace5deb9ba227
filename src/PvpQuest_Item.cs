/*
 * Shows one PvP quest card with its progress, rewards and complete or replace buttons. When no
 * quest is assigned, it shows a countdown to the next quest instead. Create stores the quest
 * before Unity calls Start, so the Refresh in Start sees it; Refresh runs only there, so the card
 * does not redraw by itself later. The complete and replace actions send the quest id to the
 * server and hide their button at once.
 */
using UnityEngine;
using DaldeDor;

public class PvpQuest_Item : MonoBehaviour
{
    public UILabel labQuestType;
    public GameObject goInProgress;
    public GameObject goNext;
    public UILabel labQuestContent;


    public UILabel labProg;
    public UIProgressBar barProg;
    public UISprite[] sprAward;
    public UILabel[] labAward;
    public UIButton btnRefresh;
    public UISprite sprBg;
    public UILabel labNextTime;

    public UIButton btnComplete;
    PvpQuest myQuest = null;

    // Use this for initialization
    void Start ()
    {
        btnRefresh.onClick.Add(new EventDelegate(OnBtnRefresh));
        btnComplete.onClick.Add(new EventDelegate(OnBtnComplete));
        Refresh();
    }

    void OnBtnComplete()
    {
        WorldProxy.instance.SendDataToServer("PvpQuest_Complete", "qid", myQuest.id);
        btnComplete.gameObject.SetActive(false);
    }

    void OnBtnRefresh()
    {
        // The daily PvpRefreshQuest count controls replacing: at zero a confirmation is asked for,
        // and any other count shows a tip and hides the button.
        if (WorldProxy.instance.mainRole.today.GetTimes("PvpRefreshQuest") == 0)
        {
            DlgConfirm.Show(StrInfo.GetFormatVal("每天只能更换一次任务，确定要更换这个任务吗？"), new OnDlgConfirmReturn(OnConfirmRefresh), null);
        }
        else
        {
            DlgTips.Show(StrInfo.GetFormatVal("今天已经刷新过任务了。"));
            btnRefresh.gameObject.SetActive(false);
        }
    }

    void OnConfirmRefresh(object param, int resp)
    {
        // Only a response of 0 sends the replace request.
        if (resp == 0)
        {
            WorldProxy.instance.SendDataToServer("PvpQuest_Refresh", "qid", myQuest.id);
            btnRefresh.gameObject.SetActive(false);
        }
    }
	
    void Refresh()
    {
        if (myQuest == null)
        {
            btnComplete.gameObject.SetActive(false);
            btnRefresh.gameObject.SetActive(false);
            goInProgress.SetActive(false);
            goNext.SetActive(true);

            // NextPvpQuest is a timestamp; its difference from now is the number of seconds shown.
            labNextTime.text = Timer.Seconds2String(WorldProxy.instance.mainRole.propMgr.GetPropInt("NextPvpQuest") - Timer.TimestampNow(), 2);
        } else
        {
            btnComplete.gameObject.SetActive(myQuest.IsDone());
            goInProgress.SetActive(true);
            goNext.SetActive(false);
            btnRefresh.gameObject.SetActive(WorldProxy.instance.mainRole.today.GetTimes("PvpRefreshQuest") == 0);
            // The description is a format string whose {0} receives the target count.
            labQuestContent.text = string.Format(myQuest.info.GetDesc(), myQuest.info.target);

            labProg.text = myQuest.dt.ToString() + "/" + myQuest.info.target;
            // Multiplying by 1.0f avoids integer division, so 3 of 5 gives 0.6.
            barProg.value = (myQuest.dt * 1.0f) / myQuest.info.target;
            // Rewards fill the award slots left to right in the order tz_cnt, bp, score, skipping
            // any that are zero, so cnt is always the next free slot.
            int cnt = 0;
            if (myQuest.info.tz_cnt > 0)
            {
                string[] arrImg = { "whit_d", "yellow_d", "purple_d", "rainbow_d" };
                // tz_color indexes the four sprite names, so it must be 0 to 3.
                sprAward[cnt].spriteName = arrImg[myQuest.info.tz_color];
                sprAward[cnt].width = 44;
                sprAward[cnt].height = 36;
                labAward[cnt].text = myQuest.info.tz_cnt.ToString();
                cnt++;
            }
            if (myQuest.info.bp > 0)
            {
                sprAward[cnt].spriteName = "battle_chest_stone";
                sprAward[cnt].width = 43;
                sprAward[cnt].height = 38;
                labAward[cnt].text = myQuest.info.bp.ToString();
                cnt++;
            }
            if (myQuest.info.score > 0)
            {
                sprAward[cnt].spriteName = "battle_task_icon";
                sprAward[cnt].width = 40;
                sprAward[cnt].height = 40;
                labAward[cnt].text = myQuest.info.score.ToString();
                cnt++;
            }
        }
       
    }

	void Update ()
    {
		
	}

    public static PvpQuest_Item Create(Transform t, PvpQuest q)
    {
        GameObject go = Instantiate(Resources.Load("Dlg/prefab/PvpQuest_Item")) as GameObject;
        go.transform.parent = t;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, -300 * t.childCount);
        PvpQuest_Item q1 = go.GetComponent<PvpQuest_Item>();
        q1.myQuest = q;
        return q1;
    }
}
