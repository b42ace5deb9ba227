/*
 * Shows the fame groups as a list, building one group item per frame. BuildList waits one frame,
 * then goes through FameInfo.groups in order and adds an entry for each through
 * FameGroupItem.Create. Group 21 is left out for a role whose "guid" property is zero or below.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using LitJson;
using System.Collections.Generic;

public class DlgFame : MonoBehaviour {

    public UIButton btnBack;
    public UIScrollView list;
	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        StartCoroutine(BuildList());
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
    }

    IEnumerator BuildList()
    {
        yield return null;
        foreach (FameInfo grp in FameInfo.groups)
        {
            // Group 21 appears only when the role's "guid" property is positive.
            if (grp.id == 21 && WorldProxy.instance.mainRole.propMgr.GetPropInt("guid") <= 0)
                continue;
            FameGroupItem.Create(list.transform, grp);
            yield return null;
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
    public static void Show(){
        DlgUtil.ShowDlg("Dlg/DlgFame");
    }
}
