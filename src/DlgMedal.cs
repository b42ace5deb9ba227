/*
 * Medal screen with one tab per medal type, a list of medal items for the chosen tab and a detail
 * panel for the selected medal. Selecting a tab stops any list still being built, clears it and
 * starts CreateMedals. Tapping an item loads that medal's info and owned record into curMedalInfo
 * and curMedal and redraws the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using DaldeDor;

public class DlgMedal : MonoBehaviour
{
    public UILabel labTotal;
    public UILabel labCurName;
    public UILabel labMp;
    public UILabel labDate;
    public UILabel labDesc;
    public UILabel labProg;

    public UISprite sprCurIcon;
    public UIScrollView list;
    public UIButton btnBack;
    public UIButton btnSort;

    public UIToggle[] tabs;
    Medal curMedal;
    MedalInfo curMedalInfo;

    void Start ()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSort.onClick.Add(new EventDelegate(OnBtnSort));

        for (int i = 0; i < tabs.Length; ++i)
        {
            // The tab's index is stored as its name so OnTabChanged can recover it.
            tabs[i].name = i.ToString();
            tabs[i].GetComponentInChildren<UILabel>().text = MedalInfo.types[i];
            tabs[i].onChange.Add(new EventDelegate(OnTabChanged));
        }

        if (WorldProxy.instance.mainRole.itemMgr.CountItemTypesForMedal(WorldProxy.instance.mainRole.propMgr))
        {
            WorldProxy.instance.SendDataToServer("CountItemTypesForMedal", "ts", Timer.TimestampNow());
        }
        // Turning on the first tab fires OnTabChanged through the handler added above, which
        // builds the first list.
        tabs[0].value = true;
    }

    void OnTabChanged()
    {
        if (UIToggle.current.value)
        {
            int tIdx = Convert.ToInt32(UIToggle.current.name);
            StopAllCoroutines();
            NGUITools.DestroyChildren(list.transform);
            StartCoroutine(CreateMedals(MedalInfo.types[tIdx]));
        }
    }

    IEnumerator CreateMedals(string tp)
    {
        yield return null;
        yield return null;
        int total = 0;
        int getCnt = 0;
        foreach (MedalInfo info in InfoMgr<MedalInfo>.table.Values)
        {
            // total counts every open medal of this type. Only medals with no prerequisite (prev
            // 0) or already owned get an item.
            if (info.open <= 0) continue;
            if (info.tp != tp) continue;
            ++total;
            Medal medal = WorldProxy.instance.mainRole.medalMgr.FindById(info.id);
            if (info.prev == 0 || medal != null)
            {
                if (medal != null) ++getCnt;
                DlgMedal_Item.Create(list.transform, info.id, OnTapMedal);
                // While curMedal is null, each new item is auto-selected. An unowned medal leaves
                // curMedal null, so the selection settles on the first owned medal, or on the last
                // item if none is owned.
                if (curMedal == null) OnTapMedal(info.id);
                // Yields a frame now and then, based on total, to spread item creation over
                // several frames.
                if (total % 10 == 9) yield return null;
            }
        }
        labTotal.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.GetItemCount(990006));
        list.ResetPosition();
    }

    void OnTapMedal(int medal)
    {
        curMedal = WorldProxy.instance.mainRole.medalMgr.FindById(medal);
        curMedalInfo = MedalInfo.GetInfo(medal);
        RefreshCur();
    }

    void RefreshCur()
    {
        labCurName.text = curMedalInfo.GetName();
        if (curMedal != null)
        {
            labDate.text = Timer.ToDateTime(curMedal.dt).ToString(StrInfo.GetVal("yyyy-MM-dd")) + StrInfo.GetVal("获得");
            labProg.text = string.Empty;
        }
        else
        {
            labDate.text = StrInfo.GetVal("尚未获得");
            int cnt = WorldProxy.instance.mainRole.propMgr.GetPropInt(curMedalInfo.prop);
            // Progress is capped at the target. For example, a property value of 15 against a
            // target of 10 shows "10/10".
            if (cnt > curMedalInfo.target) cnt = curMedalInfo.target;
            labProg.text = cnt.ToString() + "/" + curMedalInfo.target.ToString();
        }
        labDesc.text = StrInfo.GetVal(curMedalInfo.tp) + "\n" + curMedalInfo.GetDesc();

        sprCurIcon.spriteName = curMedalInfo.icon;
        labMp.text = StrInfo.GetVal("奖牌点数") + " " + curMedalInfo.mp;
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
    }

    void OnBtnSort()
    {

    }

    void Update ()
    {
	}

    public static void Show()
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgMedal", true);
    }
}
