/*
 * Runs a multiple-choice check built from an NPC talk: the first section is the question, and each
 * toggle shows one option. The dialog has to be opened through Show, because Start reads talk. The
 * countdown comes from the role's tsRobot timestamp plus the RobotCheckSeconds constant. The
 * chosen answer, or -1 on timeout, is sent as NpcTalkDone, and then the dialog closes.
 */
using UnityEngine;
using System;
using LitJson;
using DaldeDor;

public class DlgTuringTest2 : MonoBehaviour
{
    public UILabel labTitle;
    public UIToggle[] togs;
    public UIButton btnOK;
    public UILabel labTime;
    private NpcTalkData talk;
    private int curSel = -1;
    private float secondsRemain = 60;

    // Use this for initialization
    void Start()
    {
        // The question panel is placed at a random offset each time the dialog opens.
        labTitle.transform.parent.localPosition = new Vector3(MyRandom.Rand(-100, 100), MyRandom.Rand(-300, 300));
        labTitle.text = talk.sections[0].content;
        for (int i = 0; i < togs.Length; ++i)
        {
            // Each toggle's label sits on its parent object. The toggle index is stored as the
            // object name so OnTapTog can recover it. This expects options to have at least as
            // many entries as togs.
            togs[i].transform.parent.GetComponent<UILabel>().text = talk.options[i].label;
            togs[i].gameObject.name = i.ToString();
            togs[i].onChange.Add(new EventDelegate(OnTapTog));
        }
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        this.secondsRemain = ConstVal.GetVal("RobotCheckSeconds", 60);
        // process remain time
        if (WorldProxy.instance.mainRole != null)
        {
            // Remaining time is tsRobot + limit - server now; for example, 1000 + 60 - 1030 leaves
            // 30. Without a main role, the full limit is used.
            this.secondsRemain = WorldProxy.instance.mainRole.propMgr.GetPropInt("tsRobot") + ConstVal.GetVal("RobotCheckSeconds", 60) - Timer.SvrTimestampNow();

            if (this.secondsRemain <= 0)
            {
                SendRespToServer(-1);
            }
        }
    }

    void OnTapTog()
    {
        // Only a toggle turning on updates the choice, so the previous toggle turning off is
        // ignored.
        if (UIToggle.current.value)
        {
            curSel = Convert.ToInt32(UIToggle.current.name);
        }
    }

    // Update is called once per frame
    void Update()
    {
        this.secondsRemain -= Time.unscaledDeltaTime;

        if (secondsRemain < 0.1f)
        {
            SendRespToServer(-1);
        }

        labTime.text = Convert.ToInt32(this.secondsRemain).ToString();
    }

    void OnBtnOK()
    {
        if (curSel < 0)
        {
            DlgMsg.Show("请点击答案，选择一个你认为正确的");
            return;
        }
        // When RobotCheckConfirm is above 0 (the default is 1), a confirmation step is added, and
        // a resp of 0 then submits the answer.
        if (ConstVal.GetVal("RobotCheckConfirm", 1) > 0)
        {
            DlgConfirm.Show(StrInfo.Format("你选择的答案是 {0}\n确定提交吗？", talk.options[curSel].label), OnConfirmSend);
        }
        else
        {
            SendRespToServer(curSel);
        }
    }

    void OnConfirmSend(object obj, int resp)
    {
        if (resp == 0)
        {
            SendRespToServer(curSel);
        }
    }

    void SendRespToServer(int sel)
    {
        TalkResponse tr = new TalkResponse();
        tr.talk_id = talk.talk_id;
        tr.talk_param = talk.callbackParam;
        // -1 means no answer and is sent with an empty option parameter. Otherwise the option's
        // own opt_id and ex are sent, not the toggle index.
        if (sel < 0)
        {
            tr.sel_opt = -1;
            tr.opt_param = string.Empty;
        }
        else
        {
            tr.sel_opt = talk.options[sel].opt_id;
            tr.opt_param = talk.options[sel].ex;
        }
        tr.npc_id = talk.npcSerial;
        tr.obj_id = talk.npcSerial;
        WorldProxy.instance.SendDataToServer("NpcTalkDone", tr.ToJsonData());

        Destroy(gameObject);
    }

    public static void Show(NpcTalkData talk)
    {
        DlgTuringTest2 cs = DlgUtil.ShowDlg("Dlg/DlgTuringTest2").GetComponent<DlgTuringTest2>();
        cs.talk = talk;
    }
}
