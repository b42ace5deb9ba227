/*
 * Drives the main menu: two 720-unit pages in a scroll view, tied to two tabs, plus a set of
 * buttons that open other dialogs or send requests. Page 0 sits at scroll x = 0 and page 1 at x =
 * -720. After a drag the view snaps to whichever page is nearer, and picking a tab scrolls to its
 * page. All buttons share OnBtnTap, which reads the button's index from its name and switches on
 * it.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

/// <summary>
/// 主控界面，选择去队伍还是图鉴界面
/// </summary>
public class DlgMainMenu : MonoBehaviour
{
    public UIButton btnBack;        //退出按钮
    public UIToggle[] tabs;         //切换tab
    public UIButton[] btns;         //按钮
    public UIScrollView scroll;

    private static OnDlgConfirmReturn kg = null;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        scroll.onDragFinished += OnScrollFinish;
        scroll.onStoppedMoving += OnScrollStop;

        foreach (UIToggle ut in tabs)
            ut.onChange.Add(new EventDelegate(OnTabChange));

        foreach (UIButton ub in btns)
        {
            ub.onClick.Add(new EventDelegate(OnBtnTap));
        }
    }

    /// <summary>
    /// 滑动停止，只有滑动停止才可以设置为满屏设置
    /// </summary>
    private void OnScrollStop()
    {
        // Target x for the current tab: 0 for tabs[0], -720 otherwise.
        float curVal = 0;
        if (tabs[0].value)
            curVal = 0;
        else
        {
            curVal = -720;
        }

        // Only snaps when the view is more than 10 units off target; at x = -715 with tabs[1] on,
        // the gap is 5 and nothing happens.
        if (Mathf.Abs(scroll.transform.localPosition.x - curVal) > 10)
            OnScrollFinish();        //滑动停止
    }

    private void OnScrollFinish()
    {
        // -360 is the midpoint between the pages. At x = -500 the view goes to page 1: if tabs[1]
        // is already on, it scrolls by (720 - 500) / 720 / scrollWheelFactor; otherwise turning
        // tabs[1] on leads OnTabChange to make the same scroll.
        if (scroll.transform.localPosition.x < -360)
        {
            if (tabs[1].value)
                scroll.Scroll((720 + scroll.transform.localPosition.x) / 720 / scroll.scrollWheelFactor);
            else
                tabs[1].value = true;
        }
        else
        {
            // The same for page 0, scrolling by x / 720 / scrollWheelFactor, which is 0 when the
            // view is already in place.
            if (tabs[0].value)
                scroll.Scroll(scroll.transform.localPosition.x / 720 / scroll.scrollWheelFactor);
            else
                tabs[0].value = true;
        }
    }

    private void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    private void OnBtnTap()
    {
        if (WorldProxy.instance.mainRole.lockByScript > 0)     //正在脚本锁定中，不能操作，就直接关闭这个界面
        {
            Destroy(gameObject);
            return;
        }

        // The index is the name from the fourth character on, so a button named "btn7" gives 7. A
        // non-numeric remainder makes Convert throw, and an index with no case does nothing.
        int btnId = System.Convert.ToInt32(UIButton.current.name.Substring(3));
        switch (btnId)
        {
            case 0:     //精灵
                DlgPetsInBag.Show();
                break;

            case 1:     //图鉴
                // Requires quest 25 to have reached at least the hasGet state.
                if (WorldProxy.instance.mainRole.questMgr.GetQuestState(25) >= DaldeDor.QuestState.hasGet)
                {
                    DlgHandbook.Show();
                }
                else
                {
                    DlgMsg.Show("我还没有获得图鉴，所以现在还没有办法查看", 5, null);
                }
                break;

            case 2:     //背包
                DlgItems.Show(0);
                break;

            case 3:     //玩家自身信息
                DlgSelfInfo.Show();
                break;

            case 4:     //日志，包括邮箱
                DlgLog.Show();
                break;

            case 5:     //精灵朋友
                DlgFriend.Show();
                break;

            case 6:     //世界地图
                if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(231016) > 0)      //有世界地图才可以看
                {
                    DlgWorld.Show(null);
                }
                else
                {
                    DlgMsg.Show("我还没有获得地图，所以现在还没有办法查看", 5, null);
                }
                break;

            case 7:     //精灵竞技场
                {
                    // Cases 7 and 10 send the same os and pt payload and differ only in the
                    // command name.
                    JsonData jd = new JsonData();
                    jd["os"] = ResMgr.cs.os;
                    jd["pt"] = GameStart.pt;
                    WorldProxy.instance.SendDataToServer("OnBtnPvp", jd);
                }
                break;

            case 8:     //切换账号
                DlgConfirm.Show(StrInfo.GetVal("确定要退出当前账号回到登录界面吗？"), (object param, int resp) =>
                {
                    if (resp == 0)
                    {
                        //断线后，将执行重新登录动作
                        GameStart.switchAccount = true;         //是切换账号
                        // The flag is set before Shutdown so it is already true when the
                        // disconnect is handled.
                        WorldProxy.instance.tcpConn.Shutdown();
                    }
                }, null);
                break;
            case 9:     //设置
                DlgSetting.Show();
                break;

            case 10:    //活动
                {
                    JsonData jd = new JsonData();
                    jd["os"] = ResMgr.cs.os;
                    jd["pt"] = GameStart.pt;
                    WorldProxy.instance.SendDataToServer("OnBtnAuthor", jd);
                }
                break;
            case 11:    //感谢玩家
                DlgThankPlayer.Show();
                break;
            case 19:    //GM指令
                DlgGmCmd.Show();
                break;
        }
    }

    /// <summary>
    /// 切换tab
    /// </summary>
    private void OnTabChange()
    {
        // Reacts only to a tab turning on; the tab turning off also fires onChange and is ignored.
        if (UIToggle.current.value)
        {
            if (System.Convert.ToInt32(UIToggle.current.name.Substring(3)) == 0)
            {
                // The view is already at page 0, so no scroll is needed.
                if (scroll.transform.localPosition.x == 0)
                {
                    return;
                }
                scroll.Scroll(scroll.transform.localPosition.x / 720 / scroll.scrollWheelFactor);
            }
            else
            {
                // Scrolls toward page 1 by (720 + x) / 720 / scrollWheelFactor, which is 0 when x
                // is already -720.
                scroll.Scroll((720 + scroll.transform.localPosition.x) / 720 / scroll.scrollWheelFactor);
            }
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// 显示
    /// </summary>
    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgMainMenu", true);
    }
}
