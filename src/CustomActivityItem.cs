/*
 * Shows one custom activity as a tappable row. SetInfo stores the activity and a tap callback,
 * fills the fixed labels and calls Refresh. Refresh derives the status from the main role's record
 * for that activity.
 */
using UnityEngine;

using DaldeDor;

public class CustomActivityItem : MonoBehaviour
{
    public UILabel labName;
    public UILabel labDur;
    public UILabel labTotalAward;
    public UILabel labState;
    public UILabel labRT;
    public UILabel labRB;
    private DelegateObjParam callback;
    private CustomActivityInfo myInfo;

    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    /// <summary>
    /// Hands the stored activity back to the callback given to SetInfo, so SetInfo must run before
    /// the first tap.
    /// </summary>
    void OnTap()
    {
        callback(myInfo);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Refresh()
    {
        labState.text = string.Empty;
        labRT.text = string.Empty;
        labRB.text = string.Empty;
        // Status appears only when the role holds a record for this guid; otherwise the three
        // status labels stay cleared.
        CustomActivityData data = WorldProxy.instance.mainRole.customActivityMgr.FindByGuid(myInfo.guid);
        if (data != null)
        {
            // Running while start plus duration is past server time: dt 1000 with duration 3600
            // counts as running until the server time reaches 4600.
            if (myInfo.dt + myInfo.duration > Timer.SvrTimestampNow())
            {
                labState.text = "[00ff00]已报名";
               
            }
            else
            {

                labState.text = "[00ff00]已结束";

                // Once ended, dt_award 0 shows the red 未领奖 text, 1 leaves the label empty, and any
                // other value shows 已领奖.
                if (data.dt_award == 0)
                {

                    labRT.text = "[ff0000]未领奖";
          

                }

                else if (data.dt_award != 1)
                {
                    labRT.text = "[00ff00]已领奖";
                }
                
            }



        }
    }

    public void SetInfo(CustomActivityInfo info,DelegateObjParam funcTapCallback)
    {
        myInfo = info;
        callback = funcTapCallback;
        labName.text = info.actName;
        labDur.text = StrInfo.Format("{0} - {1}", info.GetStartTime(), info.GetEndTime());
        labTotalAward.text = StrInfo.Format("[000000]总奖金{0}", info.awardTotal.ToString());
        Refresh();

    }


}
