/*
 * Manages the PVP team picker. The current battle team sits in teamPvp at the top, and every other
 * team is a PrefabPvpTeam in listTeam, shown as a carousel. In it, index 1 is the centred, focused
 * team, index 0 is on the left, 2 and 3 are on the right, and the rest are parked off screen.
 * Left, right and search rotate listTeam, and then RefreshTeam tweens each entry to the teamPos
 * slot for its index. Making the focused team current swaps it with teamPvp and tells the server,
 * and the monitored events either refresh one team or rebuild everything through RefreshAllTeam.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
using System.Collections.Generic;

public class DlgPvp_Team : MonitorBase {

    public UIButton btnBack;
    public UIButton btnSet;
    public UIButton btnLeft;
    public UIButton btnRight;

    public GameObject goTeamParent;

    public UIButton btnSetCurTeam;
    public UIButton btnSeek;

    PrefabPvpTeam teamPvp;

    List<PrefabPvpTeam> listTeam = new List<PrefabPvpTeam>();

    /// <summary>
    /// Slot position for each listTeam index; every index from 4 up shares the same off-screen
    /// spot.
    /// </summary>
    Vector3[] teamPos = { 
						    new Vector3(-400f, -280f),
						    new Vector3(0f, -230f), 
						    new Vector3(400f, -280f), 
						    new Vector3(800f, -280f), 
						    new Vector3(1200f, -280f), // 隐藏的战队位置
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f),
                            new Vector3(1200f, -280f)
    };

    Vector3 topTeamPos = new Vector3(0f, 310f);

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSet.onClick.Add(new EventDelegate(OnBtnSet));

        btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(OnBtnRight));

        btnSetCurTeam.onClick.Add(new EventDelegate(OnBtnSetCur));
        btnSeek.onClick.Add(new EventDelegate(OnBtnSeek));

        btnSetCurTeam.GetComponentInChildren<UILabel>().text = StrInfo.GetVal("设为出战队伍");

		MonitorEvent("Team");
        MonitorEvent("TeamMgr");

        MonitorEvent("Prop");

        RefreshAllTeam();
    }

    void OnBtnSeek()
    {
        DlgInput.Show("请输入队伍名称关键字", OnSeekInput);
    }

    void OnSeekInput(object obj, string resp)
    {
        if (!string.IsNullOrEmpty(resp))
        {
            int t = 0;
            // Rotates left one step at a time until the centred team's name contains the text.
            // After listTeam.Count steps it gives up and shows a message.
            while (!listTeam[1].GetTeamName().Contains(resp))
            {
                t++;
                if (t >= listTeam.Count)
                {
                    DlgMsg.Show(StrInfo.Format("没找到名字中包含 {0} 的队伍", resp), 3f);
                    break;
                }

                // Each step snaps the last team to its slot and parks the first one off screen to
                // the left before moving it to the end, like OnBtnRight but without a tween.
                listTeam[listTeam.Count - 1].transform.localPosition = teamPos[listTeam.Count - 1];
                PrefabPvpTeam teamRemove = listTeam[0];
                listTeam.RemoveAt(0);
                teamRemove.transform.localPosition = new Vector3(-800f, -280f);
                listTeam.Add(teamRemove);
            }

            RefreshTeam();
        }
    }

    void OnProp(WorldEvent oneEvent)
    {
        string prop = oneEvent.GetJsonStr("prop");
        string val = oneEvent.GetJsonStr("val");

        if (prop.Contains("PvpTeamName"))
        {
            // The team id is whatever follows the "PvpTeamName" prefix, so "PvpTeamName3" updates
            // team 3's label.
            int tlvl = System.Convert.ToInt32(prop.Substring("PvpTeamName".Length));

            if (tlvl == teamPvp.GetTeamId()) teamPvp.labTeamName.text = teamPvp.GetTeamName();
            else
            {
                for (int i = 0; i < listTeam.Count; i++)
                {
                    if (listTeam[i].GetTeamId() == tlvl)
                    {
                        listTeam[i].labTeamName.text = listTeam[i].GetTeamName();
                    }
                }
            }
        }
    }

    void RefreshAllTeam()
    {
        if (teamPvp != null) Destroy(teamPvp.gameObject);

        teamPvp = PrefabPvpTeam.Create(goTeamParent.transform);
        teamPvp.transform.localPosition = topTeamPos;

        int selTeamId = WorldProxy.instance.mainRole.pvpData.team;
        // A team of 0 means none is chosen, so team 1 becomes current and the server is told.
        if (selTeamId == 0)
        {
            selTeamId = 1;
            WorldProxy.instance.mainRole.pvpData.team = selTeamId;
            WorldProxy.instance.SendDataToServer("PvpSetTeam", "team", selTeamId);
        }
        teamPvp.SetTeam(selTeamId);

        int keepTeamId = 0;
        // Remembers the centred team so the rebuilt carousel can rotate back to it.
        if (listTeam.Count > 0) keepTeamId = listTeam[1].GetTeamId();

        for (int i = 0; i < listTeam.Count; i++)
        {
            Destroy(listTeam[i].gameObject);
        }

        listTeam.Clear();

        // Creates one team past the unlocked count, which shows as locked, capped by
        // "MaxTeamLimit". With MaxTeam 5, no extra teams and team 1 current, listTeam gets ids 2
        // to 6.
        for (int i = 1; i <= ConstVal.GetVal("MaxTeam", 5) + WorldProxy.instance.mainRole.propMgr.GetPropInt("ExPvpTeam") + 1 && i <= ConstVal.GetVal("MaxTeamLimit", 20); i++)
        {
            if (i != selTeamId)
            {
                PrefabPvpTeam pptNew = PrefabPvpTeam.Create(goTeamParent.transform);

                int idx = listTeam.Count;
                // New entries beyond index 4 all go to the shared off-screen slot.
                if (idx > 4) idx = 4;

                pptNew.transform.localPosition = teamPos[idx];
                pptNew.SetTeam(i);
                listTeam.Add(pptNew);
            }
        }

        if (keepTeamId > 0)
        {
            // Rotates until the remembered team is centred again, using the same step as the
            // search.
            while (listTeam[1].GetTeamId() != keepTeamId)
            {
                listTeam[listTeam.Count - 1].transform.localPosition = teamPos[listTeam.Count - 1];
                PrefabPvpTeam teamRemove = listTeam[0];
                listTeam.RemoveAt(0);
                teamRemove.transform.localPosition = new Vector3(-800f, -280f);
                listTeam.Add(teamRemove);
            }
        }

        RefreshTeam();

        Debug.Log("refreshallteam listTeam.Count=" + listTeam.Count);
    }

    void OnTeamMgr(WorldEvent evt)
    {
        RefreshAllTeam();
    }

    void OnTeam(WorldEvent evt)
    {
        int tid = (int)evt.GetJsonData("data")["id"];

        if (teamPvp.GetTeamId() == tid)
        {
            teamPvp.SetTeam(tid);
        }
        else
        {
            foreach (PrefabPvpTeam pt in listTeam)
            {
                if (pt.GetTeamId() == tid)
                {
                    pt.SetTeam(tid);
                }
            }
        }
    }

    void OnBtnSetCur()
    {
        int newTeamId = listTeam[1].GetTeamId();
        // Ids above MaxTeam plus "ExPvpTeam" are the locked extra entry and cannot be made
        // current.
        if (newTeamId > ConstVal.GetVal("MaxTeam", 5) + WorldProxy.instance.mainRole.propMgr.GetPropInt("ExPvpTeam"))
        {
            DlgMsg.Show("尚未解锁,点击锁头解锁更多队伍", 3f);
            return;
        }

        listTeam[listTeam.Count - 1].transform.localPosition = teamPos[listTeam.Count - 1]; ;

        int oldTeamId = WorldProxy.instance.mainRole.pvpData.team;
        WorldProxy.instance.mainRole.pvpData.team = newTeamId;
        WorldProxy.instance.SendDataToServer("PvpSetTeam", "team", newTeamId);

        PrefabPvpTeam teamOld = teamPvp;
        TweenPosition.Begin(teamOld.gameObject, 0.2f, teamPos[1]);
        teamPvp = listTeam[1];
        TweenPosition.Begin(teamPvp.gameObject, 0.2f, topTeamPos);
        // The old team joins the list and the new one leaves it. Sorting by id and then moving the
        // last entry to the front until the old team reaches index 1 keeps its neighbours in id
        // order.
        listTeam.Add(teamOld);
        listTeam.RemoveAt(1);
        listTeam.Sort(delegate(PrefabPvpTeam left, PrefabPvpTeam right) { return left.GetTeamId() - right.GetTeamId(); });
        while (listTeam[1] != teamOld)
        {
            listTeam.Insert(0, listTeam[listTeam.Count - 1]);
            listTeam.RemoveAt(listTeam.Count - 1);
        }
        // Needs at least four teams in the list. Slot 1 keeps the tween started above.
        listTeam[0].transform.localPosition = teamPos[0];
        listTeam[2].transform.localPosition = teamPos[2];
        listTeam[3].transform.localPosition = teamPos[3];
    }

    void OnBtnBack()
    {
        // Closing just destroys the dialog's GameObject.
        Destroy(gameObject);
    }

	void OnBtnSet() {
        int newTeamId = WorldProxy.instance.mainRole.pvpData.team;
        // Opens the team manager on the current battle team, not the focused one.
        DlgTeamMgr.Show(newTeamId);
    }

    void OnBtnLeft()
    {
        PrefabPvpTeam ptLast = listTeam[listTeam.Count - 1];
        listTeam.RemoveAt(listTeam.Count - 1);
        listTeam.Insert(0, ptLast);
        // The new first entry starts off screen to the left, and passing true also tweens the new
        // last entry into its slot.
        listTeam[0].transform.localPosition = new Vector3(-800f, -280f);

        RefreshTeam(true);
    }

    void OnBtnRight()
    {
        Debug.Log("listTeam.Count=" + listTeam.Count);
        int rightIdx = listTeam.Count - 1;
        if (rightIdx > 4) rightIdx = 4;
        // Clamped to 4, the shared off-screen slot, and the last team is snapped there before the
        // list shifts.
        listTeam[listTeam.Count - 1].transform.localPosition = teamPos[rightIdx];
        PrefabPvpTeam ptFirst = listTeam[0];
        listTeam.RemoveAt(0);
        TweenPosition.Begin(ptFirst.gameObject, 0.2f, new Vector3(-800f, -280f));
        // RefreshTeam skips the last entry by default, so the team just moved to the end keeps its
        // tween to the left.
        listTeam.Add(ptFirst);

        RefreshTeam();
    }

    void RefreshTeam(bool bSetLastOne = false)
    {
        // Same spot as topTeamPos.
        TweenPosition.Begin(teamPvp.gameObject, 0.2f, new Vector3(0f, 310f));
        for (int i = 0; i < listTeam.Count - 1; i++)
        {
            TweenPosition.Begin(listTeam[i].gameObject, 0.2f, teamPos[i]);
        }

        if (bSetLastOne)
        {
            // Only OnBtnLeft passes true, because its last entry came from a visible slot and has
            // to slide into its new one.
            TweenPosition.Begin(listTeam[listTeam.Count - 1].gameObject, 0.2f, teamPos[listTeam.Count - 1]);
        }
    }

    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/" + "DlgPvp_Team", true);
    }

}
