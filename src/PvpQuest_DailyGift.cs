/*
 * Shows three daily gift slots that open one at a time, each once four hours have passed since the
 * dg_ts timestamp. Every second, Refresh reads the claim count and that timestamp from the role's
 * daily record. Slots before the count are marked claimed, the slot at the count shows a countdown
 * or an open prompt, and later slots stay pending. A tap sends a claim only for that current slot,
 * and only after its countdown has run out.
 */
using UnityEngine;
using DaldeDor;

public class PvpQuest_DailyGift : MonoBehaviour
{
    public UISprite[] slotBg;
    public UISprite[] slotDone;
    public UILabel[] questScore;
    public UILabel[] timeRemain;
    // Use this for initialization
    RoleToday today;
    void Start ()
    {
        for (int i = 0; i < slotBg.Length; i++)
        {
            // Each slot is renamed to its index so OnBtnTap can recover the tapped slot from
            // UIButton.current.name.
            slotBg[i].name = i.ToString();
            slotBg[i].GetComponent <UIButton> ().onClick.Add(new EventDelegate(OnBtnTap));
        }
        Refresh();
        // Repeats by method name once per second to keep the countdown current.
        InvokeRepeating("Refresh", 1, 1);
    }

    void OnBtnTap()
    {
        int idx = System.Convert.ToInt32(UIButton.current.name);
        today = WorldProxy.instance.mainRole.today;
        int doneTimes = today.GetTimes("dg_times");
        int tm = today.GetTimes("dg_ts");
        // Seconds left until dg_ts plus four hours; zero or less means the gift can be claimed.
        int secRemain = tm + 4 * 3600 - Timer.TimestampNow();
        if (idx == doneTimes && secRemain <= 0)
        {
            WorldProxy.instance.SendDataToServer("PvpQuest_GetDailyGift", "idx", idx);
        }
    }
	
	void Refresh ()
    {
        today = WorldProxy.instance.mainRole.today;
        int doneTimes = today.GetTimes("dg_times");
        int tm = today.GetTimes("dg_ts");
        int secRemain = tm + 4 * 3600 - Timer.TimestampNow();
        // Fixed at three slots, so every slot array needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            if (i < doneTimes)
            {
                slotBg[i].spriteName = "battle_task_done";
                slotDone[i].gameObject.SetActive(true);
                questScore[i].gameObject.SetActive(false);
                timeRemain[i].gameObject.SetActive(false);
            } else if (i == doneTimes)
            {
                slotDone[i].gameObject.SetActive(false);
                questScore[i].gameObject.SetActive(true);
                timeRemain[i].gameObject.SetActive(true);
                if (secRemain <= 0)
                {
                    slotBg[i].spriteName = "battle_task_done_accomplish";
                    timeRemain[i].text = StrInfo.GetVal("打开");
                } else
                {
                    slotBg[i].spriteName = "battle_task_hventdone";
                    timeRemain[i].text = Timer.Seconds2String(secRemain, 2);
                }
                questScore[i].text = "+" + InfoMgr<PvpQuestInfo>.GetInfo(1).score.ToString();
            } else
            {
                slotBg[i].spriteName = "battle_task_hventdone";
                slotDone[i].gameObject.SetActive(false);
                questScore[i].gameObject.SetActive(true);
                questScore[i].text = "+" + InfoMgr<PvpQuestInfo>.GetInfo(1).score.ToString();
                timeRemain[i].gameObject.SetActive(false);
            }
            slotBg[i].MakePixelPerfect();
        }
    }

    void Update()
    {
    }

    public static void Create(Transform tParent)
    {
        GameObject go = Instantiate(Resources.Load("Dlg/prefab/PvpQuest_DailyGift")) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        // Parenting comes first, so childCount already counts the new object and the first gift
        // lands at y -300.
        go.transform.localPosition = new Vector3(0, -300 * tParent.childCount);
    }
}
