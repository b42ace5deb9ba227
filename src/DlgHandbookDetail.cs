/*
 * Shows the detail page for one pet from a list of pets, and lets the user move through that list
 * and through the history entries of the current pet. Show fills listRes and selects the passed
 * pet through SetCurIdx, which sets curPet, petHis and curSub and then refreshes the detail panel,
 * the look panel, the animation and the six-value chart. SetNext and SetPrev move curIdx with
 * wraparound, while SetLeft and SetRight move curSub inside petHis.listData. The panels read their
 * data back from this component through Refresh(this), so curPet, petHis and curSub must be set
 * before each refresh.
 */
using System.Collections.Generic;
using DaldeDor;
using UnityEngine;

public class DlgHandbookDetail : MonoBehaviour
{
    public HandbookDetail detail;
    public HandbookLook look;
    public PetAniOnUI petAni;
    public UILabel[] lab6D;
    public UITexture tex6D;

    public PetInfo curPet;
    public Pet_History petHis;

    public UIButton btnLocation;
    public UIButton btnSkillPool;

    /// <summary>
    /// Index into listRes of the pet being shown.
    /// </summary>
    public int curIdx;
    /// <summary>
    /// Index into petHis.listData; reset to 0 whenever a new pet is selected.
    /// </summary>
    public int curSub;

    /// <summary>
    /// Pets the user can step through; set only by Show.
    /// </summary>
    List<PetInfo> listRes;

    void Start()
    {
        // The look panel starts hidden; ShowView(true) is what reveals it.
        look.gameObject.SetActive(false);
        btnLocation.onClick.Add(new EventDelegate(OnBtnLocation));
        btnSkillPool.onClick.Add(new EventDelegate(OnBtnSkillPool));
    }

    void OnBtnSkillPool()
    {
        DlgPetSkillPool.Show(curPet);
    }

    void OnBtnLocation()
    {
        // A null or empty location list shows a message for 3 seconds instead of opening the world
        // map.
        if(curPet.locationList == null || curPet.locationList.Count == 0)
        {
            DlgMsg.Show("此精灵无野生分布", 3.0f);
            return;
        }
        DlgWorld.ShowPetLocation(curPet);
    }

    /// <summary>
    /// Steps to the previous history entry and reloads curPet from that entry's idex; at entry 0
    /// nothing changes. Only look, the animation and the chart are refreshed, not detail.
    /// </summary>
    public void SetLeft()
    {
        if(curSub > 0)
        {
            curSub--;
            
            curPet = PetInfo.GetInfo(petHis.id, petHis.listData[curSub].idex);

            look.Refresh(this);
            petAni.SetPet(curPet, petHis.listData[curSub].shiny, petHis.listData[curSub].sex, 120);

            Set6D();
        }
    }

    /// <summary>
    /// Mirror of SetLeft that stops at the last entry, so with 3 entries curSub goes 0, 1, 2 and
    /// then stays at 2.
    /// </summary>
    public void SetRight()
    {
        if(curSub < petHis.listData.Count -1)
        {
            curSub++;

            curPet = PetInfo.GetInfo(petHis.id, petHis.listData[curSub].idex);

            look.Refresh(this);
            petAni.SetPet(curPet, petHis.listData[curSub].shiny, petHis.listData[curSub].sex, 120);

            Set6D();
        }
    }

    /// <summary>
    /// Selects listRes[idx] and looks up its history by id. The animation starts facing front and
    /// unpaused, with 0 passed for both shiny and sex rather than values from any history entry.
    /// </summary>
    void SetCurIdx(int idx)
    {
        curIdx = idx;
        curPet = listRes[curIdx];
        petHis = DaldeDor.WorldProxy.instance.mainRole.petHistoryMgr.FindById(curPet.id);
        curSub = 0;

        detail.Refresh(this);
        look.Refresh(this);

        petAni.bShowBack = false;
        petAni.bPaused = false;
        petAni.SetPet(curPet, 0, 0, 120);

        Set6D();

    }

    /// <summary>
    /// Draws the chart polygon from Get6DFv and writes fv[0] to fv[5] into the six labels, so both
    /// lab6D and fv need at least six elements.
    /// </summary>
    void Set6D()
    {
        tex6D.SetPolygon(curPet.Get6DFv());

        for(int i=0; i<6; i++)
        {
            lab6D[i].text = curPet.fv[i].ToString();
        }
    }
    /// <summary>
    /// Searches forward from curIdx+1 to the end, then wraps from 0 up to curIdx-1, and selects the
    /// first pet whose id is in the history table; with getted true that pet also needs a non-empty
    /// listData. For example, with 5 pets and curIdx 3 it checks 4, 0, 1, 2. If none qualifies, the
    /// current pet stays.
    /// </summary>
    public void SetNext(bool getted)
    {
        for (int i = curIdx + 1; i < listRes.Count; i++)
        {
            PetInfo info = listRes[i];
            if (WorldProxy.instance.mainRole.petHistoryMgr.table.ContainsKey(info.id))
            {
                if (!getted || WorldProxy.instance.mainRole.petHistoryMgr.table[info.id].listData.Count > 0)
                {
                    SetCurIdx(i);
                    return;
                }
            }
        }

        for (int i = 0; i < curIdx; i++)
        {
            PetInfo info = listRes[i];
            if (WorldProxy.instance.mainRole.petHistoryMgr.table.ContainsKey(info.id))
            {
                if (!getted || WorldProxy.instance.mainRole.petHistoryMgr.table[info.id].listData.Count > 0)
                {
                    SetCurIdx(i);
                    return;
                }
            }
        }

    }

    /// <summary>
    /// Same test as SetNext, walking backward: curIdx-1 down to 0, then from the last index down to
    /// curIdx+1.
    /// </summary>
    public void SetPrev(bool getted)
    {
        for (int i = curIdx - 1; i >= 0; i--)
        {
            PetInfo info = listRes[i];
            if (WorldProxy.instance.mainRole.petHistoryMgr.table.ContainsKey(info.id))
            {
                if (!getted || WorldProxy.instance.mainRole.petHistoryMgr.table[info.id].listData.Count > 0)
                {
                    SetCurIdx(i);
                    return;
                }
            }
        }
        
        for (int i = listRes.Count -1; i > curIdx; i--)
        {
            PetInfo info = listRes[i];
            if (WorldProxy.instance.mainRole.petHistoryMgr.table.ContainsKey(info.id))
            {
                if (!getted || WorldProxy.instance.mainRole.petHistoryMgr.table[info.id].listData.Count > 0)
                {
                    SetCurIdx(i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// True shows the look panel and hides detail. False does the reverse and also unpauses the
    /// animation and turns off its back view.
    /// </summary>
    public void ShowView(bool bShow)
    {
        detail.gameObject.SetActive(!bShow);
        look.gameObject.SetActive(bShow);

        if(!bShow)
        {
            petAni.Pause(false);
            petAni.ShowBack(false);
        }
    }

	// Update is called once per frame
	void Update () {
        
	}

    public static void Show(PetInfo pet, List<PetInfo> totalList = null)
    {
        var go = DlgUtil.ShowDlg("Dlg/DlgHandbookDetail");
        var script = go.GetComponent<DlgHandbookDetail>();

        // Without a list, one entry is built per history-table record with GetInfo(id, 0).
        if (totalList == null)
        {
            script.listRes = new List<PetInfo>();
            foreach (var obj in WorldProxy.instance.mainRole.petHistoryMgr.table.Values)
            {
                script.listRes.Add(PetInfo.GetInfo(obj.id, 0));
            }
        }
        else
        { 
            script.listRes = totalList;
        }

        for(int i=0; i<script.listRes.Count; i++)
        {
            // Matches by reference, not by any overloaded equality; if no entry is the same
            // instance as pet, no index is selected.
            if((object)script.listRes[i] == (object)pet)
            {
                script.SetCurIdx(i);
                break;
            }
        }


    }


}
