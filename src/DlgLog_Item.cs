/*
 * Displays one row of the quest log. SetQuest fills the row and stores the owner's tap callback,
 * and OnTap passes the row's quest and GameObject back through that callback. For quests with an
 * Expire property, a countdown replaces the progress label every second.
 */
using DaldeDor;
using UnityEngine;

public class DlgLog_Item : MonoBehaviour
{
    public delegate void OnTapQuest(Quest q, GameObject item);

    public UILabel labItem;
    public UISprite sprItem;
    public UILabel labProg;
    public UISprite sprSel;

    private Quest myQuest;
    private OnTapQuest callback;

    private void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    private void OnTap()
    {
        callback(myQuest, gameObject);
    }

    public void SetSel(bool bSel)
    {
        sprSel.gameObject.SetActive(bSel);
    }

    private void RefreshTimeRemain()
    {
        // A negative remaining time shows the timeout text instead of a countdown.
        int seconds = myQuest.GetRemainSeconds();
        if (seconds < 0)
            labProg.text = StrInfo.GetVal("超时");
        else
            labProg.text = "剩余时间:" + Timer.Seconds2String(seconds, 2);
    }

    private void Update()
    {
    }

    public void SetQuest(Quest q, OnTapQuest onTapCallback)
    {
        myQuest = q;
        callback = onTapCallback;
        labItem.text = QuestInfo.GetInfo(q.id).GetName();
        labProg.text = q.propMgr.GetProp("Prog");
        sprSel.gameObject.SetActive(false);
        // The first refresh comes after 0.1 s and then repeats every second, replacing the Prog
        // text set above.
        if (q.propMgr.HasProp("Expire"))
            InvokeRepeating("RefreshTimeRemain", 0.1f, 1.0f);
    }
}
